/*
 * A modal prompt. The caller sets InfoMessage and, if wanted, InputText and the window title,
 * shows the form, and reads InputText after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Asks for one line of text: a message above a text box, OK and Cancel.
    /// </summary>
    public class DialogInputBox : Form
    {
        private Label lblInfo;
        private TextBox txtInput;

        public DialogInputBox()
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(400, 100);

            lblInfo = new Label();
            lblInfo.SetBounds(10, 10, 380, 20);
            this.Controls.Add(lblInfo);

            txtInput = new TextBox();
            txtInput.Name = "txtInput";
            txtInput.SetBounds(10, 35, 380, 20);
            this.Controls.Add(txtInput);

            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            // Both buttons close the form through their DialogResult. Nothing checks the text, so
            // OK can return it empty.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(230, 68, 75, 25);
            this.Controls.Add(btnOK);
            // Enter acts as OK and Escape as Cancel.
            this.AcceptButton = btnOK;

            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(315, 68, 75, 25);
            this.Controls.Add(btnCancel);
            this.CancelButton = btnCancel;
        }

        public string InfoMessage
        {
            get { return lblInfo.Text; }
            set { lblInfo.Text = value; }
        }

        /// <summary>
        /// Returns the text as typed, without trimming.
        /// </summary>
        public string InputText
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value; }
        }
    }
}

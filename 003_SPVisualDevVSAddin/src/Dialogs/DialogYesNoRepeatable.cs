/*
 * Builds a fixed-size modal prompt in code, with a message label, a check box and Yes, No and
 * Cancel buttons, each button closing the form with its own DialogResult. The caller sets
 * DialogMessage, CheckBoxText and DefaultButtonSelect before showing the form, then reads the
 * result and RepeatAction after ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Asks Yes, No or Cancel; the check box (RepeatAction) lets the caller stop asking.
    /// </summary>
    public class DialogYesNoRepeatable : Form
    {
        private Label lblMessage = new Label();
        private CheckBox chkRepeat = new CheckBox();
        private Button btnYes = new Button();
        private Button btnNo = new Button();

        public DialogYesNoRepeatable()
        {
            this.Text = "Prompt";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(420, 150);
            lblMessage.SetBounds(10, 10, 400, 60);
            chkRepeat.SetBounds(10, 75, 400, 30);
            // Cancel is kept only as a local because the form reaches it through CancelButton, so
            // pressing Escape also returns DialogResult.Cancel.
            Button btnCancel = new Button();
            AddButton(btnYes, "Yes", DialogResult.Yes, 175);
            AddButton(btnNo, "No", DialogResult.No, 255);
            AddButton(btnCancel, "Cancel", DialogResult.Cancel, 335);
            this.CancelButton = btnCancel;
            this.Controls.Add(lblMessage);
            this.Controls.Add(chkRepeat);
        }

        /// <summary>
        /// The buttons share one row at y 115. For example, x values 175, 255 and 335 with a width
        /// of 75 leave 5 pixels between buttons, and the last one ends at 410 inside the 420-wide
        /// client area.
        /// </summary>
        private void AddButton(Button button, string text, DialogResult result, int x)
        {
            button.Name = "btn" + text;
            button.Text = text;
            button.DialogResult = result;
            button.SetBounds(x, 115, 75, 25);
            this.Controls.Add(button);
        }

        public string DialogMessage
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string CheckBoxText
        {
            get { return chkRepeat.Text; }
            set { chkRepeat.Text = value; }
        }

        /// <summary>True makes Yes the default button, false No.</summary>
        public bool DefaultButtonSelect
        {
            get { return this.AcceptButton == btnYes; }
            set { this.AcceptButton = value ? btnYes : btnNo; }
        }

        /// <summary>
        /// It has no setter, so a newly made dialog starts unchecked and the value only reflects
        /// what the user ticked.
        /// </summary>
        public bool RepeatAction
        {
            get { return chkRepeat.Checked; }
        }
    }
}

/*
 * A modal error box built wholly in code: the three ShowError overloads all pass through the last
 * one, which creates the form, shows it with ShowDialog and returns the button result after the
 * using block disposes the form. The private constructor lays out a read-only text box and one or
 * two buttons. The artifact config dialog uses it to report exceptions caught while saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SPVisualDev
{
    /// <summary>
    /// Shows an error: an optional message, the exception's message and its details. With OkCancel
    /// it offers OK and Cancel and returns the choice.
    /// </summary>
    public class DialogError : Form
    {
        private DialogError(Exception exception, string message, bool OkCancel)
        {
            this.Text = "Error";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(520, 300);
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            TextBox txtError = new TextBox();
            txtError.Name = "txtError";
            txtError.Multiline = true;
            txtError.ReadOnly = true;
            txtError.ScrollBars = ScrollBars.Both;
            txtError.SetBounds(10, 10, 500, 245);
            txtError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The exception must not be null, since its Message is read. With message "Save
            // failed" the box shows "Save failed", a blank line, the exception's message, a blank
            // line, then the exception's full ToString text.
            txtError.Text = (string.IsNullOrEmpty(message) ? "" : message + "\r\n\r\n") + exception.Message + "\r\n\r\n" + exception;
            this.Controls.Add(txtError);

            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            // OK sits at x 435 when alone and moves to 350 when Cancel takes 435; both are
            // anchored bottom-right, so they stay in the corner when the form is resized.
            btnOK.SetBounds(OkCancel ? 350 : 435, 265, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Controls.Add(btnOK);
            // Enter presses OK, whose DialogResult closes the modal form.
            this.AcceptButton = btnOK;

            if (OkCancel)
            {
                Button btnCancel = new Button();
                btnCancel.Name = "btnCancel";
                btnCancel.Text = "Cancel";
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.SetBounds(435, 265, 75, 25);
                btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.Controls.Add(btnCancel);
                // Escape presses Cancel only in OkCancel mode; closing the window with its close
                // box also makes ShowDialog return Cancel.
                this.CancelButton = btnCancel;
            }
        }

        public static DialogResult ShowError(Exception exception)
        {
            return ShowError(exception, null, false);
        }

        public static DialogResult ShowError(Exception exception, bool OkCancel)
        {
            return ShowError(exception, null, OkCancel);
        }

        public static DialogResult ShowError(Exception exception, string message, bool OkCancel)
        {
            // ShowDialog is called with no owner window.
            using (DialogError dlg = new DialogError(exception, message, OkCancel))
                return dlg.ShowDialog();
        }
    }
}

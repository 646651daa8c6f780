/*
 * Lists the given cultures by name and display name and returns the name of the one picked. The
 * caller can set the label and the accept button's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>Picks one culture of the list given; SelectedCulture is its name (de-DE).</summary>
    public class DialogResourceNewCulture : Form
    {
        private Label lblInfo = new Label();
        private ComboBox cboCultures = new ComboBox();
        private Button btnOK = new Button();

        public DialogResourceNewCulture(List<CultureInfo> Cultures)
        {
            this.Text = "Culture";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(360, 110);
            lblInfo.SetBounds(10, 10, 340, 20);
            cboCultures.SetBounds(10, 35, 340, 20);
            cboCultures.DropDownStyle = ComboBoxStyle.DropDownList;
            // Each entry starts with the culture name, so sorting orders the list by name.
            cboCultures.Sorted = true;
            foreach (CultureInfo culture in Cultures)
                if (culture.Name != string.Empty) cboCultures.Items.Add(culture.Name + " " + culture.DisplayName);
            btnOK.Name = "btnOK";
            btnOK.Text = "Add";
            // OK closes the form even with nothing picked; SelectedCulture is then null.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(195, 75, 75, 25);
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(275, 75, 75, 25);
            this.Controls.AddRange(new Control[] { lblInfo, cboCultures, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        public string InfoLabel
        {
            get { return lblInfo.Text; }
            set { lblInfo.Text = value; }
        }

        public string AcceptButtonText
        {
            get { return btnOK.Text; }
            set { btnOK.Text = value; }
        }

        public string SelectedCulture
        {
            // The name is the text before the first space, so "de-DE German (Germany)" gives
            // "de-DE". Culture names contain no spaces.
            get { return cboCultures.SelectedItem == null ? null : cboCultures.SelectedItem.ToString().Split(' ')[0]; }
        }
    }
}

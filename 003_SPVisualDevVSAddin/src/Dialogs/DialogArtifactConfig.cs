/*
 * Builds a form in code with one labelled text box per entry in Settings, each filled from the
 * project's global config. Each box is named after its setting, so btnSave_Click can find it by
 * that key in Controls and write it back with SetProjectGlobalConfigKey. The Settings array sets
 * the row count, the form height and where the button row sits, so adding a name to it adds a row
 * with no other layout change. Errors while saving are shown with DialogError and leave the dialog
 * open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// The project's configuration screen ("Artifact config"): the SPVisualDev_ settings that a new
    /// SharePoint artifacts project starts with, edited and saved on Save.
    /// </summary>
    public class DialogArtifactConfig : Form
    {
        /// <summary>The project settings, as NewSPArtifactsProject writes them; ProjID marks the project and is not edited.</summary>
        public static readonly string[] Settings = { "ASPXPagesNSsuffix", "WebCustomConstrolNSsuffix", "MasterPagesNSsuffix", "WebPartsNSsuffix",
            "EventRecNSsuffix", "WSPSolutionId", "EventRecCodeInFeatureFolder", "WPCodeInFeatureFolder" };

        /// <summary>
        /// The project whose config the constructor reads and btnSave_Click writes.
        /// </summary>
        private Project m_project;

        public DialogArtifactConfig(Project project)
        {
            m_project = project;
            this.Text = "Artifact config - " + project.Name;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            // 30 pixels per row plus 55 for margins and buttons; with 8 settings the height is
            // 295.
            this.ClientSize = new Size(460, 30 * Settings.Length + 55);

            for (int i = 0; i < Settings.Length; i++)
            {
                Label label = new Label();
                label.Text = Settings[i];
                // Row i puts its label at y 13 + 30i, 3 pixels below its text box; for the last
                // row, i = 7, that is 223 against 220.
                label.SetBounds(10, 13 + 30 * i, 180, 20);
                this.Controls.Add(label);

                TextBox txtSetting = new TextBox();
                // Controls[setting] in btnSave_Click finds the box by this name.
                txtSetting.Name = Settings[i];
                txtSetting.Text = Common.GetProjectGlobalConfigKey(project, Settings[i]);
                txtSetting.SetBounds(195, 10 + 30 * i, 255, 20);
                this.Controls.Add(txtSetting);
            }

            Button btnSave = new Button();
            btnSave.Name = "btnSave";
            btnSave.Text = "Save";
            // The button row sits at y 20 + 30 × 8 = 260 and, 25 high, ends at 285, inside the
            // 295-pixel height.
            btnSave.SetBounds(290, 20 + 30 * Settings.Length, 75, 25);
            // Save has no DialogResult of its own, so a click does not close the form; the handler
            // sets OK only after every setting is written.
            btnSave.Click += new EventHandler(btnSave_Click);
            this.Controls.Add(btnSave);
            this.AcceptButton = btnSave;

            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(375, 20 + 30 * Settings.Length, 75, 25);
            this.Controls.Add(btnCancel);
            this.CancelButton = btnCancel;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (string setting in Settings)
                    Common.SetProjectGlobalConfigKey(m_project, setting, this.Controls[setting].Text, true);
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult stays unset here, so the dialog remains open for another try.
                DialogError.ShowError(ex);
            }
        }
    }
}

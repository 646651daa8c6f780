/*
 * Works in one of two modes chosen at construction. In select mode, the combo is a fixed list of
 * the feature-local entry, "core" and the project's resource base names, with CurrentFile
 * preselected. In create mode, the combo is editable and the user types a name. ResourceFileName
 * turns the combo text into the name the caller uses, and btnOK_Click, the only path by which OK
 * closes the form, creates the file in create mode before closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Picks a resource file, or with CreateNew names and creates one: "&lt;Feature
    /// folder&gt;\Resources" (ResourceFileName "_Res", the feature's Resources\Resources.resx) or a
    /// name in the project's 12\Resources (without .resx); "core" is SharePoint's own file.
    /// </summary>
    public class DialogSelectResource : Form
    {
        private const string C_FEATURE_LOCAL = "<Feature folder>\\Resources";
        private ProjectItem m_feature_folder;
        private bool m_create_new;
        private ComboBox cboResourceFile = new ComboBox();

        public DialogSelectResource(ProjectItem FeatureFolder, bool CreateNew, string CurrentFile)
        {
            m_feature_folder = FeatureFolder;
            m_create_new = CreateNew;
            this.Text = CreateNew ? "New resource file" : "Select resource file";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(360, 100);
            Label lblInfo = new Label();
            lblInfo.Text = CreateNew ? "Name of the new resource file:" : "Resource file:";
            lblInfo.SetBounds(10, 10, 340, 20);
            cboResourceFile.SetBounds(10, 35, 340, 20);
            // The feature-local entry is offered in both modes.
            cboResourceFile.Items.Add(C_FEATURE_LOCAL);
            if (!CreateNew)
            {
                cboResourceFile.DropDownStyle = ComboBoxStyle.DropDownList;
                cboResourceFile.Items.Add("core");
                foreach (string name in GetProjectResourceFiles())
                    if (!cboResourceFile.Items.Contains(name)) cboResourceFile.Items.Add(name);
                // A CurrentFile of "_Res", in any case, maps to the feature-local entry.
                cboResourceFile.SelectedItem = string.Compare(CurrentFile, "_Res", true) == 0 ? C_FEATURE_LOCAL : CurrentFile;
            }
            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            // OK has no DialogResult; btnOK_Click sets it only when a name is given and creation
            // succeeds.
            btnOK.SetBounds(195, 65, 75, 25);
            btnOK.Click += new EventHandler(btnOK_Click);
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(275, 65, 75, 25);
            this.Controls.AddRange(new Control[] { lblInfo, cboResourceFile, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        /// <summary>The base names of the .resx files in the project's 12\Resources.</summary>
        private List<string> GetProjectResourceFiles()
        {
            List<string> names = new List<string>();
            try
            {
                // Item throws when the 12 or Resources folder is missing, and the catch then
                // returns the names gathered before the throw.
                foreach (ProjectItem item in m_feature_folder.ContainingProject.ProjectItems.Item("12").ProjectItems.Item("Resources").ProjectItems)
                    if (item.Name.ToLower().EndsWith(".resx")) names.Add(item.Name.Split('.')[0]);
            }
            catch { }
            return names;
        }

        public string ResourceFileName
        {
            get
            {
                // For example, " Labels.RESX " gives "Labels" because the suffix check ignores
                // case, and the feature-local entry gives "_Res".
                string text = cboResourceFile.Text.Trim();
                if (text == C_FEATURE_LOCAL) return "_Res";
                if (text.ToLower().EndsWith(".resx")) text = text.Substring(0, text.Length - 5);
                return text;
            }
        }

        /// <summary>In create mode the file is added from the Resource item template unless it exists.</summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty name leaves the dialog open.
                if (string.IsNullOrEmpty(ResourceFileName)) return;
                if (m_create_new)
                {
                    bool local = ResourceFileName == "_Res";
                    // The local file is named Resources; other names have illegal file name
                    // characters filtered out.
                    string name = local ? "Resources" : Common.FilterIllegalCharsInFileName(ResourceFileName);
                    string folder = local ? Common.GetProjectItemPath(m_feature_folder) + "\\Resources" :
                        Path.GetDirectoryName(m_feature_folder.ContainingProject.FileName) + "\\12\\Resources";
                    // An existing file is kept, and the dialog then just returns its name.
                    if (!File.Exists(folder + "\\" + name + ".resx"))
                        Common.AddNewCulture(name, null, m_feature_folder.ContainingProject, local ? m_feature_folder : null);
                    // The combo gets the filtered name so that ResourceFileName returns the name
                    // actually used.
                    if (!local) cboResourceFile.Text = name;
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the dialog stays open.
                DialogError.ShowError(ex);
            }
        }
    }
}

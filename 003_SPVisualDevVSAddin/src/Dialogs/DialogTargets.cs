/*
 * A WinForms dialog for choosing the URLs that feature actions are aimed at, kept at one of three
 * scopes: a single feature, the project, or the solution. On load, LoadConfig reads stored user
 * settings to pick a scope and checks that scope's radio button. The shared CheckedChanged handler
 * then calls RefreshTargetsList to fill the list view from that scope's stored string. Adding,
 * removing, editing or checking an entry sets m_has_changes, and switching scope or closing while
 * it is set asks before discarding. OK calls SaveSettings, which escapes each title and URL and
 * writes the project or solution list plus a combined per-feature string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.ServiceModel;
using EnvDTE;
using EnvDTE80;

namespace SPVisualDev.VSAddin.Dialogs
{
    public class DialogTargets : Form
    {
        /// <summary>
        /// Supplies the project items and the user-settings store that every load and save goes
        /// through.
        /// </summary>
        private SpecialProject m_project;
        /// <summary>
        /// Set by each edit and cleared after load and after each scope refresh; the scope handler
        /// and FormClosing read it to decide whether to prompt.
        /// </summary>
        private bool m_has_changes;
        private List<string[]> m_targets;
        /// <summary>
        /// Maps a feature name to its stored "scope;target;target..." string. Only features found
        /// as folders under 12/Template/Features are kept, plus the current feature once it is
        /// saved.
        /// </summary>
        private Dictionary<string, string> m_features;
        /// <summary>
        /// Null when the dialog is not tied to a feature; the feature scope is then disabled and
        /// the OK button reads Save.
        /// </summary>
        private string m_feature_name;
        /// <summary>
        /// The scope button whose targets the list currently shows; it stays null until the first
        /// refresh, so the first check always loads the list.
        /// </summary>
        private RadioButton m_last_selected_scope;

        private Label lblInfo;
        private UserControls.UCSPExplorer ucspExplorer1;
        private Button btnOK;
        private Button btnCancel;
        private Button btnAddToTargets;
        private Button Remove;
        private Label lblTargetsHeading;
        private ListView lstTargets;
        private Button btnAddURL;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private CheckBox chkForce;
        private Panel panScopes;
        private RadioButton rdoApplyTargetsForSolution;
        private RadioButton rdoApplyTargetsForFeature;
        private RadioButton rdoApplyTargetsForProject;
        private Label lblTargetsScope;
        private IContainer components = null;

        /// <summary>
        /// All three radio buttons share one handler. It reads which button is checked rather than
        /// using the sender, so repeated events for the same switch end at its early return.
        /// </summary>
        public DialogTargets(SpecialProject specialProject, string FeatureName)
        {
            InitializeComponent();
            m_project = specialProject;
            m_feature_name = FeatureName;
            this.Load += new EventHandler(DialogTargets_Load);
            this.FormClosing += new FormClosingEventHandler(DialogTargets_FormClosing);
            this.lstTargets.ItemChecked += new ItemCheckedEventHandler(lstTargets_ItemChecked);
            this.lstTargets.AfterLabelEdit += new LabelEditEventHandler(lstTargets_AfterLabelEdit);
            this.rdoApplyTargetsForFeature.CheckedChanged += new EventHandler(rdoApplyTargetsForSolution_CheckedChanged);
            this.rdoApplyTargetsForProject.CheckedChanged += new EventHandler(rdoApplyTargetsForSolution_CheckedChanged);
            this.rdoApplyTargetsForSolution.CheckedChanged += new EventHandler(rdoApplyTargetsForSolution_CheckedChanged);
        }

        /// <summary>
        /// Checked when the scope radio button changes. This causes the targets list to refresh.
        /// </summary>
        void rdoApplyTargetsForSolution_CheckedChanged(object sender, EventArgs e)
        {
            // Any failure, including the wrapped refresh error below, is shown through DialogError
            // instead of escaping the event.
            try
            {
                RadioButton rButton;
                // Picks the checked button and sets the heading and caption; only the feature
                // caption includes the feature name.
                if (rdoApplyTargetsForFeature.Checked)
                {
                    rButton = rdoApplyTargetsForFeature;
                    lblTargetsHeading.Text = "Targets for this feature";
                    this.Text = "Targets for feature " + m_feature_name;
                }
                else if (rdoApplyTargetsForProject.Checked)
                {
                    rButton = rdoApplyTargetsForProject;
                    lblTargetsHeading.Text = "Targets for this project";
                    this.Text = lblTargetsHeading.Text;
                }
                else
                {
                    rButton = rdoApplyTargetsForSolution;
                    lblTargetsHeading.Text = "Targets for this solution";
                    this.Text = lblTargetsHeading.Text;
                }

                // nothing to do?
                if (m_last_selected_scope == rButton)
                    return;

                // prompt to prevent overwriting user's changes
                if (m_has_changes)
                {
                    if (System.Windows.Forms.MessageBox.Show("Discard changes?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                    {
                        // Re-checking the previous button fires this handler again. That button
                        // then equals m_last_selected_scope, so the nested call returns early and
                        // the unsaved list stays as it is.
                        m_last_selected_scope.Checked = true;
                        return;
                    }
                }

                // track the current scope
                if (rdoApplyTargetsForFeature.Checked)
                    m_last_selected_scope = rdoApplyTargetsForFeature;
                else if (rdoApplyTargetsForProject.Checked)
                    m_last_selected_scope = rdoApplyTargetsForProject;
                else
                    m_last_selected_scope = rdoApplyTargetsForSolution;

                // refresh the list of targets
                try
                {
                    RefreshTargetsList();
                }
                catch (Exception exception)
                {
                    // Adds context to the message. The outer catch shows it, and because the reset
                    // below is skipped, m_has_changes keeps its value while m_last_selected_scope
                    // already points at the new scope.
                    throw new Exception("Failed to render targets list. " + exception.ToString());
                }

                // The list now mirrors stored settings, so nothing counts as pending.
                m_has_changes = false;
            }
            catch (Exception exception)
            {
                DialogError.ShowError(exception);
            }
        }


        void lstTargets_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            m_has_changes = true;
        }

        void lstTargets_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            m_has_changes = true;
        }

        /// <summary>
        /// btnOK_Click sets DialogResult to OK before the close, so a saved close never prompts.
        /// The Cancel button closes through here, and answering No keeps the dialog open.
        /// </summary>
        void DialogTargets_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
                return;
            // Closes the form did not start from the user or with no stated reason (for example,
            // shutdown) close without asking.
            if (! (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None))
                return;

            if (m_has_changes)
            {
                if (MessageBox.Show("Discard changes?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        public bool Force
        {
            get
            {
                return this.chkForce.Checked;
            }
            set
            {
                this.chkForce.Checked = value;
            }
        }

        internal UserControls.UCSPExplorer SPExplorer
        {
            get
            {
                return this.ucspExplorer1;
            }
        }

        public bool HasChanges
        {
            get
            {
                return m_has_changes;
            }
        }

        public string OKButtonText
        {
            get
            {
                return btnOK.Text;
            }
            set
            {
                btnOK.Text = value;
            }
        }

        /// <summary>
        /// Builds a fresh snapshot on each call as [title, url, "True"/"False"]. Callers can change
        /// the arrays without touching the list, and the bool text matches the "True" test in
        /// RefreshTargetsList.
        /// </summary>
        public List<string[]> Targets
        {
            get
            {
                List<string[]> temp = new List<string[]>();

                foreach (ListViewItem item in lstTargets.Items)
                {
                    temp.Add(new string[] { item.Text, item.SubItems[1].Text, item.Checked.ToString() });
                }

                return temp;
            }
        }

        public string InfoMessage
        {
            get
            {
                return this.lblInfo.Text;
            }
            set
            {
                this.lblInfo.Text = value;
            }
        }

        /// <summary>
        /// Explorer options are set before InitExplorer so the tree only shows the levels used to
        /// pick sites.
        /// </summary>
        private void DialogTargets_Load(object sender, EventArgs e)
        {
            ucspExplorer1.ViewType = VSAddin.SPExplorer.eViewStyle.TreeLevel2;
            ucspExplorer1.ShowContentTypeGroups = false;
            ucspExplorer1.ShowContentTypes = false;
            ucspExplorer1.ShowFields = false;
            ucspExplorer1.ShowSolutions = false;
            ucspExplorer1.ShowFeatures = false;
            ucspExplorer1.ShowLists = false;
           

            ucspExplorer1.InitExplorer(m_project.Project.DTE as DTE2, m_project, VSAddin.SPExplorer.eLocation.Local);


            // Checking a scope button inside LoadConfig fires the scope handler, which fills the
            // list.
            LoadConfig();
            if (m_feature_name == null)
            {
                rdoApplyTargetsForFeature.Enabled = false;
                
                btnOK.Text = "Save";
            }
            // Cleared so that closing straight after opening does not prompt.
            m_has_changes = false;
        }

        internal void LoadConfig()
        {
            lstTargets.Items.Clear();
            m_targets = new List<string[]>();
            
            m_features = new Dictionary<string, string>();
            
            string scope = "Feature";

            ProjectItem projItemFeatures = null;

            List<string> features = new List<string>();

            try
            {
                // Any missing folder in this chain is swallowed by the empty catch. The list of
                // known features then stays empty, and no stored feature entry is kept.
                projItemFeatures = m_project.Project.ProjectItems.Item("12").ProjectItems.Item("Template").ProjectItems.Item("Features");

                foreach (ProjectItem item in projItemFeatures.ProjectItems)
                {
                    if (item.Kind != EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
                    {
                        continue;
                    }

                    // Lower-cased so the membership test below ignores case.
                    features.Add(item.Name.ToLower());
                }
            }
            catch
            {}

            // The flag is stored as the bool's text, "True" or "False".
            chkForce.Checked = m_project.GetUserSettingsValue("ForceFeatureAction") == true.ToString();

            string allFeatureSettings = m_project.GetUserSettingsValue("FeatureActivationTargetSettings");
            if (allFeatureSettings != null)
            {
                bool foundfeature = false;
                // A string with no '$' holds no feature entries, so it goes straight to the
                // fallback with foundfeature false.
                if (allFeatureSettings.IndexOf("$") != -1)
                {
                    string[] featureSettings = allFeatureSettings.Split('$');
                    foreach (string featureSetting in featureSettings)
                    {
                        // Splitting on '$' leaves an empty first piece before the leading '$'; the
                        // IsNullOrEmpty check skips it.
                        string[] tmp = featureSetting.Split(';');

                        if (String.IsNullOrEmpty(tmp[0]))
                        {
                            continue;
                        }

                        // This match is case-sensitive, while the folder check below ignores case.
                        if (tmp[0] == m_feature_name)
                        {
                            foundfeature = true;
                            scope = tmp[1];
                        }

                        // Rejoins everything after the name, scope included; RefreshTargetsList
                        // later skips that first part.
                        string settings = "";

                        for (int i = 1; i < tmp.Length; i++)
                        {
                            if (settings != "") settings += ";";
                            settings += tmp[i];
                        }

                        if (features.Contains(tmp[0].ToLower()))
                        {
                            m_features.Add(tmp[0],settings);
                        }
                    }
                }
                // If the current feature has no entry, a non-empty project list selects Project,
                // else a non-empty solution list selects Solution. Otherwise the scope stays
                // "Feature".
                if (!foundfeature)
                {
                    allFeatureSettings = m_project.GetUserSettingsValue("FeatureActivationTargetUrls");
                    if (!String.IsNullOrEmpty(allFeatureSettings))
                    {
                        scope = "Project";
                    }
                    else
                    {
                        allFeatureSettings = m_project.SpecialSolution.GetUserSettingsValue("FeatureActivationSolutionTargetUrls");
                        if (!String.IsNullOrEmpty(allFeatureSettings))
                        {
                            scope = "Solution";
                        }
                    }
                }
            }
            else
            {
                // With no per-feature setting stored at all, the project scope is used.
                scope = "Project";
            }

            // Checking a button raises CheckedChanged only when its state actually changes, and
            // that event is what fills the list.
            switch (scope)
            {
                case "Solution":
                    rdoApplyTargetsForSolution.Checked = true;
                    break;
                case "Project":
                    rdoApplyTargetsForProject.Checked = true;
                    break;
                default:
                    // The feature scope is possible only when a feature name was given; otherwise
                    // it falls back to the project.
                    if (m_feature_name != null)
                        rdoApplyTargetsForFeature.Checked = true;
                    else
                        rdoApplyTargetsForProject.Checked = true;
                    break;
            }
        }

        //Load targets list
        void RefreshTargetsList()
        {
            string[] targets = new string[0];
            string[] items;
            string settings;

            lstTargets.Items.Clear();

            if (rdoApplyTargetsForFeature.Checked)
            {
                if (m_features.ContainsKey(m_feature_name))
                {
                    settings = m_features[m_feature_name];
                    // Skip(1) drops the scope part of the stored value. A value that holds only a
                    // scope gives an empty list.
                    targets = settings.Split(';').Skip(1).ToArray();
                }
                else
                {
                    return;
                }
            }
            else if (rdoApplyTargetsForProject.Checked)
            {
                settings = m_project.GetUserSettingsValue("FeatureActivationTargetUrls");
                if (String.IsNullOrEmpty(settings)) return;
                targets = settings.Split(';');
            }
            else
            {
                settings = m_project.SpecialSolution.GetUserSettingsValue("FeatureActivationSolutionTargetUrls");
                if (String.IsNullOrEmpty(settings)) return;
                targets = settings.Split(';');
            }


            // Each entry is either a bare value or "title|url|checked". An empty stored list
            // returns early above.
            foreach (string keyValue in targets)
            {
                items = keyValue.Split('|');
                if (items.Length == 1)
                {
                    // Reverses the escaping done in SaveSettings, so a '|', ';' or '$' inside a
                    // title or URL survives the separators.
                    string title = items[0].Replace("_0x007C_", "|").Replace("_0x003B_", ";").Replace("_0x0024_", "$");
                    // A single-field entry serves as both title and URL and is shown checked.
                    string url = title;
                    ListViewItem item = new ListViewItem(new string[] { title, url });
                    item.Checked = true;
                    lstTargets.Items.Add(item);
                }
                else
                {
                    string title = items[0].Replace("_0x007C_", "|").Replace("_0x003B_", ";").Replace("_0x0024_", "$");
                    string url = items[1].Replace("_0x007C_", "|").Replace("_0x003B_", ";").Replace("_0x0024_", "$");
                    ListViewItem item = new ListViewItem(new string[] { title, url });
                    // Only the exact text "True" checks the item; any other value leaves it
                    // unchecked.
                    item.Checked = items[2] == "True";
                    lstTargets.Items.Add(item);
                }
            }
        }

        private void btnAddToTargets_Click(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(SPExplorer.SelectedUrl))
                    return;

                bool exists = this.Targets.Exists(s => s[1].Equals(SPExplorer.SelectedUrl, StringComparison.OrdinalIgnoreCase));

                if (!exists)
                {
                    ListViewItem target = new ListViewItem(new string[] { SPExplorer.SelectedTitle, SPExplorer.SelectedUrl });
                    target.Checked = true;
                    lstTargets.Items.Add(target);
                    m_has_changes = true;
                }
            }
            catch (Exception exception)
            {
                DialogError.ShowError(exception);
            }
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstTargets.SelectedItems.Count == 0)
                    return;
                foreach (ListViewItem item in lstTargets.SelectedItems)
                {
                    lstTargets.Items.Remove(item);
                }
                m_has_changes = true;
            }
            catch (Exception exception)
            {
                DialogError.ShowError(exception);
            }
        }

        private void btnAddURL_Click(object sender, EventArgs e)
        {
            try
            {
                using (DialogInputBox dialog = new DialogInputBox())
                {
                    dialog.Text = "Add target URL";
                    dialog.InfoMessage = "Enter an URL to add to the list of targets.";
                    dialog.InputText = "http://";

                    DialogResult result = dialog.ShowDialog(this);

                    if (result != DialogResult.OK || String.IsNullOrEmpty(dialog.InputText))
                        return;
                    if (!dialog.InputText.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        return;

                    ListViewItem target = new ListViewItem(new string[] { GetNameFromURL(dialog.InputText), dialog.InputText });
                    target.Checked = true;
                    lstTargets.Items.Add(target);
                    m_has_changes = true;
                }
            }
            catch (Exception exception)
            {
                DialogError.ShowError(exception);
            }
        }

        string GetNameFromURL(string URL)
        {
            string name;
            int pos = URL.LastIndexOf('/');
            if (pos == -1 || pos == URL.Length - 1)
            {
                name = URL;
            }
            else
            {
                name = pos + 1 <= URL.Length ? URL.Substring(pos + 1) : URL.Substring(pos);
            }

            return name;
        }

        /// <summary>
        /// Saving comes first, so a failure leaves the dialog open with its edits. Setting
        /// DialogResult to OK then lets FormClosing skip the prompt.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                SaveSettings();

                DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Hide();
            }
            catch (Exception exception)
            {
                DialogError.ShowError(exception);
            }
        }

        /// <summary>
        /// Builds the flat list for the project or solution scope and rebuilds the combined
        /// per-feature string from m_features. The current feature's entry is regenerated from the
        /// list, and other features keep their loaded text.
        /// </summary>
        private void SaveSettings()
        {
            string scope;
            if (rdoApplyTargetsForSolution.Checked)
            {
                scope = "Solution";
            }
            else if (rdoApplyTargetsForProject.Checked)
            {
                scope = "Project";
            }
            else
            {
                scope = "Feature";
            }


            string thisFeatureSettings = "";
            string targetSettings = "";
            if (m_feature_name != null)
            {
                // For the current feature, this value starts with "$name;scope". Only its presence
                // in m_features matters below, since that entry is rebuilt rather than copied.
                thisFeatureSettings = "$" + m_feature_name + ";" + scope;
            }

            foreach (string[] target in Targets)
            {
                if (thisFeatureSettings != "") thisFeatureSettings += ";";
                if (targetSettings != "") targetSettings += ";";
                // Escapes separators, e.g. title "A;B" becomes "A_0x003B_B". Each Targets call
                // returns new arrays, so this escaping does not carry over into the second loop,
                // which escapes its own copies once.
                target[0] = target[0].Replace("|", "_0x007C_").Replace(";", "_0x003B_").Replace("$", "_0x0024_");
                target[1] = target[1].Replace("|", "_0x007C_").Replace(";", "_0x003B_").Replace("$", "_0x0024_"); 
                thisFeatureSettings += target[0] + "|" + target[1] + "|" + target[2];
                targetSettings += target[0] + "|" + target[1] + "|" + target[2]; 

            }

            if (m_feature_name != null)
            {
                if (!m_features.ContainsKey(m_feature_name))
                {
                    m_features.Add(m_feature_name, thisFeatureSettings);
                }
                else
                {
                    m_features[m_feature_name] = thisFeatureSettings;
                }
            }

            // The feature scope writes neither flat list, so the stored project and solution
            // targets are left unchanged.
            if (scope == "Solution")
            {
                m_project.SpecialSolution.SetUserSettingsValue("FeatureActivationSolutionTargetUrls", targetSettings, true);
            }
            else if (scope == "Project")
            {
                m_project.SetUserSettingsValue("FeatureActivationTargetUrls", targetSettings, true);
            }

            string allFeatureSettings = "";
            foreach(KeyValuePair<string, string> featureAndSettings in m_features)
            {
                // '$' separates features in the combined string, so it is replaced in the name.
                allFeatureSettings += ("$" + featureAndSettings.Key.Replace("$", "_")); 
                if (featureAndSettings.Key == m_feature_name)
                {
                    // The current feature always records its scope, but lists targets only under
                    // the feature scope. Under the project scope it is stored as
                    // "$MyFeat;Project", which LoadConfig reads back to reselect the project
                    // button.
                    allFeatureSettings += "" + ";" + scope;
                    if (scope == "Feature")
                    {
                        foreach (string[] target in Targets)
                        {
                            if (allFeatureSettings != "") allFeatureSettings += ";";
                            target[0] = target[0].Replace("|", "_0x007C_").Replace(";", "_0x003B_").Replace("$", "_0x0024_");
                            target[1] = target[1].Replace("|", "_0x007C_").Replace(";", "_0x003B_").Replace("$", "_0x0024_"); 
                            allFeatureSettings += target[0] + "|" + target[1] + "|" + target[2];
                        }
                    }
                }
                else
                {
                    // Other features keep their loaded "scope;targets" text unchanged.
                    allFeatureSettings += (";" + featureAndSettings.Value);
                }
            }

            m_project.SetUserSettingsValue("ForceFeatureAction", this.Force.ToString(), false);
            m_project.SetUserSettingsValue("FeatureActivationTargetSettings", allFeatureSettings, true);
        }

        /// <summary>
        /// Disposes designer components before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The list sorts ascending by title, shows checkboxes and allows editing
        /// the title column; these raise the events that set m_has_changes. The Cancel button's
        /// DialogResult closes the modal dialog through the FormClosing prompt.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.btnAddToTargets = new Button();
            this.Remove = new Button();
            this.lblTargetsHeading = new Label();
            this.lstTargets = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.btnAddURL = new Button();
            this.chkForce = new CheckBox();
            this.panScopes = new Panel();
            this.rdoApplyTargetsForSolution = new RadioButton();
            this.rdoApplyTargetsForFeature = new RadioButton();
            this.rdoApplyTargetsForProject = new RadioButton();
            this.lblTargetsScope = new Label();
            this.ucspExplorer1 = new UserControls.UCSPExplorer();
            this.panScopes.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(477, 27);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "(info)";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(399, 418);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(15, 418);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(85, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnAddToTargets
            // 
            this.btnAddToTargets.Location = new Point(399, 39);
            this.btnAddToTargets.Name = "btnAddToTargets";
            this.btnAddToTargets.Size = new Size(90, 37);
            this.btnAddToTargets.TabIndex = 7;
            this.btnAddToTargets.Text = "Add to targets";
            this.btnAddToTargets.UseVisualStyleBackColor = true;
            this.btnAddToTargets.Click += new EventHandler(this.btnAddToTargets_Click);
            // 
            // Remove
            // 
            this.Remove.Location = new Point(399, 337);
            this.Remove.Name = "Remove";
            this.Remove.Size = new Size(90, 37);
            this.Remove.TabIndex = 9;
            this.Remove.Text = "Remove";
            this.Remove.UseVisualStyleBackColor = true;
            this.Remove.Click += new EventHandler(this.Remove_Click);
            // 
            // lblTargetsHeading
            // 
            this.lblTargetsHeading.AutoSize = true;
            this.lblTargetsHeading.Location = new Point(12, 279);
            this.lblTargetsHeading.Name = "lblTargetsHeading";
            this.lblTargetsHeading.Size = new Size(43, 13);
            this.lblTargetsHeading.TabIndex = 2;
            this.lblTargetsHeading.Text = "Targets";
            // 
            // lstTargets
            // 
            this.lstTargets.CheckBoxes = true;
            this.lstTargets.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.lstTargets.FullRowSelect = true;
            this.lstTargets.GridLines = true;
            this.lstTargets.LabelEdit = true;
            this.lstTargets.Location = new Point(15, 295);
            this.lstTargets.Name = "lstTargets";
            this.lstTargets.ShowGroups = false;
            this.lstTargets.Size = new Size(378, 116);
            this.lstTargets.Sorting = SortOrder.Ascending;
            this.lstTargets.TabIndex = 3;
            this.lstTargets.UseCompatibleStateImageBehavior = false;
            this.lstTargets.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Title";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "URL";
            this.columnHeader2.Width = 253;
            // 
            // btnAddURL
            // 
            this.btnAddURL.Location = new Point(399, 295);
            this.btnAddURL.Name = "btnAddURL";
            this.btnAddURL.Size = new Size(90, 36);
            this.btnAddURL.TabIndex = 8;
            this.btnAddURL.Text = "Add URL";
            this.btnAddURL.UseVisualStyleBackColor = true;
            this.btnAddURL.Click += new EventHandler(this.btnAddURL_Click);
            // 
            // chkForce
            // 
            this.chkForce.AutoSize = true;
            this.chkForce.Location = new Point(399, 395);
            this.chkForce.Name = "chkForce";
            this.chkForce.Size = new Size(53, 17);
            this.chkForce.TabIndex = 11;
            this.chkForce.Text = "Force";
            this.chkForce.UseVisualStyleBackColor = true;
            // 
            // panScopes
            // 
            this.panScopes.Controls.Add(this.rdoApplyTargetsForSolution);
            this.panScopes.Controls.Add(this.rdoApplyTargetsForFeature);
            this.panScopes.Controls.Add(this.rdoApplyTargetsForProject);
            this.panScopes.Location = new Point(88, 243);
            this.panScopes.Name = "panScopes";
            this.panScopes.Size = new Size(287, 30);
            this.panScopes.TabIndex = 15;
            // 
            // rdoApplyTargetsForSolution
            // 
            this.rdoApplyTargetsForSolution.AutoSize = true;
            this.rdoApplyTargetsForSolution.Location = new Point(176, 6);
            this.rdoApplyTargetsForSolution.Name = "rdoApplyTargetsForSolution";
            this.rdoApplyTargetsForSolution.Size = new Size(84, 17);
            this.rdoApplyTargetsForSolution.TabIndex = 6;
            this.rdoApplyTargetsForSolution.TabStop = true;
            this.rdoApplyTargetsForSolution.Text = "This solution";
            this.rdoApplyTargetsForSolution.UseVisualStyleBackColor = true;
            // 
            // rdoApplyTargetsForFeature
            // 
            this.rdoApplyTargetsForFeature.AutoSize = true;
            this.rdoApplyTargetsForFeature.Location = new Point(3, 6);
            this.rdoApplyTargetsForFeature.Name = "rdoApplyTargetsForFeature";
            this.rdoApplyTargetsForFeature.Size = new Size(81, 17);
            this.rdoApplyTargetsForFeature.TabIndex = 4;
            this.rdoApplyTargetsForFeature.TabStop = true;
            this.rdoApplyTargetsForFeature.Text = "This feature";
            this.rdoApplyTargetsForFeature.UseVisualStyleBackColor = true;
            // 
            // rdoApplyTargetsForProject
            // 
            this.rdoApplyTargetsForProject.AutoSize = true;
            this.rdoApplyTargetsForProject.Location = new Point(90, 6);
            this.rdoApplyTargetsForProject.Name = "rdoApplyTargetsForProject";
            this.rdoApplyTargetsForProject.Size = new Size(80, 17);
            this.rdoApplyTargetsForProject.TabIndex = 5;
            this.rdoApplyTargetsForProject.TabStop = true;
            this.rdoApplyTargetsForProject.Text = "This project";
            this.rdoApplyTargetsForProject.UseVisualStyleBackColor = true;
            // 
            // lblTargetsScope
            // 
            this.lblTargetsScope.AutoSize = true;
            this.lblTargetsScope.Location = new Point(12, 249);
            this.lblTargetsScope.Name = "lblTargetsScope";
            this.lblTargetsScope.Size = new Size(66, 13);
            this.lblTargetsScope.TabIndex = 14;
            this.lblTargetsScope.Text = "Targets from";
            // 
            // ucspExplorer1
            // 
            this.ucspExplorer1.CurrentProject = null;
            this.ucspExplorer1.DisableContextMenus = false;
            this.ucspExplorer1.Location = new Point(12, 39);
            this.ucspExplorer1.Name = "ucspExplorer1";
            this.ucspExplorer1.RemoteServerAddress = null;
            this.ucspExplorer1.RemoteServerPassword = null;
            this.ucspExplorer1.RemoteServerPort = 0;
            this.ucspExplorer1.RemoteServerUserName = null;
            this.ucspExplorer1.Size = new Size(381, 198);
            this.ucspExplorer1.TabIndex = 1;
            this.ucspExplorer1.ViewType = VSAddin.SPExplorer.eViewStyle.Tree;
            // 
            // DialogTargets
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(501, 456);
            this.Controls.Add(this.panScopes);
            this.Controls.Add(this.lblTargetsScope);
            this.Controls.Add(this.chkForce);
            this.Controls.Add(this.btnAddURL);
            this.Controls.Add(this.lstTargets);
            this.Controls.Add(this.lblTargetsHeading);
            this.Controls.Add(this.Remove);
            this.Controls.Add(this.btnAddToTargets);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.ucspExplorer1);
            this.Controls.Add(this.lblInfo);
            this.MaximizeBox = false;
            this.Name = "DialogTargets";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Deploy targets";
            this.panScopes.ResumeLayout(false);
            this.panScopes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

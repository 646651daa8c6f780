/*
 * Edits one feature folder in a modal dialog. The constructor wires the event handlers, and
 * InitializeForm builds a FeatureManager whose values fill four tabs: general properties, code
 * folder and namespace, elements, and activation dependencies. Each element becomes a
 * property-sheet object stored directly as an item of the elements list box. That list is the
 * working set that validation, resource saving and the final save all walk over. Resource-bound
 * strings are edited through two property grids and the resource dialogs. Closing with OK runs
 * ValidateForm and then SaveFeatureChanges, which pushes everything back into the FeatureManager
 * and writes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using System.Xml;
using System.Reflection;
using System.IO;
using SPVisualDev.VSAddin.Dialogs.PropertySheets;
using SPVisualDev.Services;
using EnvDTE80;
using System.ComponentModel.Design;
using System.Drawing.Design;
using VSLangProj80;

namespace SPVisualDev.VSAddin.Dialogs
{
    public class DialogFeatureEditor : Form
    {
        /// <summary>
        /// Read only in the constructor, to find the SpecialProject that owns the feature folder.
        /// </summary>
        private Connect m_addin_instance;
        /// <summary>
        /// Created in InitializeForm. Every read of stored feature values, every element add or
        /// remove, and the final write go through this instance.
        /// </summary>
        private Dialogs.FeatureManager m_feature_manager;
        /// <summary>
        /// Gives the EnvDTE project for code-model lookups, config keys and namespace building, and
        /// is passed to content-type sheets and the SharePoint explorer.
        /// </summary>
        private SpecialProject m_special_project;
        /// <summary>
        /// Code folder text as it stood after InitializeForm finished its defaulting.
        /// SaveFeatureChanges stores a folder only when the text box differs from this snapshot.
        /// </summary>
        private string m_default_code_folder_init_value;
        /// <summary>
        /// Namespace text after loading. In Automatic mode this is the computed namespace, not an
        /// empty string. SaveFeatureChanges compares the box against it.
        /// </summary>
        private string m_default_code_namesapce_init_value;
        /// <summary>
        /// Maps the parsed Feature.xml ID of each sibling feature folder to that folder's name.
        /// EnumAllFeaturesInProject rebuilds it, and it labels the activation dependency entries.
        /// </summary>
        private Dictionary<Guid, string> m_features_in_project = new Dictionary<Guid, string>();
        private ProjectItem m_feature_folder;
        /// <summary>
        /// Sheet shown in the General grid. It holds title, description, scope, version, hidden
        /// flag and receiver data until SaveFeatureChanges copies them into the manager.
        /// </summary>
        private PropertySheets.PropSheetFeatureInfo m_main_info;
        /// <summary>
        /// Resource file last chosen in DialogResourceEditor. The plain editor path of PickResource
        /// opens on it, and falls back to DefaultResourceFile while it is null or empty.
        /// </summary>
        private string m_resource_editor_last_used_file;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TabPage tabPageElements;
        private System.Windows.Forms.Button btnPageGeneral_GenerateID;
        private System.Windows.Forms.TextBox txtFeatureID;
        private System.Windows.Forms.Label lblFeatureID;
        private System.Windows.Forms.Label lblElementProperties;
        private System.Windows.Forms.PropertyGrid grdPageElements_Properties;
        private System.Windows.Forms.Label lblContainingElements;
        private System.Windows.Forms.Button btnPageElements_RemoveFeatureElement;
        private System.Windows.Forms.Button btnPageElements_AddFeatureElement;
        private System.Windows.Forms.ListBox lstPageElements_ContainingElements;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnPageGeneral_DefaultResourceFileNew;
        private System.Windows.Forms.Button btnPageGeneral_DefaultResourceFilePick;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnPageElements_PickResource;
        private System.Windows.Forms.Button btnPageElements_ImportContentType;
        private System.Windows.Forms.PropertyGrid grdPageGeneral_MainInfo;
        private System.Windows.Forms.Label lblPageGeneral_MainInfo;
        private System.Windows.Forms.TabPage tabActivationDeps;
        private System.Windows.Forms.Button btnPageGeneral_PickResource;
        private System.Windows.Forms.Button btnResourceEditor;
        private System.Windows.Forms.ListBox lstPageActivationDep_List;
        private System.Windows.Forms.Button btnPageActivationDep_delete;
        private System.Windows.Forms.Button btnPageActivationDep_add;
        private System.Windows.Forms.Label lblPageActivationDep_CurrentDependencies;
        private System.Windows.Forms.Label lblPageActivationDep_EnterFeatureID;
        private System.Windows.Forms.TextBox txtPageGeneral_DefaultResourceFile;
        private System.Windows.Forms.ComboBox cboPageActivationDep_FeatureToAdd;
        private System.Windows.Forms.TabPage tabPageCode;
        private System.Windows.Forms.CheckBox chkDefaultCodeNamespaceAuto;
        private System.Windows.Forms.TextBox txtDefaultCodeNamespace;
        private System.Windows.Forms.Label lblDefaultCodeNamespace;
        private System.Windows.Forms.Button btnDefaultCodeFolder;
        private System.Windows.Forms.Button btnPickDefaultCodeFolder;
        private System.Windows.Forms.TextBox txtDefaultCodeFolder;
        private System.Windows.Forms.Label lblDefaultCodeFolder;

        public DialogFeatureEditor(ProjectItem FeatureFolder, Connect AddinInstance)
        {
            InitializeComponent();
            m_addin_instance = AddinInstance;
            m_special_project = m_addin_instance.SpecialSolution.GetSpecialProject(FeatureFolder.ContainingProject);

            // Handlers are attached before InitializeForm runs. Setting Checked and the first
            // SelectedIndex during loading therefore already fires CheckedChanged and the element
            // selection handler.
            this.FormClosing += new FormClosingEventHandler(Dialog_FormClosing);
            this.Load += new EventHandler(Dialog_Load);
            lstPageElements_ContainingElements.SelectedIndexChanged += new EventHandler(lstPageElements_ContainingElements_SelectedIndexChanged);
            grdPageElements_Properties.PropertyValueChanged += new PropertyValueChangedEventHandler(PropertyGrid_PropertyValueChanged);
            grdPageElements_Properties.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(PropertyGrid_SelectedGridItemChanged);
            this.grdPageElements_Properties.SelectedObjectsChanged += new System.EventHandler(this.grdPageElements_Properties_SelectedObjectsChanged);
            this.grdPageGeneral_MainInfo.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid_PropertyValueChanged);
            this.grdPageGeneral_MainInfo.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.PropertyGrid_SelectedGridItemChanged);
            txtDefaultCodeFolder.TextChanged += new EventHandler(txtDefaultCodeFolder_TextChanged);
            chkDefaultCodeNamespaceAuto.CheckedChanged += new EventHandler(chkDefaultCodeNamespaceAuto_CheckedChanged);
            // Must be assigned before InitializeForm, whose first statement reads the folder name.
            m_feature_folder = FeatureFolder;
            InitializeForm();
        }

        internal SpecialProject Project
        {
            get { return m_special_project; }
        }

        /// <summary>
        /// Returns the raw box text, placeholders included. The &lt;Project root&gt; prefixing that
        /// SaveFeatureChanges applies is not done here.
        /// </summary>
        internal string DefaultCodeFolder
        {
            get { return txtDefaultCodeFolder.Text; }
        }

        internal string DefaultCodeNamespace
        {
            get { return txtDefaultCodeNamespace.Text; }
        }

        internal FeatureManager FeatureManager
        {
            get { return m_feature_manager; }
        }

        /// <summary>
        /// Translates between the stored token _Res and the display text &lt;Feature
        /// folder&gt;\Resources. Example: a stored _RES matches (the setter ignores case) and shows
        /// the placeholder; reading back returns _Res. Any other text passes through unchanged both
        /// ways.
        /// </summary>
        internal string DefaultResourceFile
        {
            get
            {
                if (txtPageGeneral_DefaultResourceFile.Text == "<Feature folder>\\Resources")
                    return "_Res";
                else
                    return txtPageGeneral_DefaultResourceFile.Text;
            }
            set
            {
                if (string.Compare(value, "_Res", true) == 0)
                {
                    txtPageGeneral_DefaultResourceFile.Text = "<Feature folder>\\Resources";
                }
                else
                {
                    txtPageGeneral_DefaultResourceFile.Text = value;
                }
            }
        }

        /// <summary>
        /// Checking Automatic recomputes the namespace from the code folder and locks the box.
        /// Unchecking keeps the last computed text but makes it editable.
        /// </summary>
        void chkDefaultCodeNamespaceAuto_CheckedChanged(object sender, EventArgs e)
        {
            if (chkDefaultCodeNamespaceAuto.Checked)
            {
                txtDefaultCodeNamespace.Text = GetDefaultCodeNamespace();
            }
            txtDefaultCodeNamespace.Enabled = !chkDefaultCodeNamespaceAuto.Checked;
        }

        /// <summary>
        /// Keeps an automatic namespace in step with every change to the code folder text. With
        /// Automatic off, folder edits leave the namespace alone.
        /// </summary>
        void txtDefaultCodeFolder_TextChanged(object sender, EventArgs e)
        {
            if (chkDefaultCodeNamespaceAuto.Checked)
            {
                txtDefaultCodeNamespace.Text = GetDefaultCodeNamespace();
            }
        }

        /// <summary>
        /// Loads the feature and fills every tab. DefaultResourceFile is set before any sheet is
        /// built, because each sheet is constructed with it. The code folder text is settled before
        /// GetDefaultCodeNamespace reads it.
        /// </summary>
        private void InitializeForm()
        {
            this.Text = m_feature_folder.Name;

            m_feature_manager = new FeatureManager(m_special_project, m_feature_folder);
            m_feature_manager.ReadContent();

            lstPageElements_ContainingElements.Sorted = true;
            btnPageElements_ImportContentType.Visible = false;


            string li = Common.GetProjectItemPath(m_feature_folder.ProjectItems.Item("Feature.xml"));

            txtFeatureID.Text = m_feature_manager.FeatureID;

            // Goes through the setter, so a stored _Res shows as the placeholder. The getter then
            // hands _Res to every sheet built below.
            DefaultResourceFile = m_feature_manager.FeatureDefaultResourceFile;

            m_main_info = new PropertySheets.PropSheetFeatureInfo(DefaultResourceFile, m_feature_folder, null);
            // RawString holds the stored text, which may be a resource reference that
            // ResourceHelper recognises rather than literal text.
            m_main_info.Title.RawString = m_feature_manager.FeatureTitle;
            m_main_info.Description.RawString = m_feature_manager.FeatureDescription;

            // NoSort shows properties in the order the type descriptor returns them instead of
            // alphabetically.
            grdPageGeneral_MainInfo.PropertySort = PropertySort.NoSort;
            grdPageGeneral_MainInfo.SelectedObject = m_main_info;

            grdPageElements_Properties.PropertySort = PropertySort.NoSort;
            
            string t_scope_str = m_feature_manager.FeatureScope;
            // Scope starts as ScopeInvalid and changes only when the stored text parses, ignoring
            // case, to another enum value. An empty, unknown or malformed value stays invalid, and
            // ValidateForm reports that as a blocking error.
            m_main_info.Scope = FeatureScopeEnum.ScopeInvalid;
            FeatureScopeEnum t_scope;

            if (!string.IsNullOrEmpty(t_scope_str))
            {
                t_scope = FeatureScopeEnum.ScopeInvalid;

                // Enum.Parse throws on a name it does not know. The empty catch leaves t_scope at
                // ScopeInvalid.
                try
                {
                    t_scope = (FeatureScopeEnum)Enum.Parse(typeof(FeatureScopeEnum), t_scope_str, true);
                }
                catch { }

                if (t_scope != FeatureScopeEnum.ScopeInvalid)
                {
                    m_main_info.Scope = t_scope;
                }
            }

            m_main_info.Version = m_feature_manager.FeatureVersion;
            m_main_info.Hidden = m_feature_manager.FeatureHidden;

            m_main_info.ReceiverAssembly = m_feature_manager.FeatureEventReceiverAssembly;
            m_main_info.ReceiverClass = m_feature_manager.FeatureEventReceiverClass;

            // An empty ID (a text box turns null into an empty string) gets a fresh uppercase
            // hyphenated GUID. It is stored only when the dialog is saved.
            if (FeatureID == string.Empty)
            {
                FeatureID = Guid.NewGuid().ToString("D").ToUpper();
            }

            // With no stored code folder, the project key EventRecCodeInFeatureFolder decides.
            // Missing or true gives <Feature folder>\CodeFiles. False takes the EventRecNSsuffix
            // value, or <Project root>\CodeFiles when that is empty. bool.Parse throws on anything
            // but true or false in any case, and the exception leaves the constructor uncaught.
            if (string.IsNullOrEmpty(m_feature_manager.FeatureDefaultCodeFolder))
            {
                string is_in_feature_folder = Common.GetProjectGlobalConfigKey(m_special_project.Project, "EventRecCodeInFeatureFolder");

                if (string.IsNullOrEmpty(is_in_feature_folder))
                {
                    txtDefaultCodeFolder.Text = "<Feature folder>\\CodeFiles";
                }
                else
                {
                    if (bool.Parse(is_in_feature_folder))
                    {
                        txtDefaultCodeFolder.Text = "<Feature folder>\\CodeFiles";
                    }
                    else
                    {
                        txtDefaultCodeFolder.Text = Common.GetProjectGlobalConfigKey(m_special_project.Project, "EventRecNSsuffix");

                        if (txtDefaultCodeFolder.Text == "") txtDefaultCodeFolder.Text = "<Project root>\\CodeFiles";
                    }
                }
            }
            else
            {
                txtDefaultCodeFolder.Text = m_feature_manager.FeatureDefaultCodeFolder;
            }
            // Snapshot taken after all defaulting. A default the user never touches is therefore
            // not written back by SaveFeatureChanges.
            m_default_code_folder_init_value = txtDefaultCodeFolder.Text;

            // An empty stored namespace means Automatic mode: the namespace is computed from the
            // folder and the box is locked. Setting Checked raises CheckedChanged, which
            // recomputes the same value.
            if (string.IsNullOrEmpty(m_feature_manager.FeatureDefaultCodeNamespace))
            {
                txtDefaultCodeNamespace.Text = GetDefaultCodeNamespace();
                txtDefaultCodeNamespace.Enabled = false;
                chkDefaultCodeNamespaceAuto.Checked = true;
            }
            else
            {
                txtDefaultCodeNamespace.Text = m_feature_manager.FeatureDefaultCodeNamespace;
            }
            m_default_code_namesapce_init_value = txtDefaultCodeNamespace.Text;

            // Resets the feature sheet's dirty flag after loading, so HasPendingResourceChanges
            // starts clean for it.
            m_main_info.HasUnsavedResourceChanges = false;


            // Each element the manager reports gets the sheet type that matches its element name.
            // Names outside the six cases here get no sheet, so they are not listed, validated, or
            // visited by SaveFeatureChanges.
            foreach (ElementInfo t_element_info in m_feature_manager.GetAllElements())
            {
                switch (t_element_info.ElementName)
                {
                    case "ListTemplate":
                        PropertySheets.PropSheetListTemplate t_proplist = new PropertySheets.PropSheetListTemplate(DefaultResourceFile, m_feature_folder, t_element_info);
                        // Only list templates and content types receive SetNewSheetFlag here. The
                        // selection handler re-applies the flag from ElementInfo.New for these two
                        // types each time one is shown.
                        t_proplist.SetNewSheetFlag(false);
                        AddElementToContainingList(t_proplist);
                        continue;

                    case "ContentType":
                        PropertySheets.PropSheetContentType t_propcontent = new PropertySheets.PropSheetContentType(DefaultResourceFile, m_feature_folder, t_element_info, m_special_project);
                        t_propcontent.SetNewSheetFlag(false);
                        AddElementToContainingList(t_propcontent);
                        continue; 

                    case "Module":
                        PropertySheets.PropSheetModule t_propmodule = new PropertySheets.PropSheetModule(DefaultResourceFile, m_feature_folder, t_element_info);
                        AddElementToContainingList(t_propmodule);
                        continue;

                    case "ListInstance":
                        PropertySheets.PropSheetListInstance t_proplistinstance = new PropertySheets.PropSheetListInstance(DefaultResourceFile, m_feature_folder, t_element_info);
                        AddElementToContainingList(t_proplistinstance);
                        continue;

                    case "CustomAction":
                        PropertySheets.PropSheetCustomAction t_propcustomaction = new PropertySheets.PropSheetCustomAction(DefaultResourceFile, m_feature_folder, t_element_info);
                        AddElementToContainingList(t_propcustomaction);
                        continue;

                    case "Field":
                        PropertySheets.PropSheetField t_propfield = new PropertySheets.PropSheetField(DefaultResourceFile, m_feature_folder, t_element_info);
                        AddElementToContainingList(t_propfield);
                        continue;

                    default:
                        continue;
                }
            }

            

            EnumAllFeaturesInProject();

            // Combo entries take the form name:GUID, which btnPageActivationDep_add_Click splits
            // on the colon.
            foreach (KeyValuePair<Guid, string> t_kvp in m_features_in_project)
            {
                cboPageActivationDep_FeatureToAdd.Items.Add(t_kvp.Value + ":" + t_kvp.Key.ToString().ToUpper());
            }

            // A dependency whose GUID is not among the sibling features still shows, labelled
            // "(feature not in project)".
            foreach (Guid t_guid in m_feature_manager.ActivationDependencies)
            {
                if (m_features_in_project.ContainsKey(t_guid))
                {
                    lstPageActivationDep_List.Items.Add(m_features_in_project[t_guid] + ":" + t_guid.ToString("D").ToUpper());
                }
                else
                {
                    lstPageActivationDep_List.Items.Add("(feature not in project):" + t_guid.ToString("D").ToUpper());
                }
            }

            // From here on, leaving the default resource box, or pressing Enter in it, applies the
            // typed file to every sheet.
            txtPageGeneral_DefaultResourceFile.Leave += new EventHandler(txtPageGeneral_DefaultResourceFile_Leave);
            txtPageGeneral_DefaultResourceFile.KeyDown += new KeyEventHandler(txtPageGeneral_DefaultResourceFile_KeyDown);
            // Starts disabled. RefreshPickResourceButtonStatus enables it when a resource-string
            // property is selected.
            btnPageElements_PickResource.Enabled = false;

            // The list is sorted, so index 0 is the alphabetically first sheet text. Selecting it
            // fires the selection handler, which loads that sheet into the element grid.
            if (lstPageElements_ContainingElements.Items.Count > 0)
            {
                lstPageElements_ContainingElements.SelectedIndex = 0;
            }
        }

        void Dialog_Load(object sender, EventArgs e)
        {
            // Puts the General grid's name column at 150 pixels. MoveSplitter uses reflection, and
            // this handler has no try/catch around it.
            MoveSplitter(grdPageGeneral_MainInfo, 150);
        }

        /// <summary>
        /// Scans the parent of the feature folder, so the current feature counts too, for physical
        /// folders holding a Feature.xml. Each parsed ID is mapped to its folder name. A folder
        /// whose file fails to load, whose ID is not a GUID, or whose ID was already added is
        /// skipped by the empty catch.
        /// </summary>
        void EnumAllFeaturesInProject()
        {
            // Replaced rather than cleared, so every call starts from an empty map.
            m_features_in_project = new Dictionary<Guid, string>();
            ProjectItem t_project_features_folder = m_feature_folder.Collection.Parent as ProjectItem;

            foreach (ProjectItem t_item in t_project_features_folder.ProjectItems)
            {
                // Only physical folders count; files at this level are skipped.
                if (t_item.Kind != Constants.vsProjectItemKindPhysicalFolder) continue;

                string t_folder = Common.GetProjectItemPath(t_item);

                if (!File.Exists(t_folder + "\\Feature.xml"))
                {
                    continue;
                }

                try
                {
                    XmlDocument t_feature_xml = new XmlDocument();
                    t_feature_xml.Load(t_folder + "\\Feature.xml");
                    string t_id = Common.GetXmlAttribute(t_feature_xml.DocumentElement, "ID");
                    // Keys are Guid values, so stored IDs that differ only in case or braces map
                    // to the same entry, and the later one is skipped by Dictionary.Add throwing.
                    m_features_in_project.Add(new Guid(t_id.Trim().ToUpper()), t_item.Name);
                }
                catch { }
            }
        }

        /// <summary>
        /// Enter is turned into a focus change, so txtPageGeneral_DefaultResourceFile_Leave applies
        /// the typed name at once.
        /// </summary>
        void txtPageGeneral_DefaultResourceFile_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    tabPageGeneral.Select();    // defocuses txtPageGeneral_DefaultResourceFile
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Runs on every leave, even when the text is unchanged. With pending resource edits it
        /// asks Yes/No/Cancel. Cancel returns with the typed text still in the box but not pushed
        /// to the sheets; No goes on without saving; Yes saves first.
        /// </summary>
        void txtPageGeneral_DefaultResourceFile_Leave(object sender, EventArgs e)
        {
            try
            {
                if (HasPendingResourceChanges())
                {
                    const string t_msg = "All unsaved resource changes will be discarded if changing the default resource file. Do you want to save them?";
                    DialogResult t_result = MessageBox.Show(t_msg, "Prompt", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    if (t_result == DialogResult.None || t_result == DialogResult.Cancel)
                    {
                        return;
                    }

                    if (t_result == DialogResult.Yes)
                    {
                        SaveAllPendingResourceChanges();
                    }
                }

                // Routed through the setter, so typing either _Res or the placeholder text ends
                // with the placeholder shown and _Res returned by the getter.
                DefaultResourceFile = txtPageGeneral_DefaultResourceFile.Text;
                // Pushes the new file into every sheet and into m_main_info. The refreshes that
                // follow redisplay resource values from it.
                InvalidateResourceCache();
                grdPageElements_Properties.Refresh();
                grdPageGeneral_MainInfo.Refresh();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Leaving without OK (Cancel button, close box or Escape) asks for confirmation first.
        /// Answering Cancel to that keeps the dialog open. With OK, a blocking validation error
        /// also keeps it open, as does a save that AddListTemplateFiles stops. An exception from
        /// SaveFeatureChanges is only shown and does not cancel the close.
        /// </summary>
        void Dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (DialogResult != DialogResult.OK)
                {
                    // The default button is Cancel, so pressing Enter on the prompt keeps the
                    // dialog open.
                    DialogResult t_result = MessageBox.Show("Discard changes?", "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (t_result != DialogResult.OK)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // A confirmed discard reaches this return, and the form closes with nothing
                // written.
                if (DialogResult != DialogResult.OK) return;

                // Passing false makes ValidateForm prompt for each finding in order, rather than
                // failing silently on the first blocking one.
                bool continue_yes = ValidateForm(false);

                if (!continue_yes)
                {
                    e.Cancel = true;
                    return;
                }

                if (!SaveFeatureChanges())
                    e.Cancel = true;
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Both grids share this handler; the sender tells which grid's selection to test.
        /// </summary>
        void PropertyGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            try
            {
                RefreshPickResourceButtonStatus(sender as PropertyGrid);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Both pick buttons follow whichever grid last changed selection and are enabled only when
        /// its selected value is a ResourceStringContainer. Example: selecting Title in the General
        /// grid also enables the Elements tab button, until some grid selects a non-container item.
        /// </summary>
        void RefreshPickResourceButtonStatus(PropertyGrid grid)
        {
            if (grid.SelectedGridItem == null)
            {
                btnPageElements_PickResource.Enabled = false;
                btnPageGeneral_PickResource.Enabled = false;
            }
            else if (grid.SelectedGridItem.Value is ResourceStringContainer)
            {
                btnPageElements_PickResource.Enabled = true;
                btnPageGeneral_PickResource.Enabled = true;
            }
            else
            {
                btnPageElements_PickResource.Enabled = false;
                btnPageGeneral_PickResource.Enabled = false;
            }
        }

        // The propertygrid is locked to a refrence width on each level, this hack sets it back

        void MoveSplitter(PropertyGrid propertyGrid, int x)
        {
            // Reaches the grid's non-public gridView field and calls its non-public MoveSplitterTo
            // with the pixel offset. If either member is absent, InvokeMember throws.
            object value = typeof(PropertyGrid).InvokeMember("gridView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, propertyGrid, null);

            value.GetType().InvokeMember("MoveSplitterTo",BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, value,new object[] { x });
            propertyGrid.Focus();
        }

        /// <summary>
        /// Hides the import button, then shows it again only when the element grid holds an object
        /// whose exact type is PropSheetContentType; a subclass would not match. The list refresh
        /// redraws item texts after an edit.
        /// </summary>
        void grdPageElements_Properties_SelectedObjectsChanged(object sender, EventArgs e)
        {
            try
            {
                btnPageElements_ImportContentType.Visible = false;
                lstPageElements_ContainingElements.Refresh();
                if (grdPageElements_Properties.SelectedObject == null) return;
                if (grdPageElements_Properties.SelectedObject.GetType() == typeof(PropertySheets.PropSheetContentType))
                {
                    btnPageElements_ImportContentType.Visible = true;
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Shared by both grids. It applies the property-specific reactions below, and for the
        /// element grid it writes the edited sheet back into its list slot so the list shows the
        /// sheet's current text.
        /// </summary>
        void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            try
            {
                PropertyGrid t_grid = sender as PropertyGrid;
                
                // Applies only when the property's previous raw text was a resource reference. The
                // user confirms the key change: OK rebuilds a container from the new raw text and
                // the current DefaultResourceFile, and any other answer puts the old container
                // back.
                if (e.ChangedItem.PropertyDescriptor.PropertyType == typeof(ResourceStringContainer))
                {
                    ResourceStringContainer old_value = e.OldValue as ResourceStringContainer;
                    ResourceStringContainer new_value = e.ChangedItem.Value as ResourceStringContainer;

                    
                    
                        if (ResourceHelper.IsResourceString(old_value.RawString))
                        {
                            string t_msg = "Changing the resource key will discard all changes made since last save for this resource key. Do you want to change it?";
                            
                            if (MessageBox.Show(t_msg, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                            {
                                ResourceStringContainer last_value = new ResourceStringContainer(new_value.RawString, DefaultResourceFile, m_feature_folder);
                                e.ChangedItem.PropertyDescriptor.SetValue(t_grid.SelectedObject, last_value);
                            }
                            else
                            {
                                e.ChangedItem.PropertyDescriptor.SetValue(t_grid.SelectedObject, old_value);
                            }
                            t_grid.Refresh();
                        }
                   
                }
                
                // Looks up the typed receiver class name in the project's code model. When nothing
                // matches, the value stays as typed and no further step runs. A class that does
                // not derive from SPFeatureReceiver is refused and the old value restored.
                if (e.ChangedItem.PropertyDescriptor.Name == "ReceiverClass")
                {
                    CodeClass t_codeclass = m_special_project.Project.CodeModel.CodeTypeFromFullName(e.ChangedItem.Value as string) as CodeClass;

                    if (t_codeclass != null)
                    {
                        if (!Common.HasBaseCodeClass(t_codeclass, "SPFeatureReceiver"))
                        {
                            MessageBox.Show("Selected class must inherit from SPFeatureEventReceiver.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.ChangedItem.PropertyDescriptor.SetValue(t_grid.SelectedObject, e.OldValue);
                            t_grid.Refresh();
                        }
                        else
                        {
                            // A receiver defined in this project's source gets the project's build
                            // assembly name, or a placeholder sentence when that name is not yet
                            // available. A class from elsewhere clears ReceiverAssembly.
                            if (t_codeclass.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject)
                            {
                                string ass_name = Common.GetTargetBuildAssemblyName(m_feature_folder.ContainingProject, true);

                                if (string.IsNullOrEmpty(ass_name))
                                {
                                    m_main_info.ReceiverAssembly = "(will be generated when the project is built next time and the feature is refreshed.)";
                                }
                                else
                                {
                                    m_main_info.ReceiverAssembly = ass_name;
                                }
                            }
                            else
                            {
                                m_main_info.ReceiverAssembly = "";
                            }

                            m_feature_manager.GenerateEventReceivers();
                            t_grid.Refresh();
                        }
                    }
                }

                // Any edit to EventReceiverClasses regenerates receivers through the manager, as
                // an accepted ReceiverClass does.
                if (e.ChangedItem.PropertyDescriptor.Name == "EventReceiverClasses")
                {
                    m_feature_manager.GenerateEventReceivers();
                    t_grid.Refresh();
                }

                // Identified by the designer Name string, so renaming that control in the designer
                // turns this branch off.
                if (t_grid.Name == "grdPageElements_Properties")
                {
                    if (lstPageElements_ContainingElements.SelectedIndex != -1)
                        lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = t_grid.SelectedObject;
                    lstPageElements_ContainingElements.Refresh();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Items are the sheet objects themselves. The list shows their ToString, and every walk
        /// over Items casts back to IPropertySheet or a concrete sheet type.
        /// </summary>
        public void AddElementToContainingList(object PropertySheet)
        {
            lstPageElements_ContainingElements.Items.Add(PropertySheet);
        }

        /// <summary>
        /// Order matters. Pending resource edits are saved first. Moved elements are then re-added
        /// under their new file, and files are generated for new elements. After that the
        /// feature-level values are copied across, and WriteContent runs last. A false result from
        /// AddListTemplateFiles returns false before the feature properties are copied and before
        /// WriteContent, so nothing after that point is written and the dialog stays open.
        /// </summary>
        bool SaveFeatureChanges()
        {
            string skip_push_down = m_special_project.GetUserSettingsValue("SkipFilesPushDown");

            if (HasPendingResourceChanges())
                SaveAllPendingResourceChanges();

            // Every add path in this class puts an IPropertySheet in the list. The loop uses the
            // cast result without a null check.
            foreach (object t_object in lstPageElements_ContainingElements.Items)
            {
                IPropertySheet t_sheet = t_object as IPropertySheet;

                // Remove elements that has been moved to another path
                if (t_sheet.ElementFileNameHasChanged)
                {
                    // Event receiver data is copied into new lists before RemoveElement and
                    // attached to the re-added ElementInfo, so a moved element keeps its
                    // receivers.
                    List<CodeClass> save_classes = new List<CodeClass>(t_sheet.ElementInfo.AttachedEventReceiverClasses);
                    List<CodeClass> save_classesinit = new List<CodeClass>(t_sheet.ElementInfo.AttachedEventReceiverClassesInit);
                    List<EventReceiverInfo> save_evrec = new List<EventReceiverInfo>(t_sheet.ElementInfo.EventReceivers);
                    List<EventReceiverInfo> save_evrecinit = new List<EventReceiverInfo>(t_sheet.ElementInfo.EventReceiversInit);

                    m_feature_manager.RemoveElement(t_sheet.ElementInfo.ID, false);
                    // Re-creates the element under the file name the sheet now reports, from the
                    // sheet's current XML.
                    ElementInfo t_info = m_feature_manager.AddElement(t_sheet.ElementFileName, t_sheet.PropXmlNode.OuterXml);

                    t_info.AttachedEventReceiverClasses = save_classes;
                    t_info.AttachedEventReceiverClassesInit = save_classesinit;
                    t_info.EventReceivers = save_evrec;
                    t_info.EventReceiversInit = save_evrecinit;

                    // The sheet is repointed at the fresh ElementInfo; the New check below reads
                    // it.
                    t_sheet.ElementInfo = t_info;
                }

                // Generate element new files in project
                XmlElement t_element_node = t_sheet.PropXmlNode;
                // The XML node's local name, not the sheet's class, picks the file-generation
                // branch.
                string t_type = t_element_node.LocalName;

                // Only elements marked New get files. Existing elements are left as they are on
                // disk.
                if (t_sheet.ElementInfo.New)
                {
                    if (t_type == "ListTemplate")
                    {
                        PropSheetListTemplate t_prop_listtempl = t_object as PropSheetListTemplate;
                        // Folders already created for earlier new elements in this loop stay in
                        // place when this returns false.
                        bool add_yes = AddListTemplateFiles(t_prop_listtempl, t_prop_listtempl.OriginalType.ToString());
                        if (!add_yes) return false;
                    }
                    else if (t_type == "ContentType")
                    {
                        // New content types need no project files; continue moves on to the next
                        // element.
                        continue;
                    }
                    else if (t_type == "Module")
                    {
                        PropSheetModule t_module = t_object as PropSheetModule;
                        ProjectItem t_module_folder = null;
                        // The folder name comes from the module's Name, reduced to its key by
                        // GetElementFolderName when it is a resource string, then stripped of
                        // characters illegal in file names.
                        string folderReplace = Common.FilterIllegalCharsInFileName(GetElementFolderName(t_module.Name));
                        try
                        {
                            // Any exception from AddFolder is reported as a name clash. The module
                            // then keeps its XML entry but gets no files.
                            t_module_folder = m_feature_folder.ProjectItems.AddFolder(folderReplace, Constants.vsProjectItemKindPhysicalFolder);
                        }
                        catch
                        {
                            MessageBox.Show("Feature already contains an element folder named '" + folderReplace + "'. Element files will be skipped.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        if (t_module_folder == null) continue;

                        // Only the WebPart and MasterPage subtypes get template files. Any other
                        // new module gets just the empty folder.
                        if (t_module.SubType == "WebPart")
                        {
                            AddWebPartFiles(t_module, t_module_folder);
                        }
                        else if (t_module.SubType == "MasterPage")
                        {
                            AddMasterPage(t_module, t_module_folder);
                        }
                    }
                }
            }

            // Feature-level values are copied only after all element files exist, and WriteContent
            // then writes everything in one call.
            m_feature_manager.FeatureTitle = m_main_info.Title.RawString;
            m_feature_manager.FeatureDescription = m_main_info.Description.RawString;
            m_feature_manager.FeatureID = FeatureID;
            m_feature_manager.FeatureScope = m_main_info.Scope.ToString();
            m_feature_manager.FeatureDefaultResourceFile = DefaultResourceFile;
            m_feature_manager.FeatureHidden = m_main_info.Hidden;
            m_feature_manager.FeatureVersion = m_main_info.Version;

            string t_default_code_folder;

            // Text not starting with either placeholder is taken as relative to the project root.
            // Example: Code\Rec becomes <Project root>\Code\Rec, and \Code becomes <Project
            // root>\Code.
            if (txtDefaultCodeFolder.Text.StartsWith("<Project root>\\", StringComparison.OrdinalIgnoreCase) ||
                txtDefaultCodeFolder.Text.StartsWith("<Feature folder>\\", StringComparison.OrdinalIgnoreCase))
            {
                t_default_code_folder = txtDefaultCodeFolder.Text;
            }
            else
            {
                if (txtDefaultCodeFolder.Text.StartsWith("\\"))
                {
                    t_default_code_folder = "<Project root>" + txtDefaultCodeFolder.Text;
                }
                else
                {
                    t_default_code_folder = "<Project root>\\" + txtDefaultCodeFolder.Text;
                }
            }

            // Stored only when the raw text differs from the load-time snapshot, so an untouched
            // default stays unstored. The stored value is the normalised one.
            if (m_default_code_folder_init_value != txtDefaultCodeFolder.Text)
            {
                m_feature_manager.FeatureDefaultCodeFolder = t_default_code_folder;
            }

            // Automatic mode is stored as an empty namespace. A feature loaded in Automatic mode
            // has a computed snapshot, so the compare below sees a change and writes empty. An
            // explicit namespace left unchanged with Automatic off is not written.
            if (chkDefaultCodeNamespaceAuto.Checked) txtDefaultCodeNamespace.Text = string.Empty;

            if (m_default_code_namesapce_init_value != txtDefaultCodeNamespace.Text)
            {
                m_feature_manager.FeatureDefaultCodeNamespace = txtDefaultCodeNamespace.Text;
            }
            
            // Receiver assembly and class are copied on every save, unlike the code folder and
            // namespace.
            m_feature_manager.FeatureEventReceiverAssembly = m_main_info.ReceiverAssembly;
            m_feature_manager.FeatureEventReceiverClass = m_main_info.ReceiverClass;

            m_feature_manager.WriteContent(false);
            return true;
        }

        /// <summary>
        /// Builds a namespace from the filtered project name plus the code folder, with backslashes
        /// turned into dots. With project P: &lt;Project root&gt;\Code\Rec gives P.Code.Rec; any
        /// &lt;Feature folder&gt;\ path gives P.Features.&lt;filtered feature folder name&gt;,
        /// ignoring the rest; Code\Rec gives P.Code.Rec.
        /// </summary>
        string GetDefaultCodeNamespace()
        {
            string path = txtDefaultCodeFolder.Text;

            if (txtDefaultCodeFolder.Text.StartsWith("<Project root>\\", StringComparison.OrdinalIgnoreCase))
            {
                path = Common.FilterIllegalCharsInFileName(m_special_project.Project.Name) + "." +
                    txtDefaultCodeFolder.Text.Replace("<Project root>\\", "").Replace("\\", ".");
            }
            else if (txtDefaultCodeFolder.Text.StartsWith("<Feature folder>\\", StringComparison.OrdinalIgnoreCase))
            {
                path = Common.FilterIllegalCharsInFileName(m_special_project.Project.Name) + "." +
                    "Features." + Common.FilterIllegalCharsInFileName(m_feature_folder.Name);
            }
            else
            {
                path = Common.FilterIllegalCharsInFileName(m_special_project.Project.Name) + "." +
                    txtDefaultCodeFolder.Text.Replace("\\", ".");
            }

            // Removes every ".12" sequence wherever it appears in the built name.
            path = path.Replace(".12", "");

            return path;
        }

        /// <summary>
        /// With nothing selected, the element grid is cleared. Content type and list template
        /// sheets get their new flag re-synced from ElementInfo.New before being shown. Focus then
        /// moves to the grid.
        /// </summary>
        void lstPageElements_ContainingElements_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lstPageElements_ContainingElements.SelectedItem == null)
                {
                    grdPageElements_Properties.SelectedObject = null;
                    grdPageElements_Properties.Refresh();
                    return;
                }

                bool t_element_is_new;
                if (lstPageElements_ContainingElements.SelectedItem is PropSheetContentType)
                {
                    t_element_is_new = (lstPageElements_ContainingElements.SelectedItem as PropSheetContentType).ElementInfo.New;
                    (lstPageElements_ContainingElements.SelectedItem as PropSheetContentType).SetNewSheetFlag(t_element_is_new);
                }
                else if (lstPageElements_ContainingElements.SelectedItem is PropSheetListTemplate)
                {
                    t_element_is_new = (lstPageElements_ContainingElements.SelectedItem as PropSheetListTemplate).ElementInfo.New;
                    (lstPageElements_ContainingElements.SelectedItem as PropSheetListTemplate).SetNewSheetFlag(t_element_is_new);
                }

                grdPageElements_Properties.SelectedObject = lstPageElements_ContainingElements.SelectedItem;
                grdPageElements_Properties.Refresh();
                grdPageElements_Properties.Focus();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Asks DialogElementSelector for a type name and registers a new element with the
        /// FeatureManager at once, with a null file name and minimal XML. It wraps the element in
        /// the matching sheet with starter values and adds and selects it. An unknown type name
        /// registers nothing.
        /// </summary>
        void btnPageElements_AddFeatureElement_Click(object sender, EventArgs e)
        {
            try
            {
                string t_selected_type = null;

                using (DialogElementSelector t_dlg = new DialogElementSelector())
                {
                    DialogResult t_result = t_dlg.ShowDialog(this);

                    if (t_result != DialogResult.OK) return;
                    if (string.IsNullOrEmpty(t_dlg.SelectedItem)) return;

                    t_selected_type = t_dlg.SelectedItem;
                }

                ElementInfo t_newelementinfo;
                PropSheetListTemplate t_newlisttemplate;
                PropSheetContentType t_newcontenttype;
                PropSheetModule t_newmodule;
                PropSheetListInstance t_newlistinstance;
                PropSheetCustomAction t_newcustomaction;

                switch (t_selected_type)
                {
                    case "ListTemplate":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<ListTemplate/>");
                        t_newlisttemplate = new PropSheetListTemplate(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        // Starts at the first value from 10001 upward that no listed template
                        // uses. Example: with 10001 and 10002 taken, it gets 10003.
                        t_newlisttemplate.Type = int.Parse(FindNextUniqeListDefinitionId(10001).ToString());
                        t_newlisttemplate.SecurityBits = 11;
                        t_newlisttemplate.Name = "";
                        t_newlisttemplate.SetNewSheetFlag(true);
                        grdPageElements_Properties.SelectedObject = t_newlisttemplate;
                        // On the sorted list, Items.Add returns the item's sorted position, which
                        // is selected directly, so the selection handler shows the new sheet.
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newlisttemplate);
                        break;

                    case "ContentType":
                        // A new content type starts with an empty FieldRefs child element.
                        t_newelementinfo = m_feature_manager.AddElement(null, "<ContentType><FieldRefs xmlns=\"http://schemas.microsoft.com/sharepoint/\"/></ContentType>");
                        t_newcontenttype = new PropSheetContentType(DefaultResourceFile, m_feature_folder, t_newelementinfo, m_special_project);
                        t_newcontenttype.SetNewSheetFlag(true);
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newcontenttype);
                        break;

                    case "Module":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<Module/>");
                        t_newmodule = new PropSheetModule(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        // GetSafeName derives a name from Module and the feature folder's path,
                        // and Path starts equal to it.
                        t_newmodule.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "Module");
                        t_newmodule.Path = t_newmodule.Name;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newmodule);
                        break;

                    case "ListInstance":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<ListInstance/>");
                        t_newlistinstance = new PropSheetListInstance(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        t_newlistinstance.FeatureId = m_feature_manager.FeatureID;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newlistinstance);
                        break;

                    case "CustomAction":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<CustomAction/>");
                        t_newcustomaction = new PropSheetCustomAction(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newcustomaction);
                        break;

                    // WebPart and MasterPage are Module elements told apart by SubType and a
                    // preset Url. SaveFeatureChanges reads SubType to choose which template files
                    // to add.
                    case "WebPart":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<Module/>");
                        PropSheetModule t_newwebpart = new PropSheetModule(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        t_newwebpart.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "WebPart");
                        t_newwebpart.Path = t_newwebpart.Name;
                        t_newwebpart.Url.RawString = "_catalogs/wp";
                        t_newwebpart.SubType = "WebPart";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newwebpart);
                        break;

                    case "MasterPage":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<Module/>");
                        PropSheetModule t_newmasterpage = new PropSheetModule(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        t_newmasterpage.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "MasterPage");
                        t_newmasterpage.Path = t_newmasterpage.Name;
                        t_newmasterpage.Url.RawString = "_catalogs/masterpage";
                        t_newmasterpage.SubType = "MasterPage";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newmasterpage);
                        break;

                    case "Field":
                        t_newelementinfo = m_feature_manager.AddElement(null, "<Field/>");
                        PropSheetField t_newfield = new PropSheetField(DefaultResourceFile, m_feature_folder, t_newelementinfo);
                        // A new field gets a braced GUID and type Text, so it passes
                        // ValidateForm's ID check at once; an empty name still gives a warning.
                        t_newfield.ID = Guid.NewGuid().ToString("B");
                        t_newfield.Type = "Text";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(t_newfield);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Deletion happens now, not on OK. For a Module or ListTemplate whose Name attribute
        /// matches a physical subfolder, that folder is removed from the feature XML file list,
        /// committed and deleted from the project. Then the element is removed and its list entry
        /// dropped.
        /// </summary>
        void btnPageElements_RemoveFeatureElement_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstPageElements_ContainingElements.SelectedItems.Count == 0) return;

                const string t_message = "Caution! Element '{0}' will immediately be deleted from this feature. Do you want to proceed?";
                DialogResult t_result = MessageBox.Show(
                    string.Format(t_message, lstPageElements_ContainingElements.SelectedItem.ToString()),
                    "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                if (t_result != DialogResult.Yes) return;

                IPropertySheet t_selected_element = lstPageElements_ContainingElements.SelectedItem as IPropertySheet;

                if (t_selected_element.ElementInfo.ElementName == "Module" || t_selected_element.ElementInfo.ElementName == "ListTemplate")
                {
                    XmlElement element_node = t_selected_element.ElementInfo.XmlElementNode as XmlElement;

                    if (element_node.GetAttribute("Name") != "")
                    {
                        ProjectItem module_folder = null;

                        try
                        {
                            // Any exception from Item leaves module_folder null, and the folder
                            // step is skipped.
                            module_folder = m_feature_folder.ProjectItems.Item(element_node.GetAttribute("Name"));
                        }
                        catch
                        {
                        }

                        if (module_folder != null)
                        {
                            if (module_folder.Kind == Constants.vsProjectItemKindPhysicalFolder)
                            {
                                m_feature_manager.RemoveFeatureXMLElementFile(module_folder.Name, true);
                                m_feature_manager.CommitChangesToFeatureXML();
                                module_folder.Delete();
                            }
                        }
                    }
                }

                m_feature_manager.RemoveElement(t_selected_element.ElementInfo.ID, true);




                lstPageElements_ContainingElements.Items.RemoveAt(lstPageElements_ContainingElements.SelectedIndex);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Creates the element folder for a new list template and copies in every file from the
        /// built-in template folder under TEMPLATE\FEATURES. In client-install mode files come
        /// through ServiceProxy, otherwise from the local install path. Returns false after a
        /// message on an empty name or existing folder. Throws on an empty or locally missing
        /// template path.
        /// </summary>
        bool AddListTemplateFiles(PropSheetListTemplate element, string TemplateToUse)
        {
            string template_dir = element.OriginalType.TemplateFilesPath;

            if (string.IsNullOrEmpty(template_dir)) throw new Exception("List templates path can not be empty.");

            // The path is appended as is. Example: a TemplateFilesPath of \Foo becomes
            // \TEMPLATE\FEATURES\Foo.
            template_dir = "\\TEMPLATE\\FEATURES" + template_dir;

            // Only a local install checks that the directory exists up front; a client install
            // skips the check.
            if (!Connect.S_Client_Install)
            {
                if (!Directory.Exists(SharePointLibrary.GetSharePointInstallPath() + template_dir))
                    throw new Exception("Can not find templates path '" + template_dir + "'");
            }

            if (string.IsNullOrEmpty(element.Name))
            {
                MessageBox.Show("List template type " + element.Type.ToString() + " name can not be null. Operation is canceled.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string folderReplace = Common.FilterIllegalCharsInFileName(GetElementFolderName(element.Name));

            // Either a project item of that name or a plain directory on disk blocks the add.
            if (CheckIfElementFolderExists(folderReplace))
            {
                MessageBox.Show("An element folder with the name '" + folderReplace 
                                + "' already exists in this feature or in the same path but excluded from the project. Operation is canceled.", 
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            ProjectItem t_module_folder = null;
            if (!string.IsNullOrEmpty(template_dir))
            {
                t_module_folder = m_feature_folder.ProjectItems.AddFolder(folderReplace, Constants.vsProjectItemKindPhysicalFolder);

                if (Connect.S_Client_Install)
                {
                    string[] fileArray = m_special_project.ServiceProxy.EnumerateFilesIn12HiveDirectory(template_dir);
                    foreach (string file in fileArray)
                    {
                        // Each file goes through a temp copy. A leftover temp file of the same
                        // name is deleted first, the download is added to the project as a copy,
                        // and finally removes the temp file even when the add throws.
                        string tempFile = Path.GetTempPath() + @"\" + file;
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                        using (Stream str = m_special_project.ServiceProxy.GetFileIn12Hive(template_dir + @"\" + file))
                            Common.WriteStreamToFile(str, tempFile);

                        try
                        {
                            t_module_folder.ProjectItems.AddFromFileCopy(tempFile);
                        }
                        finally
                        {
                            if (File.Exists(tempFile))
                                File.Delete(tempFile);
                        }
                    }
                }
                else
                {
                    // Directory.GetFiles lists only the top level, so subfolders of the template
                    // are not copied.
                    string[] fileArray = Directory.GetFiles(SharePointLibrary.GetSharePointInstallPath() + template_dir);

                    foreach (string file in fileArray)
                    {
                        t_module_folder.ProjectItems.AddFromFileCopy(file);
                    }
                }
            }
            else
            {
                t_module_folder = m_feature_folder.ProjectItems.AddFolder(folderReplace, Constants.vsProjectItemKindPhysicalFolder);
            }
            

            return true;
        }

        /// <summary>
        /// True when the feature folder has a project item by that name, meaning Item did not
        /// throw, or a directory with that name exists on disk under the feature folder, for
        /// example one excluded from the project.
        /// </summary>
        bool CheckIfElementFolderExists(string FolderName)
        {
            ProjectItem testFolder = null;
            try
            {
                testFolder = m_feature_folder.ProjectItems.Item(FolderName);
                return true;
            }
            catch
            {
            }

            if (Directory.Exists(Common.GetProjectItemPath(m_feature_folder) + @"\" + FolderName))
                return true;

            return false;
        }

        /// <summary>
        /// Adds the web part class from an item template at the code location and the .webpart
        /// definition in the element folder, then fills the definition's $namespace$, $typename$
        /// and $assembly$ tokens. Any failure is shown and swallowed, so SaveFeatureChanges carries
        /// on.
        /// </summary>
        void AddWebPartFiles(PropSheetModule element, ProjectItem element_folder)
        {
            // Example: RootNamespace Root.Ns, no WebPartsNSsuffix and feature folder MyFeature
            // give Root.Ns.UI.Webparts.MyFeature.
            string t_ns = m_feature_folder.ContainingProject.Properties.Item("RootNamespace").Value.ToString();
            string folder_name = Common.FilterIllegalCharsInFileName(m_feature_folder.Name);

            if (string.IsNullOrEmpty(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WebPartsNSsuffix")))
                t_ns = t_ns + ".UI.Webparts." + folder_name;
            else
                t_ns = t_ns + "." + Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WebPartsNSsuffix") + "." + folder_name;
                
            ProjectItem t_wp_items;

            // Only the exact string True keeps the class file in the element folder. Otherwise it
            // goes to a project path built from the suffix with dots turned into backslashes, for
            // example UI\Webparts\MyFeature.
            if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WPCodeInFeatureFolder") == "True")
                t_wp_items = element_folder;
            else
            {
                // Without a suffix the folder follows the default namespace.
                string t_wp_nssuffix = Common.GetProjectGlobalConfigKey(element_folder.ContainingProject, "WebPartsNSsuffix");
                if (string.IsNullOrEmpty(t_wp_nssuffix))
                    t_wp_nssuffix = "UI.Webparts";
                t_wp_items = Common.CreateProjectItemPath(element_folder.ContainingProject, t_wp_nssuffix.Replace(".", "\\") + "\\" + folder_name);
            }

            try
            {
                string t_file_name_webpart_cs = Common.GetItemTemplatePath(t_wp_items.ContainingProject, "SPVisualDev Web Part.zip", true);

                t_wp_items.ProjectItems.AddFromTemplate(t_file_name_webpart_cs, GetElementFolderName(element.Name));

                // The class file is found as the element Name plus .cs, given the namespace t_ns,
                // then saved and closed.
                ProjectItem t_project_item_webpart_cs = t_wp_items.ProjectItems.Item(element.Name + ".cs");
                Common.SetNamespaceInCodeFile(ref t_project_item_webpart_cs, t_ns);
                t_project_item_webpart_cs.Document.Close(vsSaveChanges.vsSaveChangesYes);

                string t_file_name_webart = Common.GetItemTemplatePath(t_wp_items.ContainingProject, "SPVisualDev Web Part definition (webpart).zip", true);

                element_folder.ProjectItems.AddFromTemplate(t_file_name_webart, GetElementFolderName(element.Name));

                ProjectItem t_project_item_webart = element_folder.ProjectItems.Item(element.Name + ".webpart");
                t_project_item_webart.Document.ReplaceText("$namespace$", t_ns, (int)vsFindOptions.vsFindOptionsNone);

                string assemblyName;

                // For GAC builds the full assembly name is used, and an unsigned one containing
                // PublicKeyToken=null triggers a warning. Otherwise the project's AssemblyName
                // property is used as is.
                if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "AssemblyBuildType") == "GAC")
                {
                    assemblyName = Common.GetTargetBuildAssemblyName(m_feature_folder.ContainingProject, false);

                    if (assemblyName.IndexOf("PublicKeyToken=null") != -1)
                        MessageBox.Show("The assembly is not signed with a public key token.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    assemblyName = m_feature_folder.ContainingProject.Properties.Item("AssemblyName").Value.ToString();
                }

                // Example: Root.Ns.UI.Webparts.MyFeature.MyPart, MyAssembly, where the class part
                // is the element name reduced and filtered the same way as the folder name.
                t_project_item_webart.Document.ReplaceText("$typename$", t_ns + "." + Common.FilterIllegalCharsInFileName(GetElementFolderName(element.Name)) + ", " + assemblyName, (int)vsFindOptions.vsFindOptionsNone);
                t_project_item_webart.Document.ReplaceText("$assembly$", assemblyName, (int)vsFindOptions.vsFindOptionsNone);

                // Renamed to Name plus .webpart only after the tokens are filled, then saved and
                // closed.
                t_project_item_webart.Name = element.Name + ".webpart";
                t_project_item_webart.Document.Close(vsSaveChanges.vsSaveChangesYes);
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to set web part files. " + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds one master page from the named item template into the element folder. A failure is
        /// shown and swallowed.
        /// </summary>
        void AddMasterPage(PropSheetModule element, ProjectItem element_folder)
        {
            try
            {
                string t_file_name_masterpage = Common.GetItemTemplatePath(element_folder.ContainingProject, "Master page (minimal no code behind).zip", true);
                element_folder.ProjectItems.AddFromTemplate(t_file_name_masterpage, GetElementFolderName(element.Name));
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to add master page. " + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The ID lives only in the text box until SaveFeatureChanges copies it. ValidateForm
        /// checks that it parses as a GUID.
        /// </summary>
        private string FeatureID
        {
            get { return txtFeatureID.Text; }
            set { txtFeatureID.Text = value; }
        }

        private void btnPageGeneral_GenerateID_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult t_result = MessageBox.Show("Do you want to generate a new feature ID?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (t_result == DialogResult.Yes)
                {
                    txtFeatureID.Text = Guid.NewGuid().ToString("D").ToUpper();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Setting OK first is what sends Dialog_FormClosing into validation and save
                // instead of the discard prompt.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Scans upward from Start until no listed list template has that Type. Above 65535 it
        /// returns 65535 without checking whether that value is used.
        /// </summary>
        private int FindNextUniqeListDefinitionId(int Start)
        {
            //Next free Custom ID = 10001
            bool t_proceed_loop = true;

            while (t_proceed_loop)
            {
                bool t_type_occupied = false;
                int t_object_list_type;

                foreach (IPropertySheet t_object_listtempl in lstPageElements_ContainingElements.Items)
                {
                    if (t_object_listtempl.ElementInfo.ElementName == "ListTemplate")
                    {
                        t_object_list_type = (t_object_listtempl as PropSheetListTemplate).Type;
                        if (t_object_list_type == Start)
                        {
                            t_type_occupied = true;
                            break;
                        }
                    }
                }

                if (!t_type_occupied)
                {
                    t_proceed_loop = false;
                }
                else
                {
                    Start++;

                    if (Start > 65535)
                        return 65535;
                }
            }

            return Start;
        }

        /// <summary>
        /// The sheet being checked is counted too, so ValidateForm flags a clash when the count
        /// exceeds one.
        /// </summary>
        int CountListTemplatesOfType(int Type)
        {
            int t_type_count = 0;

            int t_object_list_type;

            foreach (IPropertySheet t_object_listtempl in lstPageElements_ContainingElements.Items)
            {
                if (t_object_listtempl.ElementInfo.ElementName == "ListTemplate")
                {
                    t_object_list_type = (t_object_listtempl as PropSheetListTemplate).Type;
                    if (t_object_list_type == Type)
                    {
                        t_type_count++;
                    }
                }
            }

            return t_type_count;
        }

        /// <summary>
        /// Case-insensitive match on content type ID. The sheet being checked counts itself, so one
        /// match means no clash.
        /// </summary>
        int CountContentTypesWithID(string ID)
        {
            int t_type_count = 0;
            string t_contenttype_id;

            foreach (IPropertySheet t_object_contenttype in lstPageElements_ContainingElements.Items)
            {
                if (t_object_contenttype.ElementInfo.ElementName == "ContentType")
                {
                    t_contenttype_id = (t_object_contenttype as PropSheetContentType).ID;
                    if (t_contenttype_id.Equals(ID, StringComparison.OrdinalIgnoreCase))
                    {
                        t_type_count++;
                    }
                }
            }
            return t_type_count;
        }

        /// <summary>
        /// A resource-string raw value is reduced to its key by ResourceHelper; plain text comes
        /// back unchanged.
        /// </summary>
        string GetElementFolderName(string RawString)
        {
            if (ResourceHelper.IsResourceString(RawString))
            {
                return ResourceHelper.ParseResourceKeyFromRawString(RawString);
            }
            else
            {
                return RawString;
            }
        }
        
        /// <summary>
        /// CheckForPendingResourceChanges may save first or stop the action. The finally block
        /// invalidates caches and refreshes both grids even when the dialog is cancelled or throws.
        /// </summary>
        void btnPageGeneral_DefaultResourceFilePick_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckForPendingResourceChanges()) return;

                try
                {
                    using (DialogSelectResource t_dialog = new DialogSelectResource(m_feature_folder, false, DefaultResourceFile))
                    {
                        DialogResult t_result = t_dialog.ShowDialog(this);

                        if (t_result == DialogResult.OK && !string.IsNullOrEmpty(t_dialog.ResourceFileName))
                        {
                            DefaultResourceFile = t_dialog.ResourceFileName;
                        }
                    }
                }
                finally
                {
                    InvalidateResourceCache();
                    grdPageElements_Properties.Refresh();
                    grdPageGeneral_MainInfo.Refresh();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Same flow as the Pick button, except DialogSelectResource gets true as its second
        /// argument instead of false.
        /// </summary>
        void btnPageGeneral_DefaultResourceFileNew_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckForPendingResourceChanges()) return;

                try
                {
                    using (DialogSelectResource t_dialog = new DialogSelectResource(m_feature_folder, true, DefaultResourceFile))
                    {
                        DialogResult t_result = t_dialog.ShowDialog(this);

                        if (t_result == DialogResult.OK && !string.IsNullOrEmpty(t_dialog.ResourceFileName))
                        {
                            DefaultResourceFile = t_dialog.ResourceFileName;
                        }
                    }
                }
                finally
                {
                    InvalidateResourceCache();
                    grdPageElements_Properties.Refresh();
                    grdPageGeneral_MainInfo.Refresh();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Every listed sheet and m_main_info drop their resource cache and take the current
        /// DefaultResourceFile. Any code that changes the file must call this afterwards.
        /// </summary>
        void InvalidateResourceCache()
        {
            foreach (IPropertySheet t_sheet in lstPageElements_ContainingElements.Items)
            {
                t_sheet.InvalidateResourceChache();
                t_sheet.SetNewDefaultResourceFile(DefaultResourceFile);
            }

            m_main_info.InvalidateResourceChache();
            m_main_info.SetNewDefaultResourceFile(DefaultResourceFile);
        }

        /// <summary>
        /// Replaces the selected content type with one chosen in DialogSharePointExplorer. The old
        /// element is removed, the result's first child is added under the same file name, and a
        /// new sheet takes the old list slot. Optionally every Field inside the result is added to
        /// Fields.xml as a field sheet.
        /// </summary>
        void ImportContentType(PropSheetContentType prop_sheet)
        {
            if (lstPageElements_ContainingElements.SelectedItem == null) return;
            bool old_client = Connect.S_Client_Install;

            if (!old_client)
            {
                old_client = SharePointLibrary.CheckIf32bitOn64();
            }

            string t_filename = prop_sheet.ElementFileName;
            int t_elementinfo_id = prop_sheet.ElementInfo.ID;

            using (DialogSharePointExplorer t_explorer = new DialogSharePointExplorer())
            {
                t_explorer.SPExplorer.ShowContentTypeGroups = true;
                t_explorer.SPExplorer.ShowContentTypes = true;
                t_explorer.SPExplorer.ShowFeatures = false;
                t_explorer.SPExplorer.ShowFields = false;
                t_explorer.SPExplorer.ShowSolutions = false;

                t_explorer.SPExplorer.ShowLists = false;
                t_explorer.Message = "Pick a content type to import.";

                t_explorer.CurrentProject = m_special_project;

                DialogResult result = t_explorer.ShowDialog(this);

                if (result != DialogResult.OK) return;

                XmlElement ct_xml_element = t_explorer.SelectedContentType as XmlElement;
                string err_msg;

                if (ct_xml_element == null)
                {
                    err_msg = "No content type selected.";
                    MessageBox.Show(err_msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Only the first child of the selected node becomes the content type element.
                XmlElement ct_xml_element_fieldrefs = ct_xml_element.FirstChild as XmlElement;

                m_feature_manager.RemoveElement(t_elementinfo_id, false);
                ElementInfo t_info = m_feature_manager.AddElement(t_filename, ct_xml_element_fieldrefs.OuterXml);

                prop_sheet = new PropSheetContentType(DefaultResourceFile, m_feature_folder, t_info, m_special_project);

                // Replaced by index, so the list selection must still be the sheet that was passed
                // in, as btnPageElements_ImportContentType_Click ensures.
                lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = prop_sheet;
                grdPageElements_Properties.SelectedObject = prop_sheet;
                grdPageElements_Properties.Refresh();

                string t_message = "Should all field definitions that belongs to this contentype be imported too?";
                DialogResult t_result = MessageBox.Show(t_message, "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (t_result == DialogResult.Yes)
                {
                    XmlElement t_xml_field;
                    List<XmlAttribute> t_attribs;

                    foreach (XmlNode t_node_field in ct_xml_element.GetElementsByTagName("Field"))
                    {
                        t_xml_field = t_node_field as XmlElement;
                        if (t_xml_field == null) continue;  // should never fail

                        // Attributes to drop are gathered first and removed afterwards, so the
                        // Attributes collection is not changed while it is being enumerated.
                        t_attribs = new List<XmlAttribute>();
                        foreach (XmlAttribute t_field_attrib in t_xml_field.Attributes)
                        {
                            if (t_field_attrib.Name == "Customization" || t_field_attrib.Name == "Version")
                            {
                                t_attribs.Add(t_field_attrib);
                            }
                        }

                        foreach (XmlAttribute t_field_attrib in t_attribs)
                        {
                            t_xml_field.RemoveAttributeNode(t_field_attrib);
                        }

                        // Imported fields go to Fields.xml regardless of the content type's own
                        // element file.
                        t_info = m_feature_manager.AddElement("Fields.xml", t_xml_field.OuterXml);
                        PropSheetField t_prop_field = new PropSheetField(DefaultResourceFile, m_feature_folder, t_info);
                        
                        lstPageElements_ContainingElements.Items.Add(t_prop_field);
                    }
                }
            }
        }

        void btnPageElements_ImportContentType_Click(object sender, EventArgs e)
        {
            try
            {
                // A selection that is not a content type throws, which the catch shows as an
                // error. The overwrite prompt defaults to Cancel.
                PropSheetContentType t_prop_sheet_ct = lstPageElements_ContainingElements.SelectedItem as PropSheetContentType;
                if (t_prop_sheet_ct == null) throw new Exception("The selected object is not a content type.");

                const string t_message = "All data entered for this content type will be overwritten. Do you want to continue?";

                if (MessageBox.Show(t_message, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK) return;
                ImportContentType(t_prop_sheet_ct);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Saves each dirty sheet in list order, then m_main_info if it is dirty.
        /// </summary>
        void SaveAllPendingResourceChanges()
        {
            foreach (object obj in lstPageElements_ContainingElements.Items)
            {
                IPropertySheet t_sheet = obj as IPropertySheet;
                if (t_sheet.HasUnsavedResourceChanges)
                {
                    t_sheet.SaveChanges();
                }
            }

            if (m_main_info.HasUnsavedResourceChanges) m_main_info.SaveChanges();
        }

        /// <summary>
        /// Stops at the first dirty list sheet; m_main_info is checked in every case.
        /// </summary>
        bool HasPendingResourceChanges()
        {
            bool t_has_changes = false;
            foreach (object obj in lstPageElements_ContainingElements.Items)
            {
                IPropertySheet t_sheet = obj as IPropertySheet;
                if (t_sheet.HasUnsavedResourceChanges)
                {
                    t_has_changes = true;
                    break;
                }
            }

            if (m_main_info.HasUnsavedResourceChanges) t_has_changes = true;
            
            return t_has_changes;
        }

        void btnPageElements_PickResource_Click(object sender, EventArgs e)
        {
            try
            {
                if (grdPageElements_Properties.SelectedObject == null) return;
                if (grdPageElements_Properties.SelectedGridItem.PropertyDescriptor.IsReadOnly) return;
                grdPageElements_Properties.Focus();
                GridItem t_item = grdPageElements_Properties.SelectedGridItem;
                object t_parent_object = grdPageElements_Properties.SelectedObject;
                // The key prefix is the sheet's display text with spaces turned into underscores
                // and angle brackets removed. Example: <New field> A gives Element_New_field_A.
                string parent_object_str = t_parent_object.ToString();
                parent_object_str = parent_object_str.Replace(" ", "_").Replace("<", "").Replace(">", "");
                PickResource(grdPageElements_Properties, t_item, "Element_" + parent_object_str);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        void btnPageGeneral_PickResource_Click(object sender, EventArgs e)
        {
            try
            {
                if (grdPageGeneral_MainInfo.SelectedObject == null) return;
                if (grdPageGeneral_MainInfo.SelectedGridItem.PropertyDescriptor.IsReadOnly) return;
                grdPageGeneral_MainInfo.Focus();
                GridItem t_item = grdPageGeneral_MainInfo.SelectedGridItem;
                // Feature-level properties use the fixed prefix Feature, so Title suggests
                // $Resources:Feature_Title.
                PickResource(grdPageGeneral_MainInfo, t_item, "Feature");
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Returns false only when the user cancels. Otherwise pending edits are saved unless the
        /// user answers No. A Yes with the repeat box ticked sets the static Connect flag, so later
        /// calls from any dialog save without asking. A save failure clears that flag and rethrows.
        /// </summary>
        bool CheckForPendingResourceChanges()
        {
            if (HasPendingResourceChanges())
            {
                bool t_say_yes = true;

                if (!Connect.S_Resources_Dont_Ask_before_save)
                {
                    using (DialogYesNoRepeatable t_dialog = new DialogYesNoRepeatable())
                    {
                        t_dialog.DialogMessage = "There are unsaved resource changes made which will be discarded if not saved before opening the editor. Do you want to save them before opening the editor?";
                        t_dialog.DefaultButtonSelect = true;
                        t_dialog.CheckBoxText = "If answering yes, resources will be saved as needed without asking in the future.";

                        DialogResult t_result = t_dialog.ShowDialog();

                        if (t_result == DialogResult.Cancel) return false;

                        // Set only for a repeat-ticked Yes. A ticked No leaves it false, so the
                        // question comes back.
                        Connect.S_Resources_Dont_Ask_before_save = t_dialog.RepeatAction && t_result == DialogResult.Yes;
                        t_say_yes = t_result != DialogResult.No;
                    }
                }
                
                try
                {
                    if (t_say_yes)
                    {
                        SaveAllPendingResourceChanges();
                    }
                }
                catch
                {
                    Connect.S_Resources_Dont_Ask_before_save = false;
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// With a null prefix it opens the editor on the last used file and then refreshes every
        /// cache. With a prefix it binds Property to a resource: it confirms before replacing an
        /// existing binding, suggests $Resources:&lt;prefix&gt;_&lt;property&gt;, and on OK stores
        /// a new container for the returned string.
        /// </summary>
        void PickResource(PropertyGrid Grid, GridItem Property, string SuggestedNamePrefix)
        {
            if (!CheckForPendingResourceChanges()) return;

            if (SuggestedNamePrefix == null)
            {
                string t_initial_selected_file = string.IsNullOrEmpty(m_resource_editor_last_used_file) ? DefaultResourceFile : m_resource_editor_last_used_file;

                using (DialogResourceEditor t_dlg = new DialogResourceEditor(m_feature_folder, t_initial_selected_file, null))
                {
                    t_dlg.Text = "Resource editor";
                    DialogResult t_result = t_dlg.ShowDialog(this);
                    // The chosen file is remembered whatever the result; the binding path below
                    // does the same.
                    m_resource_editor_last_used_file = t_dlg.SelectedResourceFile;
                }

                InvalidateResourceCache();
                grdPageElements_Properties.Refresh();
                grdPageGeneral_MainInfo.Refresh();
            }
            else
            {
                string property_name = Property.PropertyDescriptor.Name;
                ResourceStringContainer current_value = Property.Value as ResourceStringContainer;
                string current_value_str = current_value.RawString;

                string resource_value_to_set = null;

                if (ResourceHelper.IsResourceString(current_value_str))
                {
                    const string t_base_message = "Do you want to replace this fields resource bindings?";
                    if (MessageBox.Show(t_base_message, "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        return;
                }

                try
                {
                    string suggested_resource_key = "$Resources:" + SuggestedNamePrefix + "_" + property_name;

                    using (DialogResourceEditor t_dlg = new DialogResourceEditor(m_feature_folder, DefaultResourceFile, suggested_resource_key))
                    {
                        t_dlg.Text = "Select a resource to bind to the property " + Property.PropertyDescriptor.Name;
                        DialogResult t_result = t_dlg.ShowDialog(this);
                        m_resource_editor_last_used_file = t_dlg.SelectedResourceFile;
                        if (t_result == DialogResult.OK && !string.IsNullOrEmpty(t_dlg.ResourceString))
                        {
                            resource_value_to_set = t_dlg.ResourceString;
                        }
                    }

                    if (resource_value_to_set != null)
                    {
                        InvalidateResourceCache();

                        current_value = new ResourceStringContainer(resource_value_to_set, DefaultResourceFile, m_feature_folder);
                        Property.PropertyDescriptor.SetValue(Grid.SelectedObject, current_value);

                        // Same designer-name check and list write-back as
                        // PropertyGrid_PropertyValueChanged.
                        if (Grid.Name == "grdPageElements_Properties")
                        {
                            if (lstPageElements_ContainingElements.SelectedIndex != -1)
                                lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = Grid.SelectedObject;
                            lstPageElements_ContainingElements.Refresh();
                        }
                    }
                }
                catch
                {
                    // A failure still invalidates caches before rethrowing. The finally block
                    // refreshes the grid and reselects the property in every case.
                    InvalidateResourceCache();
                    throw;
                }
                finally
                {
                    Grid.Refresh();
                    Property.Select();
                }
            }
        }

        /// <summary>
        /// Takes the grid of the current tab, and its selected item when that holds a
        /// ResourceStringContainer, then calls PickResource with a null prefix, which takes its
        /// resource-editor path.
        /// </summary>
        void btnResourceEditor_Click(object sender, EventArgs e)
        {
            try
            {
                PropertyGrid grid = null;

                if (tabControl.SelectedTab.Name == "tabPageGeneral") grid = grdPageGeneral_MainInfo;
                else if (tabControl.SelectedTab.Name == "tabPageElements") grid = grdPageElements_Properties;

                GridItem t_prop = null;
                if (grid != null && grid.SelectedGridItem != null)
                {
                    if (grid.SelectedGridItem.Value is ResourceStringContainer) t_prop = grid.SelectedGridItem;
                }
                PickResource(grid, t_prop, null);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }
        
        /// <summary>
        /// One validation finding. CanContinue true lets the user accept it and go on; false blocks
        /// the save.
        /// </summary>
        private struct ValidationMessageInfo
        {
            public string Message;
            public bool CanContinue;
            public ValidationMessageInfo(string Message, bool CanContinue)
            {
                this.Message = Message;
                this.CanContinue = CanContinue;
            }
        }
        
        /// <summary>
        /// Collects every finding first, then reports them in the order found. With noPrompt it
        /// returns false on the first blocking finding and ignores warnings. Otherwise each warning
        /// asks OK/Cancel (default Cancel), and the first blocking finding is shown and ends the
        /// check.
        /// </summary>
        bool ValidateForm(bool noPrompt)
        {
            List<ValidationMessageInfo> t_errors = new List<ValidationMessageInfo>();

            // Validate feature guid
            try
            {
                // Any format the Guid constructor accepts passes, braced or unbraced.
                Guid t_new_id = new Guid(FeatureID);
            }
            catch
            {
                t_errors.Add(new ValidationMessageInfo("Feature ID is invalid.", false));
            }

            // Validate feature scope
            if (m_main_info.Scope == FeatureScopeEnum.ScopeInvalid)
            {
                t_errors.Add(new ValidationMessageInfo("Feature scope is invalid.", false));
            }

            foreach (object obj in lstPageElements_ContainingElements.Items)
            {
                if (obj is PropSheetContentType)
                {
                    PropSheetContentType t_content_type = obj as PropSheetContentType;
                    // An empty ID or a duplicate ID is blocking; a missing name or group only
                    // warns.
                    if (string.IsNullOrEmpty(t_content_type.ID))
                    {
                        string t_content_type_name = t_content_type.Name.RawString;
                        if (string.IsNullOrEmpty(t_content_type.Name.RawString)) t_content_type_name = "(no name)";
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Content type '{0}' has invalid ID.", t_content_type_name), false));
                    }

                    // Both sheets of a duplicated pair add this error, so one clash yields two
                    // findings.
                    if (CountContentTypesWithID(t_content_type.ID) > 1)
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Content type '{0}' is already in use by another content type in this feature.", t_content_type.ID), false));
                    }

                    if (string.IsNullOrEmpty(t_content_type.Name.RawString))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Content type '{0}' is missing name. This content type may not install correctly.", t_content_type.ID), true));
                    }

                    if (string.IsNullOrEmpty(t_content_type.Group.RawString))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Content type '{0}' is missing group name. This content type may not install correctly.", t_content_type.ID), true));
                    }
                }
                else if (obj is PropSheetField)
                {
                    // The field ID must parse as a GUID (blocking). An empty name or type only
                    // warns.
                    PropSheetField t_field = obj as PropSheetField;
                    try
                    {
                        Guid t_new_id = new Guid(t_field.ID);

                       
                    }
                    catch
                    {
                        string t_field_id = t_field.Name;
                        if (string.IsNullOrEmpty(t_field.Name)) t_field_id = "(no name)";
                        t_errors.Add(new ValidationMessageInfo(
                        string.Format("Field '{0}' has invalid ID.", t_field_id), false));
                    }

                    if (string.IsNullOrEmpty(t_field.Name))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Field '{0}' has invalid name.", t_field.ID), true));
                    }

                    if (string.IsNullOrEmpty(t_field.Type))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("Field '{0}' has invalid field type.", t_field.ID), true));
                    }
                    
                }
                else if (obj is PropSheetListInstance)
                {
                    PropSheetListInstance t_list_instance = obj as PropSheetListInstance;

                    // A missing URL is blocking and a missing template type only warns; the title
                    // labels the message, or "(no name)".
                    if (string.IsNullOrEmpty(t_list_instance.Url.RawString))
                    {
                        string t_list_instance_id = t_list_instance.Title.RawString;
                        if (string.IsNullOrEmpty(t_list_instance.Title.RawString)) t_list_instance_id = "(no name)";
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("List instance '{0}' has invalid URL.", t_list_instance_id), false));
                    }

                    if (string.IsNullOrEmpty(t_list_instance.TemplateType))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("List instance '{0}' has invalid template type.", t_list_instance.Url.GetValue(null)), true));
                    }
                }
                else if (obj is PropSheetListTemplate)
                {
                    PropSheetListTemplate t_listtempdef = obj as PropSheetListTemplate;

                    if (string.IsNullOrEmpty(t_listtempdef.Name))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("List template '{0}' has invalid name.", t_listtempdef.Type.ToString()), false));
                    }

                    // A missing built-in template only matters for new list templates, since only
                    // those have files copied by AddListTemplateFiles.
                    if (string.IsNullOrEmpty(t_listtempdef.OriginalType.TemplateName) && t_listtempdef.ElementInfo.New)
                    {
                        t_errors.Add(new ValidationMessageInfo(
                                string.Format("List template '{0}' has invalid built-in template type to copy from.", t_listtempdef.Name.ToString()), false));
                    }

                    // A type below 1 is blocking. Otherwise a type shared with another listed
                    // template is also blocking.
                    if (t_listtempdef.Type < 1)
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("List template '{0}' has invalid template type.", t_listtempdef.Name.ToString()), false));
                    }
                    else
                    {
                        if (CountListTemplatesOfType(t_listtempdef.Type) > 1)
                        {
                            t_errors.Add(new ValidationMessageInfo(
                                string.Format("List template {0} has type {1} that is already in use by another list template in this feature.",
                                t_listtempdef.Name, t_listtempdef.Type.ToString()), false));
                        }
                    }
                }
                else if (obj is PropSheetModule)
                {
                    PropSheetModule t_module = obj as PropSheetModule;

                    if (string.IsNullOrEmpty(t_module.Name))
                    {
                        t_errors.Add(new ValidationMessageInfo(
                            string.Format("One module element has invalid name."), false));
                    }
                }
            }

            if (t_errors.Count > 0)
            {
                foreach (ValidationMessageInfo t_error in t_errors)
                {
                    if (noPrompt)
                    {
                        if (!t_error.CanContinue) return false;
                    }
                    else
                    {
                        if (t_error.CanContinue)
                        {
                            DialogResult t_result = MessageBox.Show(
                                t_error.Message + " Do you want to continue?",
                                "Validation error.", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            if (t_result == DialogResult.Cancel) return false;
                        }
                        else
                        {
                            MessageBox.Show(t_error.Message, "Validation error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts name:GUID from the combo or a bare GUID typed in. A GUID known among the sibling
        /// features takes the folder name instead of the typed name. The new entry goes straight
        /// into the manager's ActivationDependencies list.
        /// </summary>
        void btnPageActivationDep_add_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(cboPageActivationDep_FeatureToAdd.Text)) return;

                string t_input = cboPageActivationDep_FeatureToAdd.Text.Trim();
                string t_input_guid, t_input_name;
                string[] t_content = t_input.Split(':');

                // Example: MyFeature:GUID splits into the name MyFeature and the uppercased GUID;
                // input with no colon is treated as a GUID alone.
                if (t_content.Length > 1)
                {
                    t_input_name = t_content[0].Trim();
                    t_input_guid = t_content[1].Trim().ToUpper();
                }
                else
                {
                    t_input_name = "(feature not in project)";
                    t_input_guid = t_content[0].Trim().ToUpper();
                }

                Guid t_input_feature_guid;
                string t_message;

                try
                {
                    t_input_feature_guid = new Guid(t_input_guid);
                }
                catch
                {
                    t_message = "The id is not in GUID format.";
                    MessageBox.Show(t_message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (m_features_in_project.ContainsKey(t_input_feature_guid)) t_input_name = m_features_in_project[t_input_feature_guid];

                foreach (string t_object in lstPageActivationDep_List.Items)
                {
                    string[] t_input_feature = t_object.Split(':');
                    // Every list line is built as name:GUID, so index 1 is the GUID part.
                    if (new Guid(t_input_feature[1].Trim().ToUpper()) == t_input_feature_guid)
                    {
                        t_message = "The id is already in the list.";
                        MessageBox.Show(t_message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                lstPageActivationDep_List.Items.Add(t_input_name + ":" + t_input_guid);
                m_feature_manager.ActivationDependencies.Add(t_input_feature_guid);
                cboPageActivationDep_FeatureToAdd.Text = string.Empty;
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Removes both the list line and the GUID parsed from it. The confirmation defaults to No.
        /// </summary>
        void btnPageActivationDep_delete_Click(object sender, EventArgs e)
        {
            try
            {
                string t_seleced_item = lstPageActivationDep_List.SelectedItem as string;

                if (t_seleced_item != null)
                {
                    string t_message = "Do you want to remove the feature '" + t_seleced_item + "' from the activation dependencies list?";
                    DialogResult t_result = MessageBox.Show(t_message, "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                    if (t_result == DialogResult.Yes)
                    {
                        string[] t_input_feature = t_seleced_item.Split(':');
                        lstPageActivationDep_List.Items.RemoveAt(lstPageActivationDep_List.SelectedIndex);
                        m_feature_manager.ActivationDependencies.Remove(new Guid(t_input_feature[1].Trim().ToUpper()));
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex, false);
            }
        }

        /// <summary>
        /// Resets to &lt;Feature folder&gt;\CodeFiles. With Automatic on, the text change
        /// recomputes the namespace.
        /// </summary>
        private void btnDefaultCodeFolder_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to restore the default code folder?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                txtDefaultCodeFolder.Text = "<Feature folder>\\CodeFiles";
            }
        }

        /// <summary>
        /// Opens the folder picker at a path derived from the current text: &lt;Feature folder&gt;
        /// is replaced by the feature folder path, and a &lt;Project root&gt;\ prefix is stripped.
        /// The choice is stored as &lt;Project root&gt;\ plus its path, or just &lt;Project
        /// root&gt;\ when no item comes back.
        /// </summary>
        private void btnPickDefaultCodeFolder_Click(object sender, EventArgs e)
        {
            using (DialogCodeFileSelector t_dialog = new DialogCodeFileSelector(m_special_project.Project, string.Empty))
            {
                t_dialog.FolderView = true;
                t_dialog.rdoProjectFiles.Checked = true;
                t_dialog.rdoClasses.Enabled = false;

                string t_start_folder = txtDefaultCodeFolder.Text;

                if (t_start_folder.StartsWith("<Feature folder>\\", StringComparison.OrdinalIgnoreCase))
                {
                    t_start_folder = t_start_folder.Replace("<Feature folder>", Common.GetProjectItemPath(m_feature_folder, true));
                }
                else if (t_start_folder.StartsWith("<Project root>\\", StringComparison.OrdinalIgnoreCase))
                {
                    t_start_folder = t_start_folder.Replace("<Project root>\\", "");
                }

                t_dialog.StartupFolder = t_start_folder;

                DialogResult t_result = t_dialog.ShowDialog(this);

                if (t_result != DialogResult.OK) return;

                ProjectItem selItem = t_dialog.SelectedItem;

                if (selItem == null)
                {
                    txtDefaultCodeFolder.Text = "<Project root>\\";
                }
                else
                {
                    txtDefaultCodeFolder.Text = "<Project root>\\" + Common.GetProjectItemPath(selItem, true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. btnCancel carries DialogResult.Cancel, which Dialog_FormClosing sees.
        /// btnOK has no DialogResult of its own and relies on btnOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.txtFeatureID = new System.Windows.Forms.TextBox();
            this.txtPageGeneral_DefaultResourceFile = new System.Windows.Forms.TextBox();
            this.lblFeatureID = new System.Windows.Forms.Label();
            this.btnPageGeneral_GenerateID = new System.Windows.Forms.Button();
            this.btnPageGeneral_PickResource = new System.Windows.Forms.Button();
            this.lblPageGeneral_MainInfo = new System.Windows.Forms.Label();
            this.grdPageGeneral_MainInfo = new System.Windows.Forms.PropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.btnPageGeneral_DefaultResourceFileNew = new System.Windows.Forms.Button();
            this.btnPageGeneral_DefaultResourceFilePick = new System.Windows.Forms.Button();
            this.tabPageCode = new System.Windows.Forms.TabPage();
            this.chkDefaultCodeNamespaceAuto = new System.Windows.Forms.CheckBox();
            this.txtDefaultCodeNamespace = new System.Windows.Forms.TextBox();
            this.lblDefaultCodeNamespace = new System.Windows.Forms.Label();
            this.btnDefaultCodeFolder = new System.Windows.Forms.Button();
            this.btnPickDefaultCodeFolder = new System.Windows.Forms.Button();
            this.txtDefaultCodeFolder = new System.Windows.Forms.TextBox();
            this.lblDefaultCodeFolder = new System.Windows.Forms.Label();
            this.tabPageElements = new System.Windows.Forms.TabPage();
            this.btnPageElements_ImportContentType = new System.Windows.Forms.Button();
            this.btnPageElements_PickResource = new System.Windows.Forms.Button();
            this.lblElementProperties = new System.Windows.Forms.Label();
            this.grdPageElements_Properties = new System.Windows.Forms.PropertyGrid();
            this.lblContainingElements = new System.Windows.Forms.Label();
            this.btnPageElements_RemoveFeatureElement = new System.Windows.Forms.Button();
            this.btnPageElements_AddFeatureElement = new System.Windows.Forms.Button();
            this.lstPageElements_ContainingElements = new System.Windows.Forms.ListBox();
            this.tabActivationDeps = new System.Windows.Forms.TabPage();
            this.cboPageActivationDep_FeatureToAdd = new System.Windows.Forms.ComboBox();
            this.lblPageActivationDep_EnterFeatureID = new System.Windows.Forms.Label();
            this.lblPageActivationDep_CurrentDependencies = new System.Windows.Forms.Label();
            this.btnPageActivationDep_delete = new System.Windows.Forms.Button();
            this.btnPageActivationDep_add = new System.Windows.Forms.Button();
            this.lstPageActivationDep_List = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnResourceEditor = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageCode.SuspendLayout();
            this.tabPageElements.SuspendLayout();
            this.tabActivationDeps.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageGeneral);
            this.tabControl.Controls.Add(this.tabPageCode);
            this.tabControl.Controls.Add(this.tabPageElements);
            this.tabControl.Controls.Add(this.tabActivationDeps);
            this.tabControl.Location = new System.Drawing.Point(12, 41);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(615, 335);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.txtFeatureID);
            this.tabPageGeneral.Controls.Add(this.txtPageGeneral_DefaultResourceFile);
            this.tabPageGeneral.Controls.Add(this.lblFeatureID);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_GenerateID);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_PickResource);
            this.tabPageGeneral.Controls.Add(this.lblPageGeneral_MainInfo);
            this.tabPageGeneral.Controls.Add(this.grdPageGeneral_MainInfo);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_DefaultResourceFileNew);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_DefaultResourceFilePick);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(607, 309);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // txtFeatureID
            // 
            this.txtFeatureID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFeatureID.Location = new System.Drawing.Point(9, 29);
            this.txtFeatureID.Name = "txtFeatureID";
            this.txtFeatureID.Size = new System.Drawing.Size(465, 20);
            this.txtFeatureID.TabIndex = 7;
            // 
            // txtPageGeneral_DefaultResourceFile
            // 
            this.txtPageGeneral_DefaultResourceFile.Location = new System.Drawing.Point(9, 72);
            this.txtPageGeneral_DefaultResourceFile.Name = "txtPageGeneral_DefaultResourceFile";
            this.txtPageGeneral_DefaultResourceFile.Size = new System.Drawing.Size(465, 20);
            this.txtPageGeneral_DefaultResourceFile.TabIndex = 3;
            // 
            // lblFeatureID
            // 
            this.lblFeatureID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFeatureID.AutoSize = true;
            this.lblFeatureID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFeatureID.Location = new System.Drawing.Point(6, 13);
            this.lblFeatureID.Name = "lblFeatureID";
            this.lblFeatureID.Size = new System.Drawing.Size(67, 13);
            this.lblFeatureID.TabIndex = 6;
            this.lblFeatureID.Text = "Feature ID";
            // 
            // btnPageGeneral_GenerateID
            // 
            this.btnPageGeneral_GenerateID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPageGeneral_GenerateID.Location = new System.Drawing.Point(479, 26);
            this.btnPageGeneral_GenerateID.Name = "btnPageGeneral_GenerateID";
            this.btnPageGeneral_GenerateID.Size = new System.Drawing.Size(122, 24);
            this.btnPageGeneral_GenerateID.TabIndex = 8;
            this.btnPageGeneral_GenerateID.Text = "Generate feature ID";
            this.btnPageGeneral_GenerateID.UseVisualStyleBackColor = true;
            this.btnPageGeneral_GenerateID.Click += new System.EventHandler(this.btnPageGeneral_GenerateID_Click);
            // 
            // btnPageGeneral_PickResource
            // 
            this.btnPageGeneral_PickResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPageGeneral_PickResource.Location = new System.Drawing.Point(479, 274);
            this.btnPageGeneral_PickResource.Name = "btnPageGeneral_PickResource";
            this.btnPageGeneral_PickResource.Size = new System.Drawing.Size(122, 24);
            this.btnPageGeneral_PickResource.TabIndex = 12;
            this.btnPageGeneral_PickResource.Text = "Pick from resource";
            this.btnPageGeneral_PickResource.UseVisualStyleBackColor = true;
            this.btnPageGeneral_PickResource.Click += new System.EventHandler(this.btnPageGeneral_PickResource_Click);
            // 
            // lblPageGeneral_MainInfo
            // 
            this.lblPageGeneral_MainInfo.AutoSize = true;
            this.lblPageGeneral_MainInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPageGeneral_MainInfo.Location = new System.Drawing.Point(3, 116);
            this.lblPageGeneral_MainInfo.Name = "lblPageGeneral_MainInfo";
            this.lblPageGeneral_MainInfo.Size = new System.Drawing.Size(110, 13);
            this.lblPageGeneral_MainInfo.TabIndex = 9;
            this.lblPageGeneral_MainInfo.Text = "Feature properties";
            // 
            // grdPageGeneral_MainInfo
            // 
            this.grdPageGeneral_MainInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdPageGeneral_MainInfo.CommandsVisibleIfAvailable = false;
            this.grdPageGeneral_MainInfo.HelpVisible = false;
            this.grdPageGeneral_MainInfo.Location = new System.Drawing.Point(6, 132);
            this.grdPageGeneral_MainInfo.Name = "grdPageGeneral_MainInfo";
            this.grdPageGeneral_MainInfo.Size = new System.Drawing.Size(595, 136);
            this.grdPageGeneral_MainInfo.TabIndex = 10;
            this.grdPageGeneral_MainInfo.ToolbarVisible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Default resource file";
            // 
            // btnPageGeneral_DefaultResourceFileNew
            // 
            this.btnPageGeneral_DefaultResourceFileNew.Location = new System.Drawing.Point(538, 69);
            this.btnPageGeneral_DefaultResourceFileNew.Name = "btnPageGeneral_DefaultResourceFileNew";
            this.btnPageGeneral_DefaultResourceFileNew.Size = new System.Drawing.Size(63, 24);
            this.btnPageGeneral_DefaultResourceFileNew.TabIndex = 5;
            this.btnPageGeneral_DefaultResourceFileNew.Text = "New";
            this.btnPageGeneral_DefaultResourceFileNew.UseVisualStyleBackColor = true;
            this.btnPageGeneral_DefaultResourceFileNew.Click += new System.EventHandler(this.btnPageGeneral_DefaultResourceFileNew_Click);
            // 
            // btnPageGeneral_DefaultResourceFilePick
            // 
            this.btnPageGeneral_DefaultResourceFilePick.Location = new System.Drawing.Point(479, 69);
            this.btnPageGeneral_DefaultResourceFilePick.Name = "btnPageGeneral_DefaultResourceFilePick";
            this.btnPageGeneral_DefaultResourceFilePick.Size = new System.Drawing.Size(53, 24);
            this.btnPageGeneral_DefaultResourceFilePick.TabIndex = 4;
            this.btnPageGeneral_DefaultResourceFilePick.Text = "Pick";
            this.btnPageGeneral_DefaultResourceFilePick.UseVisualStyleBackColor = true;
            this.btnPageGeneral_DefaultResourceFilePick.Click += new System.EventHandler(this.btnPageGeneral_DefaultResourceFilePick_Click);
            // 
            // tabPageCode
            // 
            this.tabPageCode.Controls.Add(this.chkDefaultCodeNamespaceAuto);
            this.tabPageCode.Controls.Add(this.txtDefaultCodeNamespace);
            this.tabPageCode.Controls.Add(this.lblDefaultCodeNamespace);
            this.tabPageCode.Controls.Add(this.btnDefaultCodeFolder);
            this.tabPageCode.Controls.Add(this.btnPickDefaultCodeFolder);
            this.tabPageCode.Controls.Add(this.txtDefaultCodeFolder);
            this.tabPageCode.Controls.Add(this.lblDefaultCodeFolder);
            this.tabPageCode.Location = new System.Drawing.Point(4, 22);
            this.tabPageCode.Name = "tabPageCode";
            this.tabPageCode.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCode.Size = new System.Drawing.Size(607, 309);
            this.tabPageCode.TabIndex = 4;
            this.tabPageCode.Text = "Code";
            this.tabPageCode.UseVisualStyleBackColor = true;
            // 
            // chkDefaultCodeNamespaceAuto
            // 
            this.chkDefaultCodeNamespaceAuto.AutoSize = true;
            this.chkDefaultCodeNamespaceAuto.Location = new System.Drawing.Point(477, 73);
            this.chkDefaultCodeNamespaceAuto.Name = "chkDefaultCodeNamespaceAuto";
            this.chkDefaultCodeNamespaceAuto.Size = new System.Drawing.Size(73, 17);
            this.chkDefaultCodeNamespaceAuto.TabIndex = 26;
            this.chkDefaultCodeNamespaceAuto.Text = "Automatic";
            this.chkDefaultCodeNamespaceAuto.UseVisualStyleBackColor = true;
            // 
            // txtDefaultCodeNamespace
            // 
            this.txtDefaultCodeNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDefaultCodeNamespace.Location = new System.Drawing.Point(6, 71);
            this.txtDefaultCodeNamespace.Name = "txtDefaultCodeNamespace";
            this.txtDefaultCodeNamespace.Size = new System.Drawing.Size(465, 20);
            this.txtDefaultCodeNamespace.TabIndex = 25;
            // 
            // lblDefaultCodeNamespace
            // 
            this.lblDefaultCodeNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDefaultCodeNamespace.AutoSize = true;
            this.lblDefaultCodeNamespace.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDefaultCodeNamespace.Location = new System.Drawing.Point(3, 55);
            this.lblDefaultCodeNamespace.Name = "lblDefaultCodeNamespace";
            this.lblDefaultCodeNamespace.Size = new System.Drawing.Size(148, 13);
            this.lblDefaultCodeNamespace.TabIndex = 24;
            this.lblDefaultCodeNamespace.Text = "Default code namespace";
            // 
            // btnDefaultCodeFolder
            // 
            this.btnDefaultCodeFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDefaultCodeFolder.Location = new System.Drawing.Point(535, 29);
            this.btnDefaultCodeFolder.Name = "btnDefaultCodeFolder";
            this.btnDefaultCodeFolder.Size = new System.Drawing.Size(63, 24);
            this.btnDefaultCodeFolder.TabIndex = 23;
            this.btnDefaultCodeFolder.Text = "Default";
            this.btnDefaultCodeFolder.UseVisualStyleBackColor = true;
            this.btnDefaultCodeFolder.Click += new System.EventHandler(this.btnDefaultCodeFolder_Click);
            // 
            // btnPickDefaultCodeFolder
            // 
            this.btnPickDefaultCodeFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPickDefaultCodeFolder.Location = new System.Drawing.Point(476, 29);
            this.btnPickDefaultCodeFolder.Name = "btnPickDefaultCodeFolder";
            this.btnPickDefaultCodeFolder.Size = new System.Drawing.Size(53, 24);
            this.btnPickDefaultCodeFolder.TabIndex = 22;
            this.btnPickDefaultCodeFolder.Text = "Pick";
            this.btnPickDefaultCodeFolder.UseVisualStyleBackColor = true;
            this.btnPickDefaultCodeFolder.Click += new System.EventHandler(this.btnPickDefaultCodeFolder_Click);
            // 
            // txtDefaultCodeFolder
            // 
            this.txtDefaultCodeFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDefaultCodeFolder.Location = new System.Drawing.Point(6, 32);
            this.txtDefaultCodeFolder.Name = "txtDefaultCodeFolder";
            this.txtDefaultCodeFolder.Size = new System.Drawing.Size(465, 20);
            this.txtDefaultCodeFolder.TabIndex = 21;
            // 
            // lblDefaultCodeFolder
            // 
            this.lblDefaultCodeFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDefaultCodeFolder.AutoSize = true;
            this.lblDefaultCodeFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDefaultCodeFolder.Location = new System.Drawing.Point(3, 16);
            this.lblDefaultCodeFolder.Name = "lblDefaultCodeFolder";
            this.lblDefaultCodeFolder.Size = new System.Drawing.Size(242, 13);
            this.lblDefaultCodeFolder.TabIndex = 20;
            this.lblDefaultCodeFolder.Text = "Default code folder (event receivers etc.)";
            // 
            // tabPageElements
            // 
            this.tabPageElements.Controls.Add(this.btnPageElements_ImportContentType);
            this.tabPageElements.Controls.Add(this.btnPageElements_PickResource);
            this.tabPageElements.Controls.Add(this.lblElementProperties);
            this.tabPageElements.Controls.Add(this.grdPageElements_Properties);
            this.tabPageElements.Controls.Add(this.lblContainingElements);
            this.tabPageElements.Controls.Add(this.btnPageElements_RemoveFeatureElement);
            this.tabPageElements.Controls.Add(this.btnPageElements_AddFeatureElement);
            this.tabPageElements.Controls.Add(this.lstPageElements_ContainingElements);
            this.tabPageElements.Location = new System.Drawing.Point(4, 22);
            this.tabPageElements.Name = "tabPageElements";
            this.tabPageElements.Size = new System.Drawing.Size(607, 309);
            this.tabPageElements.TabIndex = 2;
            this.tabPageElements.Text = "Elements";
            this.tabPageElements.UseVisualStyleBackColor = true;
            // 
            // btnPageElements_ImportContentType
            // 
            this.btnPageElements_ImportContentType.Location = new System.Drawing.Point(353, 140);
            this.btnPageElements_ImportContentType.Name = "btnPageElements_ImportContentType";
            this.btnPageElements_ImportContentType.Size = new System.Drawing.Size(118, 23);
            this.btnPageElements_ImportContentType.TabIndex = 20;
            this.btnPageElements_ImportContentType.Text = "Import content type";
            this.btnPageElements_ImportContentType.UseVisualStyleBackColor = true;
            this.btnPageElements_ImportContentType.Click += new System.EventHandler(this.btnPageElements_ImportContentType_Click);
            // 
            // btnPageElements_PickResource
            // 
            this.btnPageElements_PickResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPageElements_PickResource.Location = new System.Drawing.Point(477, 140);
            this.btnPageElements_PickResource.Name = "btnPageElements_PickResource";
            this.btnPageElements_PickResource.Size = new System.Drawing.Size(118, 24);
            this.btnPageElements_PickResource.TabIndex = 21;
            this.btnPageElements_PickResource.Text = "Pick from resource";
            this.btnPageElements_PickResource.UseVisualStyleBackColor = true;
            this.btnPageElements_PickResource.Click += new System.EventHandler(this.btnPageElements_PickResource_Click);
            // 
            // lblElementProperties
            // 
            this.lblElementProperties.AutoSize = true;
            this.lblElementProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblElementProperties.Location = new System.Drawing.Point(3, 151);
            this.lblElementProperties.Name = "lblElementProperties";
            this.lblElementProperties.Size = new System.Drawing.Size(112, 13);
            this.lblElementProperties.TabIndex = 18;
            this.lblElementProperties.Text = "Element properties";
            // 
            // grdPageElements_Properties
            // 
            this.grdPageElements_Properties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdPageElements_Properties.CommandsVisibleIfAvailable = false;
            this.grdPageElements_Properties.HelpVisible = false;
            this.grdPageElements_Properties.Location = new System.Drawing.Point(6, 170);
            this.grdPageElements_Properties.Name = "grdPageElements_Properties";
            this.grdPageElements_Properties.Size = new System.Drawing.Size(591, 136);
            this.grdPageElements_Properties.TabIndex = 19;
            this.grdPageElements_Properties.ToolbarVisible = false;
            // 
            // lblContainingElements
            // 
            this.lblContainingElements.AutoSize = true;
            this.lblContainingElements.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContainingElements.Location = new System.Drawing.Point(3, 10);
            this.lblContainingElements.Name = "lblContainingElements";
            this.lblContainingElements.Size = new System.Drawing.Size(121, 13);
            this.lblContainingElements.TabIndex = 16;
            this.lblContainingElements.Text = "Containing elements";
            // 
            // btnPageElements_RemoveFeatureElement
            // 
            this.btnPageElements_RemoveFeatureElement.Location = new System.Drawing.Point(477, 64);
            this.btnPageElements_RemoveFeatureElement.Name = "btnPageElements_RemoveFeatureElement";
            this.btnPageElements_RemoveFeatureElement.Size = new System.Drawing.Size(118, 23);
            this.btnPageElements_RemoveFeatureElement.TabIndex = 15;
            this.btnPageElements_RemoveFeatureElement.Text = "Remove";
            this.btnPageElements_RemoveFeatureElement.UseVisualStyleBackColor = true;
            this.btnPageElements_RemoveFeatureElement.Click += new System.EventHandler(this.btnPageElements_RemoveFeatureElement_Click);
            // 
            // btnPageElements_AddFeatureElement
            // 
            this.btnPageElements_AddFeatureElement.Location = new System.Drawing.Point(477, 26);
            this.btnPageElements_AddFeatureElement.Name = "btnPageElements_AddFeatureElement";
            this.btnPageElements_AddFeatureElement.Size = new System.Drawing.Size(118, 23);
            this.btnPageElements_AddFeatureElement.TabIndex = 14;
            this.btnPageElements_AddFeatureElement.Text = "Add";
            this.btnPageElements_AddFeatureElement.UseVisualStyleBackColor = true;
            this.btnPageElements_AddFeatureElement.Click += new System.EventHandler(this.btnPageElements_AddFeatureElement_Click);
            // 
            // lstPageElements_ContainingElements
            // 
            this.lstPageElements_ContainingElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPageElements_ContainingElements.FormattingEnabled = true;
            this.lstPageElements_ContainingElements.Location = new System.Drawing.Point(6, 26);
            this.lstPageElements_ContainingElements.MinimumSize = new System.Drawing.Size(149, 82);
            this.lstPageElements_ContainingElements.Name = "lstPageElements_ContainingElements";
            this.lstPageElements_ContainingElements.Size = new System.Drawing.Size(465, 108);
            this.lstPageElements_ContainingElements.TabIndex = 17;
            // 
            // tabActivationDeps
            // 
            this.tabActivationDeps.Controls.Add(this.cboPageActivationDep_FeatureToAdd);
            this.tabActivationDeps.Controls.Add(this.lblPageActivationDep_EnterFeatureID);
            this.tabActivationDeps.Controls.Add(this.lblPageActivationDep_CurrentDependencies);
            this.tabActivationDeps.Controls.Add(this.btnPageActivationDep_delete);
            this.tabActivationDeps.Controls.Add(this.btnPageActivationDep_add);
            this.tabActivationDeps.Controls.Add(this.lstPageActivationDep_List);
            this.tabActivationDeps.Location = new System.Drawing.Point(4, 22);
            this.tabActivationDeps.Name = "tabActivationDeps";
            this.tabActivationDeps.Size = new System.Drawing.Size(607, 309);
            this.tabActivationDeps.TabIndex = 3;
            this.tabActivationDeps.Text = "Activation dependencies";
            this.tabActivationDeps.UseVisualStyleBackColor = true;
            // 
            // cboPageActivationDep_FeatureToAdd
            // 
            this.cboPageActivationDep_FeatureToAdd.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.cboPageActivationDep_FeatureToAdd.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboPageActivationDep_FeatureToAdd.FormattingEnabled = true;
            this.cboPageActivationDep_FeatureToAdd.Location = new System.Drawing.Point(3, 29);
            this.cboPageActivationDep_FeatureToAdd.Name = "cboPageActivationDep_FeatureToAdd";
            this.cboPageActivationDep_FeatureToAdd.Size = new System.Drawing.Size(510, 21);
            this.cboPageActivationDep_FeatureToAdd.Sorted = true;
            this.cboPageActivationDep_FeatureToAdd.TabIndex = 23;
            // 
            // lblPageActivationDep_EnterFeatureID
            // 
            this.lblPageActivationDep_EnterFeatureID.AutoSize = true;
            this.lblPageActivationDep_EnterFeatureID.Location = new System.Drawing.Point(3, 13);
            this.lblPageActivationDep_EnterFeatureID.Name = "lblPageActivationDep_EnterFeatureID";
            this.lblPageActivationDep_EnterFeatureID.Size = new System.Drawing.Size(267, 13);
            this.lblPageActivationDep_EnterFeatureID.TabIndex = 22;
            this.lblPageActivationDep_EnterFeatureID.Text = "Enter a feature ID or select one from the drop down list.";
            // 
            // lblPageActivationDep_CurrentDependencies
            // 
            this.lblPageActivationDep_CurrentDependencies.AutoSize = true;
            this.lblPageActivationDep_CurrentDependencies.Location = new System.Drawing.Point(3, 69);
            this.lblPageActivationDep_CurrentDependencies.Name = "lblPageActivationDep_CurrentDependencies";
            this.lblPageActivationDep_CurrentDependencies.Size = new System.Drawing.Size(196, 13);
            this.lblPageActivationDep_CurrentDependencies.TabIndex = 25;
            this.lblPageActivationDep_CurrentDependencies.Text = "Current feature activation dependencies";
            // 
            // btnPageActivationDep_delete
            // 
            this.btnPageActivationDep_delete.Location = new System.Drawing.Point(519, 86);
            this.btnPageActivationDep_delete.Name = "btnPageActivationDep_delete";
            this.btnPageActivationDep_delete.Size = new System.Drawing.Size(75, 23);
            this.btnPageActivationDep_delete.TabIndex = 27;
            this.btnPageActivationDep_delete.Text = "Delete";
            this.btnPageActivationDep_delete.UseVisualStyleBackColor = true;
            this.btnPageActivationDep_delete.Click += new System.EventHandler(this.btnPageActivationDep_delete_Click);
            // 
            // btnPageActivationDep_add
            // 
            this.btnPageActivationDep_add.Location = new System.Drawing.Point(519, 26);
            this.btnPageActivationDep_add.Name = "btnPageActivationDep_add";
            this.btnPageActivationDep_add.Size = new System.Drawing.Size(75, 23);
            this.btnPageActivationDep_add.TabIndex = 24;
            this.btnPageActivationDep_add.Text = "Add";
            this.btnPageActivationDep_add.UseVisualStyleBackColor = true;
            this.btnPageActivationDep_add.Click += new System.EventHandler(this.btnPageActivationDep_add_Click);
            // 
            // lstPageActivationDep_List
            // 
            this.lstPageActivationDep_List.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstPageActivationDep_List.FormattingEnabled = true;
            this.lstPageActivationDep_List.ItemHeight = 15;
            this.lstPageActivationDep_List.Location = new System.Drawing.Point(3, 82);
            this.lstPageActivationDep_List.Name = "lstPageActivationDep_List";
            this.lstPageActivationDep_List.Size = new System.Drawing.Size(510, 229);
            this.lstPageActivationDep_List.TabIndex = 26;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(552, 382);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 50;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(12, 382);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnResourceEditor
            // 
            this.btnResourceEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnResourceEditor.Location = new System.Drawing.Point(512, 12);
            this.btnResourceEditor.Name = "btnResourceEditor";
            this.btnResourceEditor.Size = new System.Drawing.Size(115, 31);
            this.btnResourceEditor.TabIndex = 30;
            this.btnResourceEditor.Text = "Resource editor";
            this.btnResourceEditor.UseVisualStyleBackColor = true;
            this.btnResourceEditor.Click += new System.EventHandler(this.btnResourceEditor_Click);
            // 
            // DialogFeatureEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(639, 417);
            this.Controls.Add(this.btnResourceEditor);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DialogFeatureEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Feature editor";
            this.tabControl.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageCode.ResumeLayout(false);
            this.tabPageCode.PerformLayout();
            this.tabPageElements.ResumeLayout(false);
            this.tabPageElements.PerformLayout();
            this.tabActivationDeps.ResumeLayout(false);
            this.tabActivationDeps.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

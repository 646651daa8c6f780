/*
 * Edits one SharePoint feature folder of a Visual Studio project in a dialog with tabs for feature
 * properties, elements and activation dependencies. The constructor wires events and creates a
 * FeatureManager. Load makes the manager read the feature, then builds a PropSheetMainInfo plus
 * one property sheet per element; the element list holds these sheets as items and the element
 * grid edits them in place. Every tab shares that manager, the sheets and the default resource
 * file, and each change of that file is followed by InvalidateResourceCache and grid refreshes.
 * Closing with OK runs ValidateForm, then SaveFeatureChanges, which saves resource edits, creates
 * project files for new elements and event receivers, and writes the feature back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Microsoft.SharePoint;
using System.IO;

namespace SPVisualDev
{
    /// <summary>
    /// The form closes with OK only after ValidateForm and SaveFeatureChanges both succeed inside
    /// the closing handler. Any other close first asks the user whether to discard changes, and
    /// nothing is written to the feature then.
    /// </summary>
    public class DialogFeatureEditor : Form
    {
        #region private
        /// <summary>
        /// Maps the feature-local resource name to a display text. The setter turns "_Res" in any
        /// letter case (e.g. "_RES") into "&lt;Feature local&gt;", and the getter turns that text
        /// back into "_Res", so sheets and the manager always receive "_Res" for the local file.
        /// Any other value, including an empty string, passes through unchanged. The getter reads
        /// the text box live, so typed text that has not yet been applied is already returned.
        /// </summary>
        string DefaultResourceFile
        {
            get
            {
                if (txtPageGeneral_DefaultResourceFile.Text == "<Feature local>")
                    return "_Res";
                else
                    return txtPageGeneral_DefaultResourceFile.Text;
            }
            set
            {
                if(String.Compare(value,"_Res",true) == 0)
                {
                    txtPageGeneral_DefaultResourceFile.Text = "<Feature local>";
                }else
                {
                    txtPageGeneral_DefaultResourceFile.Text = value;
                }
                
            }
        }

        /// <summary>
        /// Lives only in the text box and nothing here checks its format. ValidateForm checks it by
        /// parsing it as a Guid, and the manager receives it only when SaveFeatureChanges runs.
        /// </summary>
        string FeatureID
        {
            get
            {
                return txtFeatureID.Text;
            }
            set
            {
                txtFeatureID.Text = value;
            }
        }

        /// <summary>
        /// Used only to build the project before a feature event receiver is generated.
        /// </summary>
        Connect m_addin_instance;

        /// <summary>
        /// Maps each feature ID found in the sibling feature folders to its folder name.
        /// EnumAllFeaturesInProject replaces it, and the activation dependency tab reads it to
        /// label entries as "name:GUID".
        /// </summary>
        Dictionary<Guid, string> m_features_in_project = new Dictionary<Guid, string>();

        /// <summary>
        /// Holds the feature's XML model for the whole dialog. It is read once in Load, changed at
        /// once by element add, remove and import, and written by SaveFeatureChanges.
        /// </summary>
        FeatureManager m_feature_manager;
        /// <summary>
        /// The feature's folder item. Its name is the window title and the base of the folder and
        /// namespace names used for generated files.
        /// </summary>
        ProjectItem m_feature_folder;
        /// <summary>
        /// Property sheet for title, description, scope, version, hidden and the event receiver
        /// flag. It is created in Load, so every handler that touches it relies on Load having run.
        /// </summary>
        PropSheetMainInfo m_main_info;

        /// <summary>
        /// Resource file last chosen in the resource editor. PickResource reopens it in free mode
        /// and falls back to the default resource file while it is null or empty.
        /// </summary>
        string m_resource_editor_last_used_file = null;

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
        private System.Windows.Forms.Label lblAvailableElements;
        private System.Windows.Forms.Button btnPageElements_RemoveFeatureElement;
        private System.Windows.Forms.Button btnPageElements_AddFeatureElement;
        private System.Windows.Forms.ListBox lstPageElements_AvailableElements;
        private System.Windows.Forms.ListBox lstPageElements_ContainingElements;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnPageGeneral_DefaultResourceFileNew;
        private System.Windows.Forms.Button btnPageGeneral_DefaultResourceFilePick;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnPageElements_PickResource;
        private System.Windows.Forms.Button btnPageElements_ImportContentType;
        private PropertyGrid grdPageGeneral_MainInfo;
        private System.Windows.Forms.Label lblPageGeneral_MainInfo;
        private System.Windows.Forms.TabPage tabActivationDeps;
        private Button btnPageGeneral_PickResource;
        private Button btnResourceEditor;
        private ListBox lstPageActivationDep_List;
        private Button btnPageActivationDep_delete;
        private Button btnPageActivationDep_add;
        private Label lblPageActivationDep_CurrentDependencies;
        private Label lblPageActivationDep_EnterFeatureID;
        private TextBox txtPageGeneral_DefaultResourceFile;
        private ComboBox cboPageActivationDep_FeatureToAdd;
        #endregion

        #region public
        /// <summary>
        /// Wires events but reads nothing; the feature is loaded only in Dialog_Load. Both grids
        /// share the value-change and selected-item handlers, which tell the grids apart by sender
        /// or by Name. Only the element grid reports selected-object changes. Button clicks are
        /// wired in InitializeComponent.
        /// </summary>
        public DialogFeatureEditor(ProjectItem FeatureFolder,Connect AddinInstance)
        {
            InitializeComponent();
            m_addin_instance = AddinInstance;

            this.FormClosing += new FormClosingEventHandler(Dialog_FormClosing);
            this.Load += new EventHandler(Dialog_Load);
            this.lstPageElements_ContainingElements.SelectedIndexChanged += new EventHandler(lstPageElements_ContainingElements_SelectedIndexChanged);
            this.lstPageElements_AvailableElements.MouseDoubleClick += new MouseEventHandler(lstPageElements_AvailableElements_MouseDoubleClick);
            this.grdPageElements_Properties.PropertyValueChanged += new PropertyValueChangedEventHandler(PropertyGrid_PropertyValueChanged);
            this.grdPageElements_Properties.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(PropertyGrid_SelectedGridItemChanged);
            this.grdPageElements_Properties.SelectedObjectsChanged += new EventHandler(grdPageElements_Properties_SelectedObjectsChanged);
            this.grdPageGeneral_MainInfo.PropertyValueChanged += new PropertyValueChangedEventHandler(PropertyGrid_PropertyValueChanged);
            this.grdPageGeneral_MainInfo.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(PropertyGrid_SelectedGridItemChanged);

            m_feature_folder = FeatureFolder;
            // The window caption is the feature folder's name.
            this.Text = m_feature_folder.Name;

            // Creating the manager does not read the feature. ReadContent in Dialog_Load must run
            // before any of its values are used.
            m_feature_manager = new FeatureManager(FeatureFolder);
        }

        /// <summary>
        /// The list stores the sheet object itself and its ToString gives the row text. Other
        /// methods cast the items back to IPropertySheet or to the concrete sheet types.
        /// </summary>
        public void AddElementToContainingList(object PropertySheet)
        {
            lstPageElements_ContainingElements.Items.Add(PropertySheet);

        }
        #endregion

        #region private methods

        /// <summary>
        /// Fills every tab from the feature manager, and the order of the steps matters. The
        /// default resource file is set before the main sheet and the element sheets are built,
        /// because each sheet is created with that file. The text box handlers are attached last,
        /// after all fields are filled.
        /// </summary>
        private void Dialog_Load(object sender, EventArgs e)
        {
            m_feature_manager.ReadContent();
            // Sorted lists reorder items on insert, so code that adds an element selects the index
            // returned by Items.Add rather than the last row.
            lstPageElements_ContainingElements.Sorted = true;
            lstPageElements_AvailableElements.Sorted = true;

            // Shown again only when a content type sheet is selected in the element grid.
            btnPageElements_ImportContentType.Visible = false;

            string FeatureXmlFolderPath = Common.GetProjectItemPath(m_feature_folder.ProjectItems.Item("Feature.xml"));

            txtFeatureID.Text = m_feature_manager.FeatureID;
            DefaultResourceFile = m_feature_manager.FeatureDefaultResourceFile;

            // The main sheet gets no XML node (null). The lines below copy its values in, and
            // SaveFeatureChanges reads them back out.
            m_main_info = new PropSheetMainInfo(DefaultResourceFile,m_feature_folder,null);
            m_main_info.Title.RawString = m_feature_manager.FeatureTitle;
            m_main_info.Description.RawString = m_feature_manager.FeatureDescription;

            grdPageGeneral_MainInfo.PropertySort = PropertySort.NoSort;
            grdPageGeneral_MainInfo.SelectedObject = m_main_info;
            // Places the grid's name/value splitter at x = 150.
            MoveSplitter(grdPageGeneral_MainInfo,150);
            grdPageElements_Properties.PropertySort = PropertySort.NoSort;

            string FeatureScope = m_feature_manager.FeatureScope;
            // -1 names no member of SPFeatureScope here and serves as the "no valid scope" marker.
            // ValidateForm rejects it, so an empty or unreadable Scope blocks saving until the
            // user picks a scope.
            m_main_info.Scope = (SPFeatureScope)(-1);
            if (!String.IsNullOrEmpty(FeatureScope))
            {
                SPFeatureScope scope = (SPFeatureScope)(-1);
                try
                {
                    // Parsing ignores letter case, so "web" gives SPFeatureScope.Web. Text that
                    // names no member throws, the empty catch swallows the exception, and the -1
                    // marker stays.
                    scope = (SPFeatureScope)Enum.Parse(typeof(SPFeatureScope), FeatureScope, true);
                }
                catch
                { }
                if (scope != (SPFeatureScope)(-1))
                {
                    m_main_info.Scope = scope;
                }
            }
            m_main_info.Version = m_feature_manager.FeatureVersion;
            m_main_info.Hidden = m_feature_manager.FeatureHidden;
            // The checkbox state is derived: it is true whenever the manager holds a receiver
            // assembly string other than "".
            m_main_info.EventReceiver = m_feature_manager.FeatureEventReceiverAssembly != "";

            // A feature without an ID gets a new one at once, in "D" format and upper case (32 hex
            // digits in groups of 8-4-4-4-12, joined by hyphens). Until saved, it exists only in
            // the text box.
            if (FeatureID == String.Empty)
            {
                FeatureID = Guid.NewGuid().ToString("D").ToUpper();
            }

            // Cleared after Title and Description were filled, so values loaded from the file do
            // not count as pending resource edits in HasPendingResourceChanges.
            m_main_info.HasUnsavedResourceChanges = false;

            // Builds one sheet per element the manager returns. Only the six listed element names
            // get a sheet; any other element stays in the manager but is not shown and cannot be
            // edited here. List templates and content types are explicitly flagged as existing
            // sheets, while the other kinds get no flag call.
            foreach (SPVisualDev.ElementInfo element in m_feature_manager.GetAllElements())
            {
                switch (element.ElementName)
                {
                    case "ListTemplate":
                        PropSheetListTemplate list_template = new PropSheetListTemplate(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        list_template.SetNewSheetFlag(false);
                        list_template.ElementFileName = element.ElementFileName;
                        list_template.ElementInfo = element;
                        AddElementToContainingList(list_template);
                        break;
                    case "ContentType":
                        PropSheetContentType content_type = new PropSheetContentType(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        content_type.SetNewSheetFlag(false);
                        content_type.ElementFileName = element.ElementFileName;
                        content_type.ElementInfo = element;
                        AddElementToContainingList(content_type);
                        break;
                    case "Module":
                        PropSheetModule module = new PropSheetModule(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        module.ElementFileName = element.ElementFileName;
                        module.ElementInfo = element;
                        AddElementToContainingList(module);
                        break;
                    case "ListInstance":
                        PropSheetListInstance list_instance = new PropSheetListInstance(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        list_instance.ElementFileName = element.ElementFileName;
                        list_instance.ElementInfo = element;
                        AddElementToContainingList(list_instance);
                        break;
                    case "CustomAction":
                        PropSheetCustomAction custom_action = new PropSheetCustomAction(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        custom_action.ElementFileName = element.ElementFileName;
                        custom_action.ElementInfo = element;
                        AddElementToContainingList(custom_action);
                        break;
                    case "Field":
                        PropSheetField field = new PropSheetField(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        field.ElementFileName = element.ElementFileName;
                        field.ElementInfo = element;
                        AddElementToContainingList(field);
                        break;
                }


            }

            // Must run before the two loops below, which read m_features_in_project.
            EnumAllFeaturesInProject();

            foreach (KeyValuePair<Guid, string> feature in m_features_in_project)
            {
                // Entries have the form "folderName:GUID", which btnPageActivationDep_add_Click
                // later splits on ':'.
                cboPageActivationDep_FeatureToAdd.Items.Add(feature.Value + ":" + feature.Key.ToString().ToUpper());
            }

            // IDs that match no feature in the project still appear, labeled "(feature not in
            // project)", so every stored dependency can be seen and removed.
            foreach (Guid feature in m_feature_manager.ActivationDependencies)
            {
                if (m_features_in_project.ContainsKey(feature))
                {
                    lstPageActivationDep_List.Items.Add(m_features_in_project[feature] + ":" + feature.ToString("D").ToUpper());
                }
                else
                {
                    lstPageActivationDep_List.Items.Add("(feature not in project)" + ":" + feature.ToString("D").ToUpper());
                }
            }


            // Attached only after the DefaultResourceFile setter has filled the text box.
            txtPageGeneral_DefaultResourceFile.Leave+=new EventHandler(txtPageGeneral_DefaultResourceFile_Leave);
            txtPageGeneral_DefaultResourceFile.KeyDown += new KeyEventHandler(txtPageGeneral_DefaultResourceFile_KeyDown);
            // RefreshPickResourceButtonStatus enables it again once a resource-string property is
            // selected.
            btnPageElements_PickResource.Enabled = false;
        }

        /// <summary>
        /// Scans the children of this feature folder's parent item for features, and this folder is
        /// among them. It skips non-folder items and folders without a Feature.xml on disk, loads
        /// each remaining Feature.xml and parses its root ID attribute as a Guid. Any failure is
        /// swallowed: malformed XML, an ID that is absent or not a Guid, or an ID already seen
        /// (Dictionary.Add throws). So the first folder with a given ID wins and later folders with
        /// that ID are left out without notice.
        /// </summary>
        void EnumAllFeaturesInProject()
        {
            m_features_in_project = new Dictionary<Guid, string>();
            ProjectItem FeaturesFolder = m_feature_folder.Collection.Parent as ProjectItem;
            foreach (ProjectItem item in FeaturesFolder.ProjectItems)
            {
                if (item.Kind != EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
                    continue;
                string FolderPath = Common.GetProjectItemPath(item);
                if (!File.Exists(FolderPath + @"\Feature.xml"))
                    continue;
                try
                {
                    System.Xml.XmlDocument feature_doc = new System.Xml.XmlDocument(); ;
                    // With no resolver, external DTDs and entities named in Feature.xml are not
                    // fetched while loading.
                    feature_doc.XmlResolver = null;
                    feature_doc.Load(FolderPath + @"\Feature.xml");
                    string guid = Common.GetXmlAttribute(feature_doc.DocumentElement, "ID");
                    m_features_in_project.Add(new Guid(guid.Trim().ToUpper()), item.Name);
                }
                catch { }

            }
        }

        /// <summary>
        /// Only the Return key is handled; it calls Select on the General tab page. Other keys are
        /// left to the text box.
        /// </summary>
        private void txtPageGeneral_DefaultResourceFile_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    tabPageGeneral.Select();
                }
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }

        }
      

        /// <summary>
        /// Applies a new default resource file when the text box loses focus. Pending resource
        /// edits belong to the old file, so the user is asked first. Cancel, or a closed prompt,
        /// returns before the sheets are given the new file. Yes saves every pending edit and then
        /// applies. No applies without saving. Applying clears each sheet's resource cache, so both
        /// grids show values from the new file.
        /// </summary>
        private void txtPageGeneral_DefaultResourceFile_Leave(object sender, EventArgs e)
        {
            try
            {
                if (HasPendingResourceChanges())
                {
                    string message = "All unsaved resource changes will be discarded if changing the default resource file. Do you want to save them?";

                    System.Windows.Forms.DialogResult result = MessageBox.Show(message,"Prompt", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                    if (result == System.Windows.Forms.DialogResult.None || result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    else
                    {
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            SaveAllPendingResourceChanges();
                        }
                    }
                }
                // Round trip through the setter: typing "_res" turns the box text into "<Feature
                // local>".
                DefaultResourceFile = txtPageGeneral_DefaultResourceFile.Text;
                // The cache must be cleared before the refreshes; otherwise the grids would redraw
                // values resolved against the previous file.
                InvalidateResourceCache();
                grdPageElements_Properties.Refresh();
                grdPageGeneral_MainInfo.Refresh();
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Decides whether the form may close. A close without OK, for example through the Cancel
        /// button, asks "Discard changes?" and is stopped unless the answer is OK; nothing is saved
        /// then. A close with OK is stopped when ValidateForm fails or SaveFeatureChanges returns
        /// false. Folders deleted earlier by element removal are not restored by any branch here.
        /// </summary>
        private void Dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.DialogResult != DialogResult.OK)
                {
                    if (MessageBox.Show("Discard changes?", "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.OK)
                    {
                        e.Cancel = true;
                        return;
                    }

                }

                
                // Reached only after the user accepted discarding; the handler returns without
                // validating or saving.
                if (this.DialogResult != DialogResult.OK)
                    return;

                // Passing false means messages are shown and warnings can be confirmed. Any
                // refused warning or any blocking message keeps the dialog open.
                bool Valid = ValidateForm(false);
                if (!Valid)
                {
                    e.Cancel = true;
                    return;
                }

                // An exception thrown during saving is shown by the catch below and does not set
                // e.Cancel. A save stopped by its own prompts keeps the dialog open.
                if (!SaveFeatureChanges())
                    e.Cancel = true;

            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Shared by both grids; the sender decides which grid's current item is checked.
        /// </summary>
        private void PropertyGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            try
            {
                RefreshPickResourceButtonStatus(sender as PropertyGrid);
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }
        /// <summary>
        /// Both pick-resource buttons follow the selected item of the given grid, whichever tab
        /// each button sits on. They are enabled only when that item's value is a
        /// ResourceStringContainer, and disabled for any other value or when nothing is selected.
        /// </summary>
        private void RefreshPickResourceButtonStatus(PropertyGrid grid)
        {
            if (grid.SelectedGridItem == null)
            {
                btnPageElements_PickResource.Enabled = false;
                btnPageGeneral_PickResource.Enabled = false;

            }else if (grid.SelectedGridItem.Value is ResourceStringContainer)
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

        /// <summary>
        /// Reaches into PropertyGrid internals by reflection. It reads the non-public instance
        /// field "gridView" and calls that object's non-public MoveSplitterTo with x. If either
        /// member is not found, InvokeMember throws.
        /// </summary>
        private void MoveSplitter(PropertyGrid propertyGrid, int x)
        {
            Object gridView = typeof(PropertyGrid).InvokeMember("gridView",
                System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, propertyGrid, null);

            gridView.GetType().InvokeMember("MoveSplitterTo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic, null, gridView, new Object[] { x });
        }

        /// <summary>
        /// Runs on every selection change of the element grid. It hides the import button and
        /// redraws the element list. The button is shown again only when the selected object's
        /// exact type is PropSheetContentType, so a subclass would not match.
        /// </summary>
        private void grdPageElements_Properties_SelectedObjectsChanged(object sender, EventArgs e)
        {
            try
            {

                btnPageElements_ImportContentType.Visible = false;

                lstPageElements_ContainingElements.Refresh();
                if (grdPageElements_Properties.SelectedObject == null)
                    return;
                if (grdPageElements_Properties.SelectedObject.GetType() == typeof(PropSheetContentType))
                {
                    btnPageElements_ImportContentType.Visible = true;
                }
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Shared by both grids. When a resource-string property changes and its old raw string was
        /// a resource reference, the user must confirm. OK stores a fresh container for the new raw
        /// string; Cancel writes the old container back; in both cases the grid redraws. For the
        /// element grid, the edited sheet is then written back into its list slot.
        /// </summary>
        private void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            try
            {
                PropertyGrid grid = sender as PropertyGrid;
                if (e.ChangedItem.PropertyDescriptor.PropertyType == typeof(ResourceStringContainer))
                {

                  
                    ResourceStringContainer old_value = e.OldValue as ResourceStringContainer;
                    ResourceStringContainer new_value = e.ChangedItem.Value as ResourceStringContainer;

                    if (ResourceHelper.IsResourceString(old_value.RawString))
                    {
                        string message = "Changing the resource key will discard all changes made since last save for this resource key. Do you want to change it?";
                        if (MessageBox.Show(message, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.OK)
                        {
                            // A new container is built instead of keeping the grid's value, so
                            // that it is bound to the current DefaultResourceFile and to this
                            // feature folder.
                            ResourceStringContainer new_copy = new ResourceStringContainer(new_value.RawString, DefaultResourceFile, m_feature_folder);
                            e.ChangedItem.PropertyDescriptor.SetValue(grid.SelectedObject, new_copy);

                        }
                        else
                        {
                            e.ChangedItem.PropertyDescriptor.SetValue(grid.SelectedObject, old_value);
                        }

                        grid.Refresh();
                    }
                }

                // The grids are told apart by their designer Name, so this branch depends on that
                // exact name.
                if (grid.Name == "grdPageElements_Properties")
                {
                    if (lstPageElements_ContainingElements.SelectedIndex != -1)
                        lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = grid.SelectedObject;
                    lstPageElements_ContainingElements.Refresh();
                }
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Double-clicking an available element adds it the same way as the arrow button. The
        /// clicked row is already the list selection, which the add handler reads.
        /// </summary>
        private void lstPageElements_AvailableElements_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                btnPageElements_AddFeatureElement_Click(sender, e);
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Writes the dialog's state into the feature in a fixed order. First pending resource
        /// edits are saved. Then each sheet is processed: a sheet whose file name changed is
        /// re-registered, and new elements get project files. Then the feature properties and the
        /// event receiver registration are copied to the manager, and WriteContent writes the
        /// feature. Returns false only when a new list template's files could not be set up.
        /// Failures in the content type, module and event receiver steps are shown by message box,
        /// and saving continues.
        /// </summary>
        private bool SaveFeatureChanges()
        {
            string value = Common.GetUserSettingsKey(m_feature_folder.ContainingProject, "SkipFilesPushDown");

            // Done without asking, so every save through OK stores all pending resource edits.
            if (HasPendingResourceChanges())
                SaveAllPendingResourceChanges();



            foreach (object item in lstPageElements_ContainingElements.Items)
            {
                IPropertySheet sheet = item as IPropertySheet;
                // A changed element file name is handled by removing the element by ID and adding
                // its current XML under the new file name.
                if(sheet.ElementFileNameHasChanged)
                {
                    m_feature_manager.RemoveElement(sheet.ElementInfo.ID, false);
                    m_feature_manager.AddElement(sheet.ElementFileName, sheet.PropXmlNode.OuterXml);
                }

                XmlElement node = sheet.PropXmlNode;
                string node_name = node.LocalName;
                // Project files are created only for elements added in this session; existing
                // elements keep their files as they are.
                if (sheet.ElementInfo.New)
                {
                    switch (node_name)
                    {
                        case "ListTemplate":
                            PropSheetListTemplate list_template = item as PropSheetListTemplate;
                            // A false result returns here, before the feature properties and
                            // WriteContent below, and the dialog stays open.
                            bool ok = AddListTemplateFiles(list_template, list_template.OriginalType.ToString());
                            if (!ok)
                                return false;
                            break;
                        case "ContentType":
                            // AddContentTypeFiles returns nothing, so a declined replacement or a
                            // failure inside it never stops the save.
                            PropSheetContentType content_type = item as PropSheetContentType;
                            AddContentTypeFiles(content_type);
                            break;
                        case "Module":
                            PropSheetModule module = item as PropSheetModule;

                            ProjectItem element_folder = null;
                            // The folder is named after the module's Name, or after its resource
                            // key when Name is a resource string, with characters illegal in file
                            // names removed.
                            string element_folder_name = Common.FilterIllegalCharsInFileName(GetElementFolderName(module.Name));
                            try
                            {
                                // A throwing AddFolder is taken to mean the folder already exists,
                                // and the module is then saved without its files.
                                element_folder = m_feature_folder.ProjectItems.AddFolder(element_folder_name, Constants.vsProjectItemKindPhysicalFolder);
                            }
                            catch
                            {
                                MessageBox.Show("Feature already contains an element folder named '" + element_folder_name + "'. Element files will be skipped.",
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            if (element_folder != null)
                            {
                                // Plain modules get only the empty folder; web parts and master
                                // pages also get template files.
                                if (module.SubType == "WebPart")
                                    AddWebPartFiles(module, element_folder);
                                else if (module.SubType == "MasterPage")
                                    AddMasterPage(module, element_folder);
                            }

                            break;
                        default:
                            break;
                    }
                }


            }
            // The manager's feature values are overwritten from the dialog only here. Until this
            // point they hold what Load read.
            m_feature_manager.FeatureTitle = m_main_info.Title.RawString;
            m_feature_manager.FeatureDescription = m_main_info.Description.RawString;
            m_feature_manager.FeatureID = this.FeatureID;
            // Scope is written as the enum name, for example SPFeatureScope.Site becomes "Site".
            // ValidateForm has already rejected the -1 marker.
            m_feature_manager.FeatureScope = m_main_info.Scope.ToString();
            m_feature_manager.FeatureDefaultResourceFile = DefaultResourceFile;
            m_feature_manager.FeatureHidden = m_main_info.Hidden;
            m_feature_manager.FeatureVersion = m_main_info.Version;

            // Unticking the event receiver only offers to clear the registration. Receiver code
            // files already in the project stay where they are.
            if (!m_main_info.EventReceiver)
            {
                if (m_feature_manager.FeatureEventReceiverAssembly != "")
                {
                    if (MessageBox.Show("Do you want to remove the feature event receiver registration for this feature?", "Prompt",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                    {
                        m_feature_manager.FeatureEventReceiverAssembly = "";
                        m_feature_manager.FeatureEventReceiverClass = "";
                    }
                }
            }
            else
            {
                // A receiver is generated only when none is registered. If one is registered and
                // the box is ticked, nothing changes.
                if (m_feature_manager.FeatureEventReceiverAssembly == "")
                {
                    try
                    {
                        bool success = true;
                        string assembly_name = string.Empty;
                        try
                        {
                            // If the build fails, the failure is shown and only the receiver step
                            // is skipped; the rest of the save goes on.
                            m_addin_instance.BuildProject(m_feature_folder.ContainingProject, true, false);
                        }
                        catch (Exception ee)
                        {
                            DialogError.ShowError(ee, "Project could not be built. Creation of feature event receiver will be skipped.", false);
                            success = false;
                        }

                        if (success)
                        {
                            try
                            {
                                assembly_name = Common.GetTargetBuildAssemblyName(m_feature_folder.ContainingProject, true);
                            }
                            catch (Exception ee)
                            {
                                DialogError.ShowError(ee, "Failed to get assembly name. Creation of feature event receiver will be skipped.", false);
                                success = false;
                            }

                            if (success)
                            {
                                bool signed = (assembly_name.ToLower().IndexOf("publickeytoken") != -1);
                                if (signed)
                                    signed = assembly_name.ToLower().IndexOf("publickeytoken=null") == -1;

                                // Both conditions are required: the project's AssemblyBuildType
                                // setting must be exactly "GAC", and the assembly must be signed.
                                // Otherwise a warning is shown and no receiver is created.
                                if ((Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "AssemblyBuildType") != "GAC")
                                    || !signed)
                                {
                                    MessageBox.Show("Event receivers can not run if the assembly doesn't have a strong name and the project build type is not GAC." +
                                        " Please change it in artifact configuration menu for correct behavior. Event receivers will not be created for this feature.",
                                        "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    success = false;
                                }

                            }

                        }

                        if (success)
                        {
                            // The namespace is built from RootNamespace, then the EventRecNSsuffix
                            // setting (or "EventReceivers" when it is empty), then the filtered
                            // feature folder name. Root "Root.Ns" and folder "MyFeature" with no
                            // suffix give "Root.Ns.EventReceivers.MyFeature". With suffix
                            // "Code.Rec" they give "Root.Ns.Code.Rec.MyFeature".
                            string element_folder_name = Common.FilterIllegalCharsInFileName(m_feature_folder.Name);
                            string namespace_name = ((string)m_feature_folder.ContainingProject.Properties.Item("RootNamespace").Value);

                            if (string.IsNullOrEmpty(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix")))
                                namespace_name += ".EventReceivers." + element_folder_name;
                            else
                                namespace_name += "." + Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix") + "." + element_folder_name;


                            ProjectItem eventrec_element_folder;
                            // When EventRecCodeInFeatureFolder is exactly "True", the code goes
                            // into the feature folder. Otherwise it goes into a project path that
                            // mirrors the namespace suffix, with dots turned into folders: suffix
                            // "Code.Rec" and folder "MyFeature" give "Code\Rec\MyFeature".
                            if(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecCodeInFeatureFolder") == "True")
                                eventrec_element_folder = m_feature_folder;
                            else
                            {
                                string event_rec_nssuffix = Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix");
                                if (string.IsNullOrEmpty(event_rec_nssuffix))
                                    event_rec_nssuffix = "EventReceivers";

                                eventrec_element_folder = Common.CreateProjectItemPath(m_feature_folder.ContainingProject, event_rec_nssuffix.Replace(".", "\\") + "\\" + element_folder_name);

                            }



                            ProjectItem Feature_event_rec_cs = null;
                            try
                            {
                                // A lookup that throws is treated as "no such file".
                                Feature_event_rec_cs = eventrec_element_folder.ProjectItems.Item("FeatureEventReceiver.cs");
                            }
                            catch { }

                            // Yes deletes the existing file, and a new one is generated below. No
                            // keeps the existing file and skips registration, so the feature stays
                            // without a receiver assembly and class.
                            if (Feature_event_rec_cs != null)
                            {
                                if (MessageBox.Show(
                                    String.Format("There is already a feature event receiver in folder {0} called {1}. Do you want to replace the existing file?",
                                    Common.GetProjectItemPath(eventrec_element_folder), Feature_event_rec_cs.Name),
                                    "Prompt", MessageBoxButtons.YesNo
                                    , MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    Feature_event_rec_cs.Delete();
                                    Feature_event_rec_cs = null;
                                }

                            }
                            if (Feature_event_rec_cs == null)
                            {
                                // The file comes from the "Feature event receiver.zip" item
                                // template. Its $trackingid$ placeholder gets the feature ID, and
                                // its namespace is rewritten before it is saved and closed. The
                                // registered class is the namespace plus ".FeatureEventReceiver".
                                string template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("Feature event receiver.zip", "csproj");
                                eventrec_element_folder.ProjectItems.AddFromTemplate(template_file_path, "FeatureEventReceiver.cs");
                                ProjectItem item = eventrec_element_folder.ProjectItems.Item("FeatureEventReceiver.cs");

                                item.Document.ReplaceText("$trackingid$", FeatureID, (int)vsFindOptions.vsFindOptionsNone);

                                Common.SetNamespaceInCodeFile(ref item, namespace_name);

                                item.Document.Close(vsSaveChanges.vsSaveChangesYes);
                                m_feature_manager.FeatureEventReceiverAssembly = assembly_name;
                                m_feature_manager.FeatureEventReceiverClass = namespace_name + ".FeatureEventReceiver";
                            }
                        }

                    }
                    catch (Exception ee)
                    {
                        // Errors in the receiver step are shown but do not stop the save;
                        // WriteContent still runs below.
                        MessageBox.Show("Failed to set feature event receiver files. " + ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

            }
            // Everything copied into the manager above reaches the feature files only through this
            // call.
            m_feature_manager.WriteContent(false);
            return true;
        }

        /// <summary>
        /// Shows the selected element's sheet in the grid, or clears the grid when nothing is
        /// selected. The splitter is moved only when the grid showed nothing before. Focus then
        /// moves to the grid.
        /// </summary>
        private void lstPageElements_ContainingElements_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lstPageElements_ContainingElements.SelectedItem == null)
                {
                    grdPageElements_Properties.SelectedObject = null;
                    grdPageElements_Properties.Refresh();
                    return;
                }
                bool ResetSplitter = grdPageElements_Properties.SelectedObject == null;
                grdPageElements_Properties.SelectedObject = lstPageElements_ContainingElements.SelectedItem;
                grdPageElements_Properties.Refresh();
                if (ResetSplitter)
                    MoveSplitter(grdPageElements_Properties, 150);
                grdPageElements_Properties.Focus();
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }
        /// <summary>
        /// Adds a new element of the kind named by the selected row. Each case first registers a
        /// bare element XML with the manager, passing a null file name so the manager chooses the
        /// file. It then builds the matching sheet, sets defaults, and adds and selects the sheet,
        /// which shows it in the grid. The case labels must match the texts added to the available
        /// list in InitializeComponent; an unmatched text adds nothing.
        /// </summary>
        private void btnPageElements_AddFeatureElement_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstPageElements_AvailableElements.SelectedItem == null)
                    return;
                ElementInfo element;
                string selected = lstPageElements_AvailableElements.SelectedItem.ToString();

                switch (selected)
                {
                    case "List template":
                        element = m_feature_manager.AddElement(null, "<ListTemplate/>");
                        PropSheetListTemplate list_template = new PropSheetListTemplate(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        list_template.ElementFileName = element.ElementFileName;
                        list_template.ElementInfo = element;
                        // Type is the first list template number, counting up from 10001, that no
                        // list template in the feature uses. With 10001 and 10002 taken, it gets
                        // 10003.
                        list_template.Type = FindNextUniqeListDefinitionId(10001);
                        // The Name set just below starts empty, and ValidateForm reports an empty
                        // name as a blocking error until the user fills it in.
                        list_template.SecurityBits = 11;
                        list_template.Name = "";
                        list_template.SetNewSheetFlag(true);
                        // For list templates the grid is set directly as well, before the list
                        // selection sets it again.
                        grdPageElements_Properties.SelectedObject = list_template;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(list_template);
                        break;
                    case "Content type":
                        // A content type starts with an empty FieldRefs child in the SharePoint
                        // namespace.
                        element = m_feature_manager.AddElement(null, "<ContentType><FieldRefs xmlns=\"http://schemas.microsoft.com/sharepoint/\"/></ContentType>");
                        PropSheetContentType content_type = new PropSheetContentType(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        content_type.ElementFileName = element.ElementFileName;
                        content_type.ElementInfo = element;
                        content_type.SetNewSheetFlag(true);
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(content_type);
                        break;
                    case "Module":
                        element = m_feature_manager.AddElement(null, "<Module/>");
                        PropSheetModule module = new PropSheetModule(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        module.ElementFileName = element.ElementFileName;
                        module.ElementInfo = element;
                        // The module name comes from GetSafeName over the feature folder's path
                        // with base "Module", and Path is set to the same text.
                        module.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "Module");
                        module.Path = module.Name;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(module);
                        break;
                    case "List instance":
                        element = m_feature_manager.AddElement(null, "<ListInstance/>");
                        PropSheetListInstance list_instance = new PropSheetListInstance(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        list_instance.ElementFileName = element.ElementFileName;
                        list_instance.ElementInfo = element;
                        // The feature ID is read from the manager. The manager still holds the
                        // loaded value, because an ID generated or typed in the dialog reaches it
                        // only on save.
                        list_instance.FeatureId = m_feature_manager.FeatureID;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(list_instance);
                        break;
                    case "Custom action":
                        element = m_feature_manager.AddElement(null, "<CustomAction/>");
                        PropSheetCustomAction custom_action = new PropSheetCustomAction(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        custom_action.ElementFileName = element.ElementFileName;
                        custom_action.ElementInfo = element;
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(custom_action);
                        break;
                    // A web part is a Module with SubType "WebPart" and Url "_catalogs/wp".
                    // SaveFeatureChanges uses SubType to decide which files to create.
                    case "Web part":
                        element = m_feature_manager.AddElement(null, "<Module/>");
                        PropSheetModule webpart = new PropSheetModule(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        webpart.ElementFileName = element.ElementFileName;
                        webpart.ElementInfo = element;
                        webpart.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "WebPart");
                        webpart.Path = webpart.Name; ;
                        webpart.Url.RawString = "_catalogs/wp";
                        webpart.SubType = "WebPart";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(webpart);
                        break;
                    // Same as the web part case, but with SubType "MasterPage" and Url
                    // "_catalogs/masterpage".
                    case "Master page":
                        element = m_feature_manager.AddElement(null, "<Module/>");
                        PropSheetModule master_page = new PropSheetModule(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        master_page.ElementFileName = element.ElementFileName;
                        master_page.ElementInfo = element;
                        master_page.Name = Common.GetSafeName(Common.GetProjectItemPath(m_feature_folder), "MasterPage");
                        master_page.Path = master_page.Name; ;
                        master_page.Url.RawString = "_catalogs/masterpage";
                        master_page.SubType = "MasterPage";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(master_page);
                        break;
                    case "Field":
                        element = m_feature_manager.AddElement(null, "<Field/>");
                        PropSheetField field = new PropSheetField(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        field.ElementFileName = element.ElementFileName;
                        field.ElementInfo = element;
                        // A new field gets a fresh ID in "B" format (with braces) and the type
                        // "Text", which pass the ID and type checks in ValidateForm.
                        field.ID = Guid.NewGuid().ToString("B");
                        field.Type = "Text";
                        lstPageElements_ContainingElements.SelectedIndex = lstPageElements_ContainingElements.Items.Add(field);
                        break;
                }


            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }

        }
        /// <summary>
        /// Removes the selected element after confirmation, at once and outside the OK/Cancel flow.
        /// For a Module or ListTemplate whose Name attribute names a physical folder item in the
        /// feature, that folder is dropped from the Feature.xml element file list, the change is
        /// committed and the folder is deleted. A list template with a Type also has its list event
        /// registration removed. Then the element leaves the manager and its row leaves the list.
        /// </summary>
        private void btnPageElements_RemoveFeatureElement_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstPageElements_ContainingElements.SelectedItems.Count == 0)
                    return;
                if (DialogResult.Yes != MessageBox.Show(String.Format("Caution! Element '{0}' will immediately be deleted from this feature. Do you want to proceed?", lstPageElements_ContainingElements.SelectedItem.ToString()), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2))
                    return;

                #region remove file/folder and element, clean up lists.

                IPropertySheet prop_sheet = lstPageElements_ContainingElements.SelectedItem as IPropertySheet;

                if (prop_sheet.ElementInfo.ElementName == "Module" || prop_sheet.ElementInfo.ElementName == "ListTemplate")
                {
                    //remove file and element
                    XmlElement xml = prop_sheet.ElementInfo.XmlElementNode;
                    if (xml.GetAttribute("Name") != "")
                    {
                        ProjectItem elements_file = null;
                        try
                        {
                            elements_file = m_feature_folder.ProjectItems.Item(xml.GetAttribute("Name"));
                        }
                        catch
                        { }
                        if (elements_file != null)
                        {
                            if (elements_file.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
                            {
                                m_feature_manager.RemoveFeatureXMLElementFile(elements_file.Name, true);
                                m_feature_manager.CommitChangesToFeatureXML();

                                elements_file.Delete();
                            }
                        }
                        
                    }
                    if (prop_sheet.ElementInfo.ElementName == "ListTemplate")
                    {
                        if (xml.GetAttribute("Type") != "")
                            m_feature_manager.RemoveListEventRegistration(int.Parse(xml.GetAttribute("Type")), true);
                    }

                }

                m_feature_manager.RemoveElement(prop_sheet.ElementInfo.ID, true);
                
                lstPageElements_ContainingElements.Items.RemoveAt(lstPageElements_ContainingElements.SelectedIndex);

                #endregion
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee,false);
            }
        }

       /// <summary>
       /// Creates project files for a new list template. An empty or nonexistent templates path
       /// throws. An empty name, or an element folder that already exists in the project or on
       /// disk, is reported and returns false. Otherwise a folder named after the template gets
       /// copies of the template files. When EventReceivers is set, item and list event receiver
       /// classes are generated as well. A false result makes SaveFeatureChanges stop and keeps the
       /// dialog open.
       /// </summary>
       private bool AddListTemplateFiles(PropSheetListTemplate element, string TemplateToUse)
       {
           string templates_path = element.OriginalType.TemplateFilesPath;
           
           if (String.IsNullOrEmpty(templates_path))
               throw new Exception("List templates path can not be empty.");
           if (!Directory.Exists(templates_path))
               throw new Exception("Can not find templates path '" + templates_path + "'");

           if (String.IsNullOrEmpty(element.Name))
           {
               MessageBox.Show("List template type " + element.Type.ToString() + " name can not be null. Operation is canceled.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return false;
           }

           // Uses the same naming rule as modules: the resource key for a resource name, with
           // characters illegal in file names removed.
           string element_folder_name = Common.FilterIllegalCharsInFileName(GetElementFolderName(element.Name));
           if (CheckIfElementFolderExists(element_folder_name))
           {
               MessageBox.Show("An element folder with the name '" + element_folder_name + "' already exists in this feature or in the same path but excluded from the project. Operation is canceled.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return false;
           }

           ProjectItem element_folder = null;
               if (!String.IsNullOrEmpty(templates_path))
               {
                   element_folder = m_feature_folder.ProjectItems.AddFolder(element_folder_name, Constants.vsProjectItemKindPhysicalFolder);

                   // Only files directly inside the templates path are copied; subfolders are not.
                   string[] files = Directory.GetFiles(templates_path);
                   foreach (string file_to_copy in files)
                   {
                       element_folder.ProjectItems.AddFromFileCopy(file_to_copy);
                   }
                   
               }
               else
               {
                   element_folder = m_feature_folder.ProjectItems.AddFolder(element_folder_name, Constants.vsProjectItemKindPhysicalFolder);
               }

           if (element.EventReceivers)
           {
               // Follows the same namespace rule as the feature receiver: RootNamespace, then
               // EventRecNSsuffix or "EventReceivers", then the filtered feature folder name
               // rather than the template's name.
               string folder_name = Common.FilterIllegalCharsInFileName(m_feature_folder.Name);
               string namespace_name = ((string)m_feature_folder.ContainingProject.Properties.Item("RootNamespace").Value);

               if (string.IsNullOrEmpty(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix")))
                   namespace_name += ".EventReceivers." + folder_name;
               else
                   namespace_name += "." + Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject,"EventRecNSsuffix") + "." + folder_name;

               ProjectItem eventrec_element_folder;
               // Unlike the feature receiver, "True" here places the code in the new list template
               // folder.
               if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecCodeInFeatureFolder") == "True")
                   eventrec_element_folder = element_folder;
               else
               {
                   string event_rec_nssuffix = Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix");
                   if (string.IsNullOrEmpty(event_rec_nssuffix))
                       event_rec_nssuffix = "EventReceivers";

                   eventrec_element_folder = Common.CreateProjectItemPath(m_feature_folder.ContainingProject, event_rec_nssuffix.Replace(".", "\\") + "\\" + folder_name);
               }

               ProjectItem item_event_rec_cs = null;
               try
               {
                   // Receiver files are named after the element folder: folder "Tasks" gives
                   // "Tasks_ItemEventReceiver.cs" and "Tasks_ListEventReceiver.cs".
                   item_event_rec_cs = eventrec_element_folder.ProjectItems.Item(element_folder_name + "_ItemEventReceiver.cs");
               }
               catch { }

               
               
               // Declining to replace either existing file returns false, which stops the save.
               if (item_event_rec_cs != null)
               {
                   if (MessageBox.Show(String.Format("There is already an item event receiver in folder {0} called {1}. Do you want to replace the existing file?", Common.GetProjectItemPath(eventrec_element_folder), item_event_rec_cs.Name)
                       ,"Prompt",MessageBoxButtons.YesNo
                       , MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                   {
                       item_event_rec_cs.Delete();
                       item_event_rec_cs = null;
                   }
                   else
                   {
                       return false;
                   }

               }

               ProjectItem list_event_rec_cs = null;
               try
               {
                   list_event_rec_cs = eventrec_element_folder.ProjectItems.Item(element_folder_name + "_ListEventReceiver.cs");
               }
               catch { }

               if (list_event_rec_cs != null)
               {
                   if (MessageBox.Show(String.Format("There is already a list event receiver in folder {0} called {1}. Do you want to replace the existing file?", Common.GetProjectItemPath(eventrec_element_folder), list_event_rec_cs.Name)
                       , "Prompt",MessageBoxButtons.YesNo
                       , MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                   {
                       list_event_rec_cs.Delete();
                       list_event_rec_cs = null;
                   }
                   else
                   {
                       return false;
                   }

               }

               // By this point both lookups are null, because each existing file was either
               // deleted or ended the method.
               if(list_event_rec_cs == null)
               {

                   try
                   {
                       string template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("Item event receiver.zip", "csproj");
                       eventrec_element_folder.ProjectItems.AddFromTemplate(template_file_path, element_folder_name + "_ItemEventReceiver.cs");
                       ProjectItem item = eventrec_element_folder.ProjectItems.Item(element_folder_name + "_ItemEventReceiver.cs");
                       // The tracking ID is the feature ID in "N" format and upper case (32 hex
                       // digits, no hyphens), then "_", then the template name. new Guid throws on
                       // an invalid ID, but ValidateForm has already rejected invalid IDs before
                       // saving.
                       item.Document.ReplaceText("$trackingid$", new Guid(FeatureID).ToString("N").ToUpper() + "_" + element.Name, (int)vsFindOptions.vsFindOptionsNone);

                       Common.SetNamespaceInCodeFile(ref item, namespace_name);

                       item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                       template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("List event receiver.zip", "csproj");
                       eventrec_element_folder.ProjectItems.AddFromTemplate(template_file_path, element_folder_name + "_ListEventReceiver.cs");
                       item = eventrec_element_folder.ProjectItems.Item(element_folder_name + "_ListEventReceiver.cs");
                       
                       item.Document.ReplaceText("$trackingid$", new Guid(FeatureID).ToString("N").ToUpper() + "_" + element.Name, (int)vsFindOptions.vsFindOptionsNone);

                       Common.SetNamespaceInCodeFile(ref item, namespace_name);

                       item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                   }
                   catch (Exception ee)
                   {
                       // Any failure while generating is shown, and the method returns false.
                       MessageBox.Show("Failed to set event receiver files. " + ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                       return false;
                   }
               }

           }

           return true;


       }

       /// <summary>
       /// True when the feature folder already has a project item of that name. Also true when a
       /// directory of that name exists on disk under the folder, which catches folders excluded
       /// from the project. A project lookup that throws counts as not found.
       /// </summary>
       private bool CheckIfElementFolderExists(string FolderName)
       {
           ProjectItem element_folder = null;
           try
           {
               element_folder = m_feature_folder.ProjectItems.Item(FolderName);
               return true;
           }
           catch
           { }

           if (System.IO.Directory.Exists(Common.GetProjectItemPath(m_feature_folder) + @"\" + FolderName))
               return true;

           return false;

       }

       /// <summary>
       /// Creates item and list event receiver classes for a new content type when its
       /// EventReceivers flag is set; otherwise nothing is created. Files are named after
       /// Name.GetValue(null) with illegal characters removed. When that is empty, ElementName plus
       /// element ID is used, e.g. "ContentType3". A declined replacement or a failure ends the
       /// method quietly and never stops the save.
       /// </summary>
       private void AddContentTypeFiles(PropSheetContentType element)
        {
            string cont_name;
            if (string.IsNullOrEmpty(element.Name.GetValue(null)))
                cont_name = element.ElementInfo.ElementName + element.ElementInfo.ID.ToString();
            else
                cont_name = element.Name.GetValue(null);

            if (string.IsNullOrEmpty(cont_name))
                cont_name = element.ElementInfo.ElementName + element.ElementInfo.ID.ToString();
            else
                cont_name = Common.FilterIllegalCharsInFileName(cont_name);

            if (element.EventReceivers)
            {
                string folder_name = Common.FilterIllegalCharsInFileName(m_feature_folder.Name);
                string namespace_name = ((string)m_feature_folder.ContainingProject.Properties.Item("RootNamespace").Value);

                // Uses the same namespace and folder rules as for list templates, except that
                // "True" places the code in the feature folder.
                if (string.IsNullOrEmpty(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix")))
                    namespace_name += ".EventReceivers." + folder_name;
                else
                    namespace_name += "." + Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix") + "." + folder_name;

                ProjectItem eventrec_element_folder;
                if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecCodeInFeatureFolder") == "True")
                    eventrec_element_folder = m_feature_folder;
                else
                {
                    string event_rec_nssuffix = Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "EventRecNSsuffix");
                    if (string.IsNullOrEmpty(event_rec_nssuffix))
                        event_rec_nssuffix = "EventReceivers";

                    eventrec_element_folder = Common.CreateProjectItemPath(m_feature_folder.ContainingProject, event_rec_nssuffix.Replace(".", "\\") + "\\" + folder_name);
                }

                ProjectItem item_event_rec_cs = null;
                try
                {
                    item_event_rec_cs = eventrec_element_folder.ProjectItems.Item(cont_name + "_ItemEventReceiver.cs");
                }
                catch { }


                if (item_event_rec_cs != null)
                {
                    if (MessageBox.Show(String.Format("There is already an item event receiver in folder {0} called {1}. Do you want to replace the existing file?", Common.GetProjectItemPath(eventrec_element_folder), item_event_rec_cs.Name)
                        , "Prompt", MessageBoxButtons.YesNo
                        , MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                    {
                        item_event_rec_cs.Delete();
                        item_event_rec_cs = null;
                    }
                    else
                    {
                        return;
                    }

                }

                ProjectItem list_event_rec_cs = null;
                try
                {
                    list_event_rec_cs = eventrec_element_folder.ProjectItems.Item(cont_name + "_ListEventReceiver.cs");
                }
                catch { }

                if (list_event_rec_cs != null)
                {
                    if (MessageBox.Show(String.Format("There is already a list event receiver in folder {0} called {1}. Do you want to replace the existing file?", Common.GetProjectItemPath(eventrec_element_folder), list_event_rec_cs.Name)
                        , "Prompt", MessageBoxButtons.YesNo
                        , MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                    {
                        list_event_rec_cs.Delete();
                        list_event_rec_cs = null;
                    }
                    else
                    {
                        return;
                    }

                }

                if (list_event_rec_cs == null)
                {

                    try
                    {
                        string template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("Item event receiver.zip", "csproj");
                        eventrec_element_folder.ProjectItems.AddFromTemplate(template_file_path, cont_name + "_ItemEventReceiver.cs");
                        ProjectItem item = eventrec_element_folder.ProjectItems.Item(cont_name + "_ItemEventReceiver.cs");
                        // Here the tracking ID is the content type's ID as entered in its sheet.
                        item.Document.ReplaceText("$trackingid$", element.ID, (int)vsFindOptions.vsFindOptionsNone);

                        Common.SetNamespaceInCodeFile(ref item, namespace_name);

                        item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                        template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("List event receiver.zip", "csproj");
                        eventrec_element_folder.ProjectItems.AddFromTemplate(template_file_path, cont_name + "_ListEventReceiver.cs");
                        item = eventrec_element_folder.ProjectItems.Item(cont_name + "_ListEventReceiver.cs");

                        item.Document.ReplaceText("$trackingid$", element.ID, (int)vsFindOptions.vsFindOptionsNone);

                        Common.SetNamespaceInCodeFile(ref item, namespace_name);

                        item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show("Failed to set event receiver files. " + ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Generates a new web part's code file and .webpart definition. The class namespace is
        /// RootNamespace, then WebPartsNSsuffix or "UI.Webparts", then the filtered feature folder
        /// name. The code goes into the element folder when WPCodeInFeatureFolder is exactly
        /// "True", and otherwise into a project folder that mirrors the suffix. The definition
        /// always goes into the element folder. Failures are shown by message box, and the save
        /// keeps running.
        /// </summary>
        private void AddWebPartFiles(PropSheetModule element, ProjectItem element_folder)
        {
            string namespace_name = ((string)m_feature_folder.ContainingProject.Properties.Item("RootNamespace").Value);
            string folder_name = Common.FilterIllegalCharsInFileName(m_feature_folder.Name);
            if (string.IsNullOrEmpty(Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WebPartsNSsuffix")))
                namespace_name += ".UI.Webparts." + folder_name;
            else
                namespace_name += "." + Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WebPartsNSsuffix") + "." + folder_name;

            ProjectItem element_folder2;
            if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject, "WPCodeInFeatureFolder") == "True")
                element_folder2 = element_folder;
            else
            {
                // Without a suffix the folder follows the default namespace.
                string wp_nssuffix = Common.GetProjectGlobalConfigKey(element_folder.ContainingProject, "WebPartsNSsuffix");
                if (string.IsNullOrEmpty(wp_nssuffix))
                    wp_nssuffix = "UI.Webparts";
                element_folder2 = Common.CreateProjectItemPath(element_folder.ContainingProject, wp_nssuffix.Replace(".", "\\") + "\\" + folder_name);
            }

                try
                {
                    string template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("SPVisualDev Web Part.zip", "csproj");
                    // Both templates are added under the element's folder name, which is the
                    // resource key for a resource name. The created items are then looked up by
                    // element.Name plus ".cs" and ".webpart".
                    element_folder2.ProjectItems.AddFromTemplate(template_file_path, GetElementFolderName(element.Name));
                    ProjectItem item = element_folder2.ProjectItems.Item(element.Name + ".cs");
                    Common.SetNamespaceInCodeFile(ref item, namespace_name);
                    item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                    template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("SPVisualDev Web Part definition (webpart).zip", "csproj");
                    element_folder.ProjectItems.AddFromTemplate(template_file_path, GetElementFolderName(element.Name));
                    item = element_folder.ProjectItems.Item(element.Name + ".webpart");
                    item.Document.ReplaceText("$namespace$", namespace_name, (int)vsFindOptions.vsFindOptionsNone);
                    string assembly_full_name;
                    // A GAC build embeds the full assembly name and warns when its token is null.
                    // Any other build type uses only the project's AssemblyName property.
                    if (Common.GetProjectGlobalConfigKey(m_feature_folder.ContainingProject,"AssemblyBuildType") == "GAC")
                    {
                        assembly_full_name = Common.GetTargetBuildAssemblyName(m_feature_folder.ContainingProject, false);
                        if (assembly_full_name.IndexOf("PublicKeyToken=null") != -1)
                            MessageBox.Show("The assembly is not signed with a public key token.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        assembly_full_name = ((string)m_feature_folder.ContainingProject.Properties.Item("AssemblyName").Value);
                    }

                    // $typename$ becomes namespace, class name and assembly. Namespace
                    // "Root.Ns.UI.Webparts.MyFeature", element "WebPart1" and assembly "Lib" give
                    // "Root.Ns.UI.Webparts.MyFeature.WebPart1, Lib".
                    item.Document.ReplaceText("$typename$", namespace_name + "." + Common.FilterIllegalCharsInFileName(GetElementFolderName(element.Name)) + ", " + assembly_full_name, (int)vsFindOptions.vsFindOptionsNone);
                    item.Document.ReplaceText("$assembly$", assembly_full_name, (int)vsFindOptions.vsFindOptionsNone);
                    // The item is renamed after the text replacements, and the document is then
                    // saved and closed under the new name.
                    item.Name = element.Name + ".webpart";
                    item.Document.Close(vsSaveChanges.vsSaveChangesYes);

                }
                catch (Exception ee)
                {
                    MessageBox.Show("Failed to set web part files. " + ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            
        }

        /// <summary>
        /// Adds a master page from the "Master page (minimal no code behind).zip" item template
        /// into the element folder, named like the folder. Failures are shown, not thrown.
        /// </summary>
        private void AddMasterPage(PropSheetModule element, ProjectItem element_folder)
        {

            try
            {
                string template_file_path = ((Solution2)m_feature_folder.DTE.Solution).GetProjectItemTemplate("Master page (minimal no code behind).zip", "csproj");
                element_folder.ProjectItems.AddFromTemplate(template_file_path, GetElementFolderName(element.Name));
            }
            catch (Exception ee)
            {
                MessageBox.Show("Failed to add master page. " + ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// The new ID replaces the text only after confirmation; the manager receives it on save.
        /// </summary>
        private void btnPageGeneral_GenerateID_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("Do you want to generate a new feature ID?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    txtFeatureID.Text = Guid.NewGuid().ToString("D").ToUpper();
                }
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Setting DialogResult before Close makes the closing handler validate and save instead of
        /// asking to discard. If that handler cancels the close, the form stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Linear search over the feature's list templates. For each candidate it scans every list
        /// template and moves to the next number on a match, returning the first free one. For
        /// example, Start 10001 with types 10001 and 10003 taken returns 10002. Empty Type
        /// attributes are skipped; a non-numeric one makes int.Parse throw.
        /// </summary>
        private int FindNextUniqeListDefinitionId(int Start)
        {
            bool NotFound = true;
            while (NotFound)
            {
                bool Match = false;

                foreach (ElementInfo item in m_feature_manager.GetAllElements())
                {
                    if (item.ElementName == "ListTemplate")
                    {
                        string i = item.XmlElementNode.GetAttribute("Type");
                        if (!string.IsNullOrEmpty(i))
                        {
                            if (int.Parse(i) == Start)
                            {
                                Match = true;
                                break;
                            }
                        }
                    }
                }
                if (!Match)
                    NotFound = false;
                else
                    Start = Start + 1;
            }
            return Start;
        }

        /// <summary>
        /// Folder and file names use the resource key when the name is a resource reference, and
        /// the text as given otherwise.
        /// </summary>
        private string GetElementFolderName(string RawString)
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
        /// Picks an existing resource file as the default. Pending resource edits are settled
        /// first, and Cancel there aborts. Only OK with a non-empty name changes the file. Whatever
        /// the dialog returns, the finally block clears every sheet's cache and refreshes both
        /// grids.
        /// </summary>
        private void btnPageGeneral_DefaultResourceFilePick_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckForPendingResourceChanges())
                    return;

                try
                {
                    using (DialogSelectResource dialog = new DialogSelectResource(m_feature_folder, false, DefaultResourceFile))
                    {
                        System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);
                        if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(dialog.ResourceFileName))
                        {
                            DefaultResourceFile = dialog.ResourceFileName;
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
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }

        }

        /// <summary>
        /// Same flow as the Pick button, except that the resource dialog is opened with true as its
        /// second argument.
        /// </summary>
        private void btnPageGeneral_DefaultResourceFileNew_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckForPendingResourceChanges())
                    return;

                try
                {
                    using (DialogSelectResource dialog = new DialogSelectResource(m_feature_folder, true, DefaultResourceFile))
                    {
                        System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);
                        if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(dialog.ResourceFileName))
                        {
                            DefaultResourceFile = dialog.ResourceFileName;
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
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Every element sheet and the main sheet drop their cached resource values and take the
        /// current default resource file. Needed after every change of the default file, so the
        /// grids stop showing values from the old one.
        /// </summary>
        private void InvalidateResourceCache()
        {
            foreach (IPropertySheet elem in lstPageElements_ContainingElements.Items)
            {
                elem.InvalidateResourceChache();
                elem.SetNewDefaultResourceFile(DefaultResourceFile);
            }
            m_main_info.InvalidateResourceChache();
            m_main_info.SetNewDefaultResourceFile(DefaultResourceFile);
        }

        /// <summary>
        /// Replaces the selected content type sheet with one imported through
        /// DialogSharePointExplorer. The old element is removed from the manager, and a new one is
        /// added under the same element file name. In normal mode the chosen SPContentType is read
        /// directly; in WOW64-compatible mode the dialog returns XML instead. On request, the
        /// content type's field definitions are added to "Fields.xml" as new Field sheets.
        /// </summary>
        private void ImportContentType()
        {
            if (lstPageElements_ContainingElements.SelectedItem == null)
                return;

            PropSheetContentType cur_prop_sheet = lstPageElements_ContainingElements.SelectedItem as PropSheetContentType;
            if (cur_prop_sheet == null)
                throw new Exception("The selected object is not a content type.");

            string question = "All data entered for this content type will be overwritten. Do you want to continue?";
            // Asked before the browser opens. Cancelling later, or choosing nothing, leaves the
            // old element untouched, because removal happens only after a content type is
            // returned.
            if (MessageBox.Show(question, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.OK)
                return;

            string file_name = cur_prop_sheet.ElementFileName;
            int ele_id = cur_prop_sheet.ElementInfo.ID;

            using (DialogSharePointExplorer dialog = new DialogSharePointExplorer())
            {
                dialog.ShowContentTypes = true;
                dialog.ShowContentTypeGroups = true;
                dialog.ShowLists = false;
                // Compatible mode is chosen whenever Common.CheckIf32bitOn64 returns true.
                dialog.UseWOW64BitCompatibleMode = Common.CheckIf32bitOn64();

                dialog.Message = "Pick a content type to import.";
                System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);
                if (result != System.Windows.Forms.DialogResult.OK)
                    return;
                if (!dialog.UseWOW64BitCompatibleMode)
                {
                    SPContentType cont_type = dialog.SelectedContentType;
                    if (cont_type != null)
                    {
                        // The old element is removed before the field question. The rebuilt
                        // element carries only ID, Name, Description and Group plus the FieldRefs
                        // added below.
                        m_feature_manager.RemoveElement(ele_id, false);

                        bool include_fields = false;
                        string question2 = "Should all field definitions that belongs to this contentype be imported too?";
                        System.Windows.Forms.DialogResult result2 = MessageBox.Show(question2, "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result2 == System.Windows.Forms.DialogResult.Yes)
                        {
                            include_fields = true;
                        }


                        XmlDocument content_type_doc = new XmlDocument();

                        content_type_doc.LoadXml("<ContentType/>");

                        XmlElement root_ele = content_type_doc.DocumentElement;


                        root_ele.SetAttribute("ID", cont_type.Id.ToString());
                        root_ele.SetAttribute("Name", cont_type.Name);
                        root_ele.SetAttribute("Description", cont_type.Description);
                        root_ele.SetAttribute("Group", cont_type.Group);


                        ElementInfo element = m_feature_manager.AddElement(file_name, root_ele.OuterXml);
                        cur_prop_sheet = new PropSheetContentType(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                        cur_prop_sheet.ElementFileName = element.ElementFileName;
                        cur_prop_sheet.ElementInfo = element;

                        // Collects the IDs of fields that the ancestors carry, so only fields the
                        // content type adds itself become FieldRefs. The walk stops at the first
                        // ancestor named "System", whose fields are not collected. For type C with
                        // parent P whose parent is System, only P's fields are excluded.
                        SPContentType parent_cont_type = cont_type.Parent;
                        Hashtable ht_fields = new Hashtable();
                        if (parent_cont_type != null)
                        {
                            while (parent_cont_type.Name != "System")
                            {
                                foreach (SPField field in parent_cont_type.Fields)
                                {
                                    if (!ht_fields.ContainsKey(field.Id))
                                        ht_fields.Add(field.Id, true);
                                }
                                parent_cont_type = parent_cont_type.Parent;
                            }
                        }
                        List<XmlElement> ls_fields = new List<XmlElement>();
                        XmlElement fieldrefs_ele = cur_prop_sheet.ElementInfo.XmlDoc.CreateElement("FieldRefs", "http://schemas.microsoft.com/sharepoint/");
                        // Each field the type adds itself gets a FieldRef (ID and internal name)
                        // and a Field element built from its schema XML. That Field element
                        // becomes a Fields.xml element only when field import was chosen.
                        foreach (SPField field in cont_type.Fields)
                        {
                            if (ht_fields.ContainsKey(field.Id))
                                continue;
                            XmlElement field_ref = cur_prop_sheet.ElementInfo.XmlDoc.CreateElement("FieldRef", "http://schemas.microsoft.com/sharepoint/");
                            
                            field_ref.SetAttribute("ID", field.Id.ToString());
                            field_ref.SetAttribute("Name", field.InternalName);

                            fieldrefs_ele.AppendChild(field_ref);

                            

                            XmlDocument field_doc = new XmlDocument();
                            field_doc.XmlResolver = null;
                            field_doc.LoadXml(field.SchemaXml);

                            XmlElement field_ele = cur_prop_sheet.ElementInfo.XmlDoc.CreateElement("Field", "http://schemas.microsoft.com/sharepoint/");
                            foreach (XmlAttribute item in field_doc.DocumentElement.Attributes)
                            {
                                // The Customization and Version attributes are dropped; all other
                                // attributes are copied.
                                if (item.Name == "Customization" || item.Name == "Version")
                                { }
                                else
                                    field_ele.SetAttribute(item.Name, item.Value);
                            }

                            if (include_fields)
                            {
                                element = m_feature_manager.AddElement("Fields.xml", field_ele.OuterXml);
                                PropSheetField sheet = new PropSheetField(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                                sheet.ElementFileName = element.ElementFileName;
                                sheet.ElementInfo = element;

                                lstPageElements_ContainingElements.Items.Add(sheet);
                            }
                        }
                        // FieldRefs is attached only after the loop, holding one FieldRef per
                        // field of the type's own.
                        cur_prop_sheet.ElementInfo.XmlElementNode.AppendChild(fieldrefs_ele);

                        // The new sheet takes over the selected row, and the grid is pointed at it
                        // directly.
                        lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = cur_prop_sheet;
                        grdPageElements_Properties.SelectedObject = cur_prop_sheet;
                        grdPageElements_Properties.Refresh();
                    }
                    else
                    {
                        question = "No content type selected.";
                        MessageBox.Show(question, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else
                {
                    // In compatible mode the content type arrives as XML. Its first ContentType
                    // element is taken whole, and every Field element anywhere in the document can
                    // become a field.
                    string xml_data = dialog.GetContentTypeDataForWOW64();
                    if (String.IsNullOrEmpty(xml_data))
                    {
                        question = "No content type selected.";
                        MessageBox.Show(question, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    XmlDocument content_type_doc = new XmlDocument();
                    content_type_doc.XmlResolver = null;
                    content_type_doc.LoadXml(xml_data);

                    XmlElement root_ele = content_type_doc.GetElementsByTagName("ContentType")[0] as XmlElement;

                    m_feature_manager.RemoveElement(ele_id, false);

                    ElementInfo element = m_feature_manager.AddElement(file_name, root_ele.OuterXml);
                    cur_prop_sheet = new PropSheetContentType(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                    cur_prop_sheet.ElementFileName = element.ElementFileName;
                    cur_prop_sheet.ElementInfo = element;

                    lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = cur_prop_sheet;
                    grdPageElements_Properties.SelectedObject = cur_prop_sheet;
                    grdPageElements_Properties.Refresh();

                    string question2 = "Should all field definitions that belongs to this contentype be imported too?";
                    System.Windows.Forms.DialogResult result2 = MessageBox.Show(question2, "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result2 == System.Windows.Forms.DialogResult.Yes)
                    {
                        foreach (XmlNode child in content_type_doc.GetElementsByTagName("Field"))
                        {

                            XmlElement field_ele = child as XmlElement;
                            if (field_ele == null)
                                continue;

                            // Attributes are gathered first and removed in a second loop, so the
                            // Attributes collection is not changed while it is being enumerated.
                            List<XmlAttribute> attributes_to_remove = new List<XmlAttribute>();
                            
                            
                            
                            foreach (XmlAttribute item in field_ele.Attributes)
                            {
                                if (item.Name == "Customization" || item.Name == "Version")
                                {
                                    attributes_to_remove.Add(item);
                                }
                            }

                            foreach (XmlAttribute item in attributes_to_remove)
                            {
                                field_ele.RemoveAttributeNode(item);
                            }

                                element = m_feature_manager.AddElement("Fields.xml", field_ele.OuterXml);
                                PropSheetField sheet = new PropSheetField(DefaultResourceFile, m_feature_folder, element.XmlElementNode);
                                sheet.ElementFileName = element.ElementFileName;
                                sheet.ElementInfo = element;

                                lstPageElements_ContainingElements.Items.Add(sheet);
                            
                        }

                    }

                }

            }
        }
        /// <summary>
        /// Import errors, including those thrown by the SharePoint calls, end here and are shown by
        /// DialogError.
        /// </summary>
        private void btnPageElements_ImportContentType_Click(object sender, EventArgs e)
        {
            try
            {
                ImportContentType();
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }


        /// <summary>
        /// Saves only the sheets that report unsaved resource edits, element sheets first and the
        /// main sheet last.
        /// </summary>
        private void SaveAllPendingResourceChanges()
        {
            foreach (IPropertySheet elem in lstPageElements_ContainingElements.Items)
            {
                if (elem.HasUnsavedResourceChanges)
                {
                    elem.SaveChanges();
                }
            }
            if (m_main_info.HasUnsavedResourceChanges)
                m_main_info.SaveChanges();
        }

        /// <summary>
        /// True as soon as any element sheet or the main sheet has unsaved resource edits.
        /// </summary>
        private bool HasPendingResourceChanges()
        {
            bool result = false;
            foreach (IPropertySheet elem in lstPageElements_ContainingElements.Items)
            {
                if (elem.HasUnsavedResourceChanges)
                {
                    result = true;
                    break;
                }
            }
            if (m_main_info.HasUnsavedResourceChanges)
                result = true;

            return result;
        }

        /// <summary>
        /// Offers resources for the selected element property. The suggested key prefix is
        /// "Element_" plus the sheet's row text, with spaces turned into underscores and angle
        /// brackets removed; a row "List template A" gives "Element_List_template_A". An empty grid
        /// or a read-only property is ignored.
        /// </summary>
        private void btnPageElements_PickResource_Click(object sender, EventArgs e)
        {
            try
            {
                if (grdPageElements_Properties.SelectedObject == null)
                    return;
                if (grdPageElements_Properties.SelectedGridItem.PropertyDescriptor.IsReadOnly)
                    return;
                grdPageElements_Properties.Focus();
                GridItem selected_item = grdPageElements_Properties.SelectedGridItem;
                object obj = grdPageElements_Properties.SelectedObject;
                string obj_type = obj.ToString();
                obj_type = obj_type.Replace(" ", "_").Replace("<", "").Replace(">", "");
                PickResource(grdPageElements_Properties, selected_item, "Element_" + obj_type);
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Same as the element button, but for the feature properties and with the fixed prefix
        /// "Feature".
        /// </summary>
        private void btnPageGeneral_PickResource_Click(object sender, EventArgs e)
        {
            try
            {
                if (grdPageGeneral_MainInfo.SelectedObject == null)
                    return;
                if (grdPageGeneral_MainInfo.SelectedGridItem.PropertyDescriptor.IsReadOnly)
                    return;
                grdPageGeneral_MainInfo.Focus();
                GridItem selected_item = grdPageGeneral_MainInfo.SelectedGridItem;
                PickResource(grdPageGeneral_MainInfo, selected_item, "Feature");
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }

        }


        /// <summary>
        /// Checks for unsaved changes, returns false if the operation should be canceled.
        /// </summary>
        /// <returns></returns>
        private bool CheckForPendingResourceChanges()
        {
            // Returns false only when the user cancels. When the static
            // Connect.S_Resources_Dont_Ask_before_save is set, pending edits are saved without
            // asking. Otherwise Yes saves and No continues without saving.
            if (HasPendingResourceChanges())
            {
                bool saveChanges = true;
                if (!Connect.S_Resources_Dont_Ask_before_save)
                {
                    using (DialogYesNoRepeatable dialog = new DialogYesNoRepeatable())
                    {
                        dialog.DialogMessage = "There are unsaved resource changes made which will be discarded if not saved before opening the editor. Do you want to save them before opening the editor?";
                        dialog.DefaultButtonSelect = true;
                        dialog.CheckBoxText = "If answering yes, resources will be saved as needed without asking in the future.";
                        DialogResult result = dialog.ShowDialog();

                        if (result == System.Windows.Forms.DialogResult.Cancel)
                            return false;

                        // The flag becomes true only for Yes with the checkbox ticked, so later
                        // calls save without asking. Any other answer leaves it false.
                        Connect.S_Resources_Dont_Ask_before_save = (dialog.RepeatAction && result == System.Windows.Forms.DialogResult.Yes);
                        saveChanges = !(result == System.Windows.Forms.DialogResult.No);
                    }
                }

                if (saveChanges)
                {
                    SaveAllPendingResourceChanges();
                }
            }
            return true;
        }

        /// <summary>
        /// Opens DialogResourceEditor in one of two modes. A null prefix opens it freely on the
        /// last used file and then refreshes all resource values. Otherwise it binds the selected
        /// property. The suggested key is "$Resources:" plus the prefix, "_" and the property name,
        /// e.g. "$Resources:Feature_Title". An OK with a resource string stores a new container in
        /// the property. On failure the cache is cleared and the exception rethrown. The grid is
        /// refreshed and the property reselected in every case.
        /// </summary>
        private void PickResource(PropertyGrid Grid, GridItem Property, string SuggestedNamePrefix)
        {
            if (!CheckForPendingResourceChanges())
                return;


            if (SuggestedNamePrefix == null)
            {
                #region open without auto suggest
                string last_used_file = String.IsNullOrEmpty(m_resource_editor_last_used_file) ? DefaultResourceFile : m_resource_editor_last_used_file;
                using (DialogResourceEditor resource_editor = new DialogResourceEditor(m_feature_folder, last_used_file, null))
                {
                    resource_editor.Text = "Resource editor";
                    DialogResult result = resource_editor.ShowDialog(this);
                    // Remembered even when the editor was cancelled.
                    m_resource_editor_last_used_file = resource_editor.SelectedResourceFile;
                }
                InvalidateResourceCache();
                grdPageElements_Properties.Refresh();
                grdPageGeneral_MainInfo.Refresh();
                #endregion
            }
            else
            {
                #region open witch auto suggest

                // Callers that pass a prefix have already read the selected item's
                // PropertyDescriptor, so Property is non-null here.
                string prop_name = Property.PropertyDescriptor.Name;
                ResourceStringContainer value = Property.Value as ResourceStringContainer;
                string property_value = value.RawString;

                string new_property_value = null;

                // An existing resource binding is replaced only after the user answers Yes.
                if (ResourceHelper.IsResourceString(property_value))
                {
                    string message = "Do you want to replace this fields resource bindings?";
                    if (MessageBox.Show(message, "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                        return;
                }

                try
                {
                    string suggested_id = "$Resources:" + SuggestedNamePrefix + "_" + prop_name;
                    using (DialogResourceEditor resource_editor = new DialogResourceEditor(m_feature_folder, DefaultResourceFile, suggested_id))
                    {
                        resource_editor.Text = "Select a resource to bind to the property " + Property.PropertyDescriptor.Name;
                        DialogResult result = resource_editor.ShowDialog(this);
                        m_resource_editor_last_used_file = resource_editor.SelectedResourceFile;
                        if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(resource_editor.ResourceString))
                        {
                            new_property_value = resource_editor.ResourceString;
                        }
                    }
                    if (new_property_value != null)
                    {
                        InvalidateResourceCache();
                        value = new ResourceStringContainer(new_property_value, DefaultResourceFile, m_feature_folder);
                        Property.PropertyDescriptor.SetValue(Grid.SelectedObject, value);

                        // Same row update as in PropertyGrid_PropertyValueChanged, so the list
                        // shows the new text.
                        if (Grid.Name == "grdPageElements_Properties")
                        {
                            //on element page
                            if (lstPageElements_ContainingElements.SelectedIndex != -1)
                                lstPageElements_ContainingElements.Items[lstPageElements_ContainingElements.SelectedIndex] = Grid.SelectedObject;
                            lstPageElements_ContainingElements.Refresh();
                        }
                    }
                }
                catch
                {
                    InvalidateResourceCache();
                    throw;
                }
                finally
                {
                    Grid.Refresh();
                    Property.Select();
                }
                #endregion
            }


        }
        /// <summary>
        /// Opens the resource editor in free mode, since the prefix is always null. The grid
        /// follows the active tab and stays null on the activation dependency tab.
        /// </summary>
        private void btnResourceEditor_Click(object sender, EventArgs e)
        {
            try
            {
                PropertyGrid grid = null;
                if (tabControl.SelectedTab.Name == "tabPageGeneral")
                    grid = grdPageGeneral_MainInfo;
                else if (tabControl.SelectedTab.Name == "tabPageElements")
                    grid = grdPageElements_Properties;

                GridItem selected_resource_item = null;


                if (grid != null && grid.SelectedGridItem != null)
                {
                    if (grid.SelectedGridItem.Value is ResourceStringContainer)
                        selected_resource_item = grid.SelectedGridItem;
                }

                PickResource(grid, selected_resource_item, null);
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Collects every problem first, then reports them in order. CanContinue false marks a
        /// blocking error and true a warning. With noPrompt, nothing is shown: the first blocking
        /// error returns false and warnings are ignored. Otherwise a warning asks OK/Cancel, and
        /// Cancel returns false. A blocking error is shown and returns false at once, so warnings
        /// listed before it may already have been accepted. Returns true when no message remains
        /// unanswered.
        /// </summary>
        private bool ValidateForm(bool noPrompt)
        {
            List<ValidationMessageInfo> messages = new List<ValidationMessageInfo>();
            Guid id;
            try
            {
                id = new Guid(this.FeatureID);
            }
            catch
            {
                messages.Add(new ValidationMessageInfo("Feature ID is invalid.", false));
            }

            // This is the marker that Dialog_Load sets for an empty or unparsable scope.
            if (m_main_info.Scope == (SPFeatureScope)(-1))
            {
                messages.Add(new ValidationMessageInfo("Feature scope is invalid.", false));
            }

            foreach (object elem in lstPageElements_ContainingElements.Items)
            {
                if (elem is PropSheetContentType)
                {
                    PropSheetContentType item = elem as PropSheetContentType;
                    // For a content type, an empty ID blocks saving, while an empty name is only a
                    // warning.
                    if (string.IsNullOrEmpty(item.ID))
                    {
                        string name = item.Name.RawString;
                        if (String.IsNullOrEmpty(item.Name.RawString))
                            name = "(no name)";
                        messages.Add(new ValidationMessageInfo(String.Format("Content type '{0}' has invalid ID.", name), false));
                    }
                    if (String.IsNullOrEmpty(item.Name.RawString))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("Content type '{0}' has invalid name.", item.ID), true));
                    }
                }
                else if (elem is PropSheetField)
                {
                    PropSheetField item = elem as PropSheetField;
                    // For a field, an ID that does not parse as a Guid blocks saving, while an
                    // empty name or type is only a warning.
                    try
                    {
                        id = new Guid(item.ID);
                    }
                    catch
                    {
                        string name = item.Name;
                        if (String.IsNullOrEmpty(item.Name))
                            name = "(no name)";

                        messages.Add(new ValidationMessageInfo(String.Format("Field '{0}' has invalid ID.", name), false));
                    }
                    if (String.IsNullOrEmpty(item.Name))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("Field '{0}' has invalid name.", item.ID), true));
                    }
                    if (String.IsNullOrEmpty(item.Type))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("Field '{0}' has invalid field type.", item.ID), true));
                    }
                }
                else if (elem is PropSheetListInstance)
                {
                    PropSheetListInstance item = elem as PropSheetListInstance;
                    // For a list instance, an empty URL blocks saving, while an empty template
                    // type is only a warning.
                    if (String.IsNullOrEmpty(item.Url.RawString))
                    {
                        string name = item.Title.RawString;
                        if (String.IsNullOrEmpty(item.Title.RawString))
                            name = "(no name)";
                        messages.Add(new ValidationMessageInfo(String.Format("List instance '{0}' has invalid URL.", name), false));
                    }
                    if (String.IsNullOrEmpty(item.TemplateType))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("List instance '{0}' has invalid template type.", item.Url.GetValue(null)), true));
                    }
                }
                else if (elem is PropSheetListTemplate)
                {
                    PropSheetListTemplate item = elem as PropSheetListTemplate;
                    if (String.IsNullOrEmpty(item.Name))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("List template '{0}' has invalid name.", item.Type.ToString()), false));
                    }
                    // A template name to copy from is required only for list templates added in
                    // this session.
                    if (String.IsNullOrEmpty(item.OriginalType.TemplateName) && item.ElementInfo.New)
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("List template '{0}' has invalid built-in template type to copy from.", item.Name.ToString()), false));
                    }

                }
                else if (elem is PropSheetModule)
                {
                    PropSheetModule item = elem as PropSheetModule;
                    // A module with an empty name blocks saving.
                    if (String.IsNullOrEmpty(item.Name))
                    {
                        messages.Add(new ValidationMessageInfo(String.Format("One module element has invalid name."), false));
                    }

                }



            }

            if (messages.Count > 0)
            {
                foreach (ValidationMessageInfo info in messages)
                {
                    if (noPrompt)
                    {
                        if (!info.CanContinue)
                            return false;
                        continue;
                    }
                    else
                    {
                        if (info.CanContinue)
                        {
                            DialogResult answer = MessageBox.Show(info.Message + " Do you want to continue?", "Validation error.", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            if (answer == System.Windows.Forms.DialogResult.Cancel)
                                return false;
                        }
                        else
                        {
                            MessageBox.Show(info.Message, "Validation error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds an activation dependency from the combo text, which is either "name:GUID" as listed
        /// or a bare GUID. When the ID belongs to a project feature, its folder name replaces the
        /// typed name. Other IDs are labeled "(feature not in project)". Text that is not a Guid,
        /// or an ID already listed, is refused with a message. The ID is added to the manager's
        /// ActivationDependencies at once.
        /// </summary>
        private void btnPageActivationDep_add_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(cboPageActivationDep_FeatureToAdd.Text))
                    return;

                string entered_text = cboPageActivationDep_FeatureToAdd.Text.Trim();
                string feature_id;
                string feature_name;
                // Split on ':': "Alpha:<guid>" gives the name "Alpha" and the ID. Text without ':'
                // is taken as the ID alone and stored upper case.
                string[] parts = entered_text.Split(new char[] { ':' });
                if (parts.Length > 1)
                {
                    feature_name = parts[0].Trim();
                    feature_id = parts[1].Trim().ToUpper();
                }
                else
                {
                    feature_name = "(feature not in project)";
                    feature_id = parts[0].Trim().ToUpper();
                }

                Guid id;
                try
                {
                    id = new Guid(feature_id);
                }
                catch
                {
                    string message = "The id is not in GUID format.";
                    MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (m_features_in_project.ContainsKey(id))
                    feature_name = m_features_in_project[id];

                // Duplicates are found by parsing the ID part of every listed entry as a Guid, so
                // differences in letter case do not matter.
                foreach (string entry in lstPageActivationDep_List.Items)
                {
                    string[] entry_parts = entry.Split(new char[] { ':' });
                    if (new Guid(entry_parts[1].Trim().ToUpper()) == id)
                    {
                        string message = "The id is already in the list.";
                        MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                lstPageActivationDep_List.Items.Add(feature_name + ":" + feature_id);
                m_feature_manager.ActivationDependencies.Add(id);
                cboPageActivationDep_FeatureToAdd.Text = string.Empty;
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Removes the selected dependency after Yes. The ID is parsed from the text after ':' and
        /// removed from the manager's list as well.
        /// </summary>
        private void btnPageActivationDep_delete_Click(object sender, EventArgs e)
        {
            try
            {
                string selected = lstPageActivationDep_List.SelectedItem as string;
                if (selected != null)
                {
                    string message = "Do you want to remove the feature '" + selected + "' from the activation dependencies list?";
                    System.Windows.Forms.DialogResult result = MessageBox.Show(message, "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        string[] parts = selected.Split(new char[] { ':' });
                        lstPageActivationDep_List.Items.RemoveAt(lstPageActivationDep_List.SelectedIndex);
                        m_feature_manager.ActivationDependencies.Remove(new Guid(parts[1].Trim().ToUpper()));
                    }
                }
            }
            catch (Exception ee)
            {
                DialogError.ShowError(ee, false);
            }
        }

        /// <summary>
        /// Disposes the designer component container, then the form itself.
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
        /// Designer layout code, which also wires the button click handlers. The other events are
        /// wired in the constructor and in Dialog_Load. The texts in the available-elements list
        /// must stay equal to the case labels in btnPageElements_AddFeatureElement_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.txtPageGeneral_DefaultResourceFile = new System.Windows.Forms.TextBox();
            this.btnPageGeneral_PickResource = new System.Windows.Forms.Button();
            this.lblPageGeneral_MainInfo = new System.Windows.Forms.Label();
            this.grdPageGeneral_MainInfo = new System.Windows.Forms.PropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.btnPageGeneral_DefaultResourceFileNew = new System.Windows.Forms.Button();
            this.btnPageGeneral_DefaultResourceFilePick = new System.Windows.Forms.Button();
            this.btnPageGeneral_GenerateID = new System.Windows.Forms.Button();
            this.txtFeatureID = new System.Windows.Forms.TextBox();
            this.lblFeatureID = new System.Windows.Forms.Label();
            this.tabPageElements = new System.Windows.Forms.TabPage();
            this.btnPageElements_ImportContentType = new System.Windows.Forms.Button();
            this.btnPageElements_PickResource = new System.Windows.Forms.Button();
            this.lblElementProperties = new System.Windows.Forms.Label();
            this.grdPageElements_Properties = new System.Windows.Forms.PropertyGrid();
            this.lblContainingElements = new System.Windows.Forms.Label();
            this.lblAvailableElements = new System.Windows.Forms.Label();
            this.btnPageElements_RemoveFeatureElement = new System.Windows.Forms.Button();
            this.btnPageElements_AddFeatureElement = new System.Windows.Forms.Button();
            this.lstPageElements_AvailableElements = new System.Windows.Forms.ListBox();
            this.lstPageElements_ContainingElements = new System.Windows.Forms.ListBox();
            this.tabActivationDeps = new System.Windows.Forms.TabPage();
            this.lblPageActivationDep_EnterFeatureID = new System.Windows.Forms.Label();
            this.lblPageActivationDep_CurrentDependencies = new System.Windows.Forms.Label();
            this.btnPageActivationDep_delete = new System.Windows.Forms.Button();
            this.btnPageActivationDep_add = new System.Windows.Forms.Button();
            this.lstPageActivationDep_List = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnResourceEditor = new System.Windows.Forms.Button();
            this.cboPageActivationDep_FeatureToAdd = new System.Windows.Forms.ComboBox();
            this.tabControl.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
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
            this.tabControl.Controls.Add(this.tabPageElements);
            this.tabControl.Controls.Add(this.tabActivationDeps);
            this.tabControl.Location = new System.Drawing.Point(12, 41);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(615, 383);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.txtPageGeneral_DefaultResourceFile);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_PickResource);
            this.tabPageGeneral.Controls.Add(this.lblPageGeneral_MainInfo);
            this.tabPageGeneral.Controls.Add(this.grdPageGeneral_MainInfo);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_DefaultResourceFileNew);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_DefaultResourceFilePick);
            this.tabPageGeneral.Controls.Add(this.btnPageGeneral_GenerateID);
            this.tabPageGeneral.Controls.Add(this.txtFeatureID);
            this.tabPageGeneral.Controls.Add(this.lblFeatureID);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(607, 357);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // txtPageGeneral_DefaultResourceFile
            // 
            this.txtPageGeneral_DefaultResourceFile.Location = new System.Drawing.Point(9, 27);
            this.txtPageGeneral_DefaultResourceFile.Name = "txtPageGeneral_DefaultResourceFile";
            this.txtPageGeneral_DefaultResourceFile.Size = new System.Drawing.Size(592, 20);
            this.txtPageGeneral_DefaultResourceFile.TabIndex = 3;
            // 
            // btnPageGeneral_PickResource
            // 
            this.btnPageGeneral_PickResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPageGeneral_PickResource.Location = new System.Drawing.Point(479, 327);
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
            this.lblPageGeneral_MainInfo.Location = new System.Drawing.Point(6, 153);
            this.lblPageGeneral_MainInfo.Name = "lblPageGeneral_MainInfo";
            this.lblPageGeneral_MainInfo.Size = new System.Drawing.Size(92, 13);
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
            this.grdPageGeneral_MainInfo.Location = new System.Drawing.Point(6, 169);
            this.grdPageGeneral_MainInfo.Name = "grdPageGeneral_MainInfo";
            this.grdPageGeneral_MainInfo.Size = new System.Drawing.Size(595, 152);
            this.grdPageGeneral_MainInfo.TabIndex = 10;
            this.grdPageGeneral_MainInfo.ToolbarVisible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Default resource file";
            // 
            // btnPageGeneral_DefaultResourceFileNew
            // 
            this.btnPageGeneral_DefaultResourceFileNew.Location = new System.Drawing.Point(57, 50);
            this.btnPageGeneral_DefaultResourceFileNew.Name = "btnPageGeneral_DefaultResourceFileNew";
            this.btnPageGeneral_DefaultResourceFileNew.Size = new System.Drawing.Size(46, 24);
            this.btnPageGeneral_DefaultResourceFileNew.TabIndex = 5;
            this.btnPageGeneral_DefaultResourceFileNew.Text = "New";
            this.btnPageGeneral_DefaultResourceFileNew.UseVisualStyleBackColor = true;
            this.btnPageGeneral_DefaultResourceFileNew.Click += new System.EventHandler(this.btnPageGeneral_DefaultResourceFileNew_Click);
            // 
            // btnPageGeneral_DefaultResourceFilePick
            // 
            this.btnPageGeneral_DefaultResourceFilePick.Location = new System.Drawing.Point(9, 50);
            this.btnPageGeneral_DefaultResourceFilePick.Name = "btnPageGeneral_DefaultResourceFilePick";
            this.btnPageGeneral_DefaultResourceFilePick.Size = new System.Drawing.Size(42, 24);
            this.btnPageGeneral_DefaultResourceFilePick.TabIndex = 4;
            this.btnPageGeneral_DefaultResourceFilePick.Text = "Pick";
            this.btnPageGeneral_DefaultResourceFilePick.UseVisualStyleBackColor = true;
            this.btnPageGeneral_DefaultResourceFilePick.Click += new System.EventHandler(this.btnPageGeneral_DefaultResourceFilePick_Click);
            // 
            // btnPageGeneral_GenerateID
            // 
            this.btnPageGeneral_GenerateID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPageGeneral_GenerateID.Location = new System.Drawing.Point(479, 128);
            this.btnPageGeneral_GenerateID.Name = "btnPageGeneral_GenerateID";
            this.btnPageGeneral_GenerateID.Size = new System.Drawing.Size(122, 24);
            this.btnPageGeneral_GenerateID.TabIndex = 8;
            this.btnPageGeneral_GenerateID.Text = "Generate feature ID";
            this.btnPageGeneral_GenerateID.UseVisualStyleBackColor = true;
            this.btnPageGeneral_GenerateID.Click += new System.EventHandler(this.btnPageGeneral_GenerateID_Click);
            // 
            // txtFeatureID
            // 
            this.txtFeatureID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFeatureID.Location = new System.Drawing.Point(9, 102);
            this.txtFeatureID.Name = "txtFeatureID";
            this.txtFeatureID.Size = new System.Drawing.Size(592, 20);
            this.txtFeatureID.TabIndex = 7;
            // 
            // lblFeatureID
            // 
            this.lblFeatureID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFeatureID.AutoSize = true;
            this.lblFeatureID.Location = new System.Drawing.Point(6, 86);
            this.lblFeatureID.Name = "lblFeatureID";
            this.lblFeatureID.Size = new System.Drawing.Size(57, 13);
            this.lblFeatureID.TabIndex = 6;
            this.lblFeatureID.Text = "Feature ID";
            // 
            // tabPageElements
            // 
            this.tabPageElements.Controls.Add(this.btnPageElements_ImportContentType);
            this.tabPageElements.Controls.Add(this.btnPageElements_PickResource);
            this.tabPageElements.Controls.Add(this.lblElementProperties);
            this.tabPageElements.Controls.Add(this.grdPageElements_Properties);
            this.tabPageElements.Controls.Add(this.lblContainingElements);
            this.tabPageElements.Controls.Add(this.lblAvailableElements);
            this.tabPageElements.Controls.Add(this.btnPageElements_RemoveFeatureElement);
            this.tabPageElements.Controls.Add(this.btnPageElements_AddFeatureElement);
            this.tabPageElements.Controls.Add(this.lstPageElements_AvailableElements);
            this.tabPageElements.Controls.Add(this.lstPageElements_ContainingElements);
            this.tabPageElements.Location = new System.Drawing.Point(4, 22);
            this.tabPageElements.Name = "tabPageElements";
            this.tabPageElements.Size = new System.Drawing.Size(607, 357);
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
            this.grdPageElements_Properties.Location = new System.Drawing.Point(4, 170);
            this.grdPageElements_Properties.Name = "grdPageElements_Properties";
            this.grdPageElements_Properties.Size = new System.Drawing.Size(591, 173);
            this.grdPageElements_Properties.TabIndex = 19;
            this.grdPageElements_Properties.ToolbarVisible = false;
            // 
            // lblContainingElements
            // 
            this.lblContainingElements.AutoSize = true;
            this.lblContainingElements.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContainingElements.Location = new System.Drawing.Point(197, 10);
            this.lblContainingElements.Name = "lblContainingElements";
            this.lblContainingElements.Size = new System.Drawing.Size(121, 13);
            this.lblContainingElements.TabIndex = 16;
            this.lblContainingElements.Text = "Containing elements";
            // 
            // lblAvailableElements
            // 
            this.lblAvailableElements.AutoSize = true;
            this.lblAvailableElements.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAvailableElements.Location = new System.Drawing.Point(4, 10);
            this.lblAvailableElements.Name = "lblAvailableElements";
            this.lblAvailableElements.Size = new System.Drawing.Size(113, 13);
            this.lblAvailableElements.TabIndex = 12;
            this.lblAvailableElements.Text = "Available elements";
            // 
            // btnPageElements_RemoveFeatureElement
            // 
            this.btnPageElements_RemoveFeatureElement.Location = new System.Drawing.Point(159, 79);
            this.btnPageElements_RemoveFeatureElement.Name = "btnPageElements_RemoveFeatureElement";
            this.btnPageElements_RemoveFeatureElement.Size = new System.Drawing.Size(35, 23);
            this.btnPageElements_RemoveFeatureElement.TabIndex = 15;
            this.btnPageElements_RemoveFeatureElement.Text = "<--";
            this.btnPageElements_RemoveFeatureElement.UseVisualStyleBackColor = true;
            this.btnPageElements_RemoveFeatureElement.Click += new System.EventHandler(this.btnPageElements_RemoveFeatureElement_Click);
            // 
            // btnPageElements_AddFeatureElement
            // 
            this.btnPageElements_AddFeatureElement.Location = new System.Drawing.Point(159, 50);
            this.btnPageElements_AddFeatureElement.Name = "btnPageElements_AddFeatureElement";
            this.btnPageElements_AddFeatureElement.Size = new System.Drawing.Size(35, 23);
            this.btnPageElements_AddFeatureElement.TabIndex = 14;
            this.btnPageElements_AddFeatureElement.Text = "-->";
            this.btnPageElements_AddFeatureElement.UseVisualStyleBackColor = true;
            this.btnPageElements_AddFeatureElement.Click += new System.EventHandler(this.btnPageElements_AddFeatureElement_Click);
            // 
            // lstPageElements_AvailableElements
            // 
            this.lstPageElements_AvailableElements.FormattingEnabled = true;
            this.lstPageElements_AvailableElements.Items.AddRange(new object[] {
            "Custom action",
            "Content type",
            "Field",
            "List instance",
            "List template",
            "Module",
            "Master page",
            "Web part"});
            this.lstPageElements_AvailableElements.Location = new System.Drawing.Point(4, 26);
            this.lstPageElements_AvailableElements.MinimumSize = new System.Drawing.Size(149, 82);
            this.lstPageElements_AvailableElements.Name = "lstPageElements_AvailableElements";
            this.lstPageElements_AvailableElements.Size = new System.Drawing.Size(149, 108);
            this.lstPageElements_AvailableElements.TabIndex = 13;
            // 
            // lstPageElements_ContainingElements
            // 
            this.lstPageElements_ContainingElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPageElements_ContainingElements.FormattingEnabled = true;
            this.lstPageElements_ContainingElements.Location = new System.Drawing.Point(200, 26);
            this.lstPageElements_ContainingElements.MinimumSize = new System.Drawing.Size(149, 82);
            this.lstPageElements_ContainingElements.Name = "lstPageElements_ContainingElements";
            this.lstPageElements_ContainingElements.Size = new System.Drawing.Size(395, 108);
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
            this.tabActivationDeps.Size = new System.Drawing.Size(607, 357);
            this.tabActivationDeps.TabIndex = 3;
            this.tabActivationDeps.Text = "Activation dependencies";
            this.tabActivationDeps.UseVisualStyleBackColor = true;
            // 
            // lblPageActivationDep_EnterFeatureID
            // 
            this.lblPageActivationDep_EnterFeatureID.AutoSize = true;
            this.lblPageActivationDep_EnterFeatureID.Location = new System.Drawing.Point(3, 13);
            this.lblPageActivationDep_EnterFeatureID.Name = "lblPageActivationDep_EnterFeatureID";
            this.lblPageActivationDep_EnterFeatureID.Size = new System.Drawing.Size(116, 13);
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
            this.lstPageActivationDep_List.ItemHeight = 18;
            this.lstPageActivationDep_List.Location = new System.Drawing.Point(3, 82);
            this.lstPageActivationDep_List.Name = "lstPageActivationDep_List";
            this.lstPageActivationDep_List.Size = new System.Drawing.Size(510, 238);
            this.lstPageActivationDep_List.TabIndex = 26;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(552, 430);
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
            this.btnCancel.Location = new System.Drawing.Point(12, 430);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnResourceEditor
            // 
            this.btnResourceEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnResourceEditor.Location = new System.Drawing.Point(512, 12);
            this.btnResourceEditor.Name = "btnResourceEditor";
            this.btnResourceEditor.Size = new System.Drawing.Size(115, 31);
            this.btnResourceEditor.TabIndex = 30;
            this.btnResourceEditor.Text = "Resource editor";
            this.btnResourceEditor.UseVisualStyleBackColor = true;
            this.btnResourceEditor.Click += new System.EventHandler(this.btnResourceEditor_Click);
            // 
            // cboPageActivationDep_FeatureToAdd
            // 
            this.cboPageActivationDep_FeatureToAdd.FormattingEnabled = true;
            this.cboPageActivationDep_FeatureToAdd.Location = new System.Drawing.Point(3, 29);
            this.cboPageActivationDep_FeatureToAdd.Name = "cboPageActivationDep_FeatureToAdd";
            this.cboPageActivationDep_FeatureToAdd.Size = new System.Drawing.Size(510, 21);
            this.cboPageActivationDep_FeatureToAdd.TabIndex = 28;
            this.cboPageActivationDep_FeatureToAdd.Sorted = true;
            this.cboPageActivationDep_FeatureToAdd.TabIndex = 23;
            this.cboPageActivationDep_FeatureToAdd.AutoCompleteMode = AutoCompleteMode.Append;
            this.cboPageActivationDep_FeatureToAdd.AutoCompleteSource = AutoCompleteSource.ListItems;
            // 
            // DialogFeatureEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(639, 465);
            this.Controls.Add(this.btnResourceEditor);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DialogFeatureEditor";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Feature editor";
            this.tabControl.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageElements.ResumeLayout(false);
            this.tabPageElements.PerformLayout();
            this.tabActivationDeps.ResumeLayout(false);
            this.tabActivationDeps.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// One validation finding: the text to show, and whether the user may continue despite it
        /// (true for a warning, false for a blocking error).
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
    }
}

/*
 * Lets the user browse and edit resx resource files, one culture at a time, and in pick mode build
 * a "$Resources:" reference from a chosen entry. A file can come from the feature folder's own
 * Resources folder or from the project's shared "12\Resources" folder, and "core" files are read
 * from the install path. Choosing a file fills the culture list through RefreshAvailableCultures.
 * Selecting a culture loads that resx into an XmlDataDocument bound to the grid through
 * RefreshGrid. SaveResourceFileChanges writes edits back through a temp file before every switch
 * of file or culture and on closing. The opened project item, m_res_file_opened, decides whether
 * the grid is editable and whether save, copy, delete and new-entry actions do anything; "core"
 * files leave it null and stay read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EnvDTE;
using VSLangProj;
using System.IO;
using System.Resources;
using System.Collections;
using System.Globalization;
using SPVisualDev.Services;
using System.Xml;

namespace SPVisualDev.VSAddin.Dialogs
{
    internal partial class DialogResourceEditor : Form
    {
        #region Private Variables

        /// <summary>
        /// Feature folder project item. Its child items, its Name and its ContainingProject are
        /// used to find both the local and the shared resource folders.
        /// </summary>
        ProjectItem m_feature_folder;
        /// <summary>
        /// Resource file passed in at construction, where "_Res" means the feature's own Resources
        /// folder. FormClosing compares it with the selected file to decide whether the returned
        /// reference can leave out the file name.
        /// </summary>
        string m_default_res_file;

        private const string C_NO_RESOURCE_FILE_TEXT = "(no resource file selected)";
        private const string C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT = "(no resource culture selected)";
        /// <summary>
        /// List index of the culture whose file is loaded in the grid, or -1 before the first load.
        /// SelectedIndexChanged uses it to skip a reload when the same item is selected again, and
        /// to restore the previous item after a load fails.
        /// </summary>
        private int m_last_selected_culture_index = -1;
        /// <summary>
        /// Holds the loaded resx as a DataSet. Its "data" table is the grid's source, and its row
        /// states tell SaveResourceFileChanges whether anything changed. RefreshGrid replaces it
        /// each time it loads a file.
        /// </summary>
        XmlDataDocument m_res_file_xml_doc = new XmlDataDocument();
        /// <summary>
        /// Project item of the resx shown in the grid, or null when nothing is loaded or the file
        /// came from the install path. When null, the grid is read-only and the save, copy, delete
        /// and new-entry actions return without acting.
        /// </summary>
        ProjectItem m_res_file_opened;

        #endregion

        #region Constructor

        /// <summary>
        /// A null ResourceName makes Load switch to view-only mode. Otherwise ResourceString
        /// receives the built reference when the dialog is closed with OK.
        /// </summary>
        public DialogResourceEditor(ProjectItem FeatureFolder, string DefaultResourceFile, string ResourceName)
        {
            InitializeComponent();
            m_feature_folder = FeatureFolder;
            m_default_res_file = DefaultResourceFile;
            // Assigned before the form loads, because Load reads it to choose view-only mode.
            this.ResourceString = ResourceName;
          // Hooked in the constructor so that it also fires on the first activation, not only on
          // later ones.
          this.Activated += new EventHandler(DialogResourceEditor_Activated);
        }        
        #endregion

        /// <summary>
        /// Moves focus to the culture list on every activation, so keyboard selection of a culture
        /// works at once.
        /// </summary>
        void DialogResourceEditor_Activated(object sender, EventArgs e)
        {
            
            try
            {
                //force gain focus, no window show in front issue.
                this.lvwAvailableCultures.Focus();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        /// <summary>
        /// The grid reloads only when the selection moves to a different culture. A selection
        /// change that passes through an empty selection raises this event with no selected index;
        /// the Count check ignores that state.
        /// </summary>
        void lvwAvailableCultures_SelectedIndexChanged(object sender, EventArgs e)
        {            
            try
            {
                if (lvwAvailableCultures.SelectedIndices.Count > 0)
                {           
                    if (this.m_last_selected_culture_index != lvwAvailableCultures.SelectedIndices[0])
                    {
                        // RefreshGrid first saves pending edits of the previous file. If that
                        // throws, the stored index is left unchanged, and the catch block selects
                        // the previous item again.
                        RefreshGrid();
                        m_last_selected_culture_index = lvwAvailableCultures.SelectedIndices[0];
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                // Bounds are checked because the list may have been rebuilt with fewer items since
                // the index was stored.
                if (this.lvwAvailableCultures.Items.Count > 0 && m_last_selected_culture_index >= 0 && m_last_selected_culture_index < this.lvwAvailableCultures.Items.Count)
                {
                    this.lvwAvailableCultures.Items[m_last_selected_culture_index].Selected = true;
                    this.lvwAvailableCultures.Focus();
                }
            }
        }

        #region Public Variables

        /// <summary>
        /// Name of the selected resource file. The setter also updates the top label, showing
        /// "_Res" in any letter case as the feature folder's Resources path and any other value as
        /// it stands. Because it writes to a label, it can only be set after InitializeComponent
        /// has run.
        /// </summary>
        public string SelectedResourceFile
        {
            get
            {
                return m_selected_resource_file;
            }
            set
            {
                // Case-insensitive comparison, so "_res" and "_RES" also count as the local
                // Resources file.
                if (string.Compare(value, "_Res",true)==0)
                {
                    lblSelectedResource.Text = "<Feature folder>\\Resources";
                }
                else
                {
                    lblSelectedResource.Text = value;
                }                
                m_selected_resource_file = value;                
            }
        }

        /// <summary>
        /// True when the selected file is "_Res" in any letter case, meaning the feature's local
        /// Resources folder rather than the shared "12\Resources" folder.
        /// </summary>
        private bool IsSelectedResourceFileLocal()
        {
            return string.Compare(m_selected_resource_file, "_Res",true) == 0;
        }


        /// <summary>
        /// Same test as above, applied to the default file passed to the constructor.
        /// </summary>
        private bool IsDefaultResourceFileLocal()
        {
            return string.Compare(m_default_res_file, "_Res", true) == 0;
        }


        private string m_selected_resource_file;

        /// <summary>
        /// On entry, holds the reference passed in, or null in view-only mode. On an OK close,
        /// FormClosing replaces it with a "$Resources:" string built from the selected grid row.
        /// </summary>
        public string ResourceString { get; set; }

        /// <summary>
        /// Runs after each binding of the grid. Of the columns the DataSet reads from the resx XML,
        /// only name, comment and value stay visible. The edit buttons and grid editing are then
        /// enabled only when a project item is open, so install-path files stay read-only.
        /// </summary>
        private void dgvGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                foreach (DataGridViewColumn dgv_col in dgvGridView.Columns)
                {
                    string col_name  = dgv_col.Name;
                    if ((col_name=="name")||(col_name=="comment")||(col_name=="value"))
                        dgv_col.Visible = true;
                    else
                        dgv_col.Visible = false;
                }

                if (this.m_res_file_opened != null)
                {
                    this.btnAddNewCulture.Enabled = true;
                    this.btnCopyTo.Enabled = true;
                    this.btnDeleteCulture.Enabled = true;
                    this.btnNewResourceEntry.Enabled = true;
                    this.dgvGridView.ReadOnly = false;
                    this.dgvGridView.AllowUserToAddRows = true;
                    this.dgvGridView.AllowUserToDeleteRows = true;
                }
                else
                {
                    this.btnAddNewCulture.Enabled = false;
                    this.btnCopyTo.Enabled = false;
                    this.btnDeleteCulture.Enabled = false;
                    this.btnNewResourceEntry.Enabled = false;
                    this.dgvGridView.ReadOnly = true;
                    this.dgvGridView.AllowUserToAddRows = false;
                    this.dgvGridView.AllowUserToDeleteRows = false;
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        /// <summary>
        /// In pick mode with OK, exactly one row must be chosen, and the reference is built from
        /// it. The method then tries to save changes however the dialog is closing. Setting
        /// e.Cancel keeps the dialog open.
        /// </summary>
        private void DialogResourceEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (DialogResult == DialogResult.OK && ResourceString != null)
                {
                    // Load turns on grid multi-select, so several rows can be selected at once.
                    if (this.dgvGridView.SelectedRows.Count > 1)
                    {
                        MessageBox.Show("You need to select one row only.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                    // A selected cell with no fully selected row counts as choosing that cell's
                    // row.
                    if (this.dgvGridView.SelectedRows.Count == 0 && this.dgvGridView.SelectedCells.Count>0)
                        this.dgvGridView.Rows[this.dgvGridView.SelectedCells[0].RowIndex].Selected = true;

                    if (this.dgvGridView.SelectedRows.Count == 1)
                    {
                        // A row with no bound DataRowView, as the grid's new-entry row has, is
                        // treated as an error that keeps the dialog open.
                        DataRowView ri = (DataRowView)this.dgvGridView.SelectedRows[0].DataBoundItem;
                        if (ri == null)
                        {
                            throw new Exception("No valid item selected.");
                        }
                        String entry_name = ri["name"] as string;                        

                        // Example: with default file "MyRes", a selection of "myres" and entry
                        // "Title", the result is "$Resources:Title;". With selected file "Other",
                        // it is "$Resources:Other,Title;".
                        if (string.Compare(SelectedResourceFile, m_default_res_file, true) == 0)
                        {
                            ResourceString = "$Resources:" + entry_name + ";";
                        }
                        else
                        {
                            ResourceString = "$Resources:" + SelectedResourceFile + "," + entry_name + ";";
                        }
                    }
                    else
                    {
                        MessageBox.Show("You need to select one row.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                }

                // A save failure is shown to the user. OK in that error dialog lets the form close
                // without saving; any other answer keeps it open.
                try
                {
                    this.SaveResourceFileChanges();
                }
                catch (Exception ex)
                {
                    if (DialogError.ShowError(ex, "Could not save resource file changes. Do you still want to exit?",true) != DialogResult.OK)
                    {
                        e.Cancel = true;
                        return;
                    }
                }



            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                e.Cancel = true;
            }



        }
        

        /// <summary>
        /// Writes the loaded "data" table back to the opened project item, but only if some row has
        /// a RowState other than Unchanged. The prompt can be skipped by the static Connect flag.
        /// Failures while writing reset that flag and are rethrown to the caller, which decides
        /// whether to continue.
        /// </summary>
        private  void SaveResourceFileChanges()
        {
            if (this.m_res_file_xml_doc.DataSet != null && this.m_res_file_opened != null)
            {
                // A resx with no data entries has no "data" table, so there is nothing to write.
                if (!this.m_res_file_xml_doc.DataSet.Tables.Contains("data")) return;                
                bool data_changed = false;
                foreach (DataRow dr in this.m_res_file_xml_doc.DataSet.Tables["data"].Rows)
                {
                    if (dr.RowState != DataRowState.Unchanged)
                    {
                        data_changed = true;
                        break;
                    }
                }

                if (data_changed)
                {
                    #region Prompt for save
                    if (!Connect.S_Resources_Dont_Ask_before_save)
                    {
                        using (DialogYesNoRepeatable yn = new DialogYesNoRepeatable())
                        {
                            yn.DialogMessage = "Save changes to resource file '" + this.m_res_file_opened.Name + "'?";
                            yn.DefaultButtonSelect = true;
                            yn.CheckBoxText = "If answering yes, resources will be saved as needed without asking in the future.";
                            DialogResult res = yn.ShowDialog();
                            // The flag becomes true only when the checkbox is ticked and the
                            // answer is Yes. Any answer other than Yes returns without writing, so
                            // the edits are lost once the caller loads another file.
                            Connect.S_Resources_Dont_Ask_before_save = yn.RepeatAction && (res == System.Windows.Forms.DialogResult.Yes);
                            if (res != System.Windows.Forms.DialogResult.Yes) return;
                        }
                    }
                    #endregion

                    try
                    {
                        // If the check-out fails, the method returns without writing and without
                        // an error.
                        if (!Common.CheckOutItemFromSCC(m_res_file_opened)) return;//Remember to check out file before modify.

                        //First generate a temp file then copy the file to not interupt others when file is being copied.
                        string temp_filename = System.IO.Path.GetTempFileName();
                        // The whole file is regenerated from the rows and written to a temp file
                        // first. The project file is touched only by the final copy.
                        try
                        {
                            using (StreamWriter temp_filewriter = new StreamWriter(temp_filename))
                            {
                                using (ResXResourceWriter resgen = new ResXResourceWriter(temp_filewriter))
                                {
                                    // Deleted rows are skipped. Each other row becomes a string
                                    // node built from its Name and Value columns, so no other
                                    // columns are written.
                                    foreach (System.Data.DataRow dr in this.m_res_file_xml_doc.DataSet.Tables["data"].Rows)
                                    {
                                        if (dr.RowState == DataRowState.Deleted) continue;
                                        // "as String" turns a DBNull value into null instead of
                                        // throwing.
                                        ResXDataNode resource_node = new ResXDataNode(dr["Name"].ToString(), dr["Value"] as String);
                                        // The comment is carried over only when the grid has a
                                        // column with this name.
                                        if (this.dgvGridView.Columns.Contains("Comment"))
                                            resource_node.Comment = dr["Comment"] as String;
                                        resgen.AddResource(resource_node);
                                    }
                                    resgen.Generate();
                                    resgen.Close();
                                }
                                temp_filewriter.Close();
                            }

                            // Overwrites the project file with the finished temp file in a single
                            // copy.
                            System.IO.File.Copy(temp_filename, Common.GetProjectItemPath(m_res_file_opened),true);
                        }
                        finally
                        {
                            // Errors while deleting the temp file are ignored so they do not hide
                            // the result of the copy.
                            try
                            {
                                if (System.IO.File.Exists(temp_filename))
                                    System.IO.File.Delete(temp_filename);
                            }
                            catch
                            {

                            }
                        }
                    }
                    catch
                    {
                        // Clears the flag so the next save asks again after a failed write.
                        Connect.S_Resources_Dont_Ask_before_save = false;
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Event wiring order matters here. SelectedIndexChanged is attached before
        /// RefreshAvailableCultures runs, so the initial selection it makes loads the grid at once.
        /// </summary>
        private void DialogResourceEditor_Load(object sender, EventArgs e)
        {
            dgvGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dgvGridView_DataBindingComplete);
            lvwAvailableCultures.SelectedIndexChanged += new EventHandler(lvwAvailableCultures_SelectedIndexChanged);
            lvwAvailableCultures.MultiSelect = false;
            lvwAvailableCultures.HideSelection = false;
            // Items are sorted with ListViewCultureComparer, as the designer sets ascending
            // sorting.
            lvwAvailableCultures.ListViewItemSorter = new ListViewCultureComparer();

            // Placeholders shown until a file and culture are loaded. The SelectedResourceFile
            // setter below overwrites the first one when a default file is given.
            this.lblSelectedResource.Text = C_NO_RESOURCE_FILE_TEXT;
            this.lblResourceFileName.Text = C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT;                

            if (!string.IsNullOrEmpty(this.m_default_res_file))
            {
                this.SelectedResourceFile = m_default_res_file;
                RefreshAvailableCultures();                
            }


            // With no reference to fill, the dialog only views and edits. OK is relabelled, and
            // cancel and new-entry are hidden.
            if (this.ResourceString == null) //view only
            {
                btnOK.Text = "OK";
                btnCancel.Visible = false;
                btnNewResourceEntry.Visible = false;
            }

            this.FormClosing += new FormClosingEventHandler(DialogResourceEditor_FormClosing);
            this.dgvGridView.CellValueChanged += new DataGridViewCellEventHandler(dgvGridView_CellValueChanged);
            this.dgvGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(dgvGridView_RowsRemoved);
            // Multi-select stays on, which is why FormClosing checks how many rows are selected.
            dgvGridView.MultiSelect = true;
        }

        void dgvGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            
            
            
        }

        void dgvGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
          
        }
        #endregion

        /// <summary>
        /// Finds and loads the resx for the selected culture. Names follow base + "." + culture +
        /// ".resx". For example, "_Res" with culture "de-DE" looks for "Resources.de-DE.resx" in
        /// the feature's Resources folder, and "Default" looks for "Resources.resx". "core" is read
        /// from the install path unless Connect.S_Client_Install is set, and leaves
        /// m_res_file_opened null.
        /// </summary>
        private void RefreshGrid()
        {
            if (lvwAvailableCultures.SelectedItems.Count == 0) return;
            string file_full_path = null;
            string culture = "";

            // The "Default" row has no culture suffix, so culture stays empty.
            if (lvwAvailableCultures.SelectedItems[0].SubItems[0].Text != "Default")
            {
                culture = "."+lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;
            }

            //Load res file single instance
            EnvDTE.ProjectItem resource_folder = null;

            ProjectItem resx_file = null;
            // Any resource name other than "core", in any letter case, is looked up among project
            // items.
            if (SelectedResourceFile.ToLower()!="core")
            {
                #region Get resource folder
                
                // Item() throws when a name is missing. The empty catch leaves the folder null,
                // which ends in the "no culture selected" state below.
                try
                {
                    if (IsSelectedResourceFileLocal())
                    {
                        resource_folder = this.m_feature_folder.ProjectItems.Item("Resources");
                        // A Resources item that is not a physical folder is ignored.
                        if (resource_folder.Kind != Constants.vsProjectItemKindPhysicalFolder)
                            resource_folder = null;
                    }
                    else
                    {
                        // Non-local files live in the "Resources" folder under the project's "12"
                        // item.
                        resource_folder = this.m_feature_folder.ContainingProject.ProjectItems.Item("12").ProjectItems.Item("Resources");
                    }
                }
                catch
                {

                }

                #endregion

                if (resource_folder != null)
                {                    
                    // A missing culture file leaves resx_file null, so no path is set.
                    try {
                        string filename = IsSelectedResourceFileLocal()?"Resources":SelectedResourceFile;
                        resx_file = resource_folder.ProjectItems.Item(filename + culture + ".resx"); 
                    } catch { }

                    if (resx_file !=null)
                    {
                        file_full_path = Common.GetProjectItemPath(resx_file);
                    }
                }
            }
            else if (!Connect.S_Client_Install) 
            {  
                //not set m_res_file_opened, read only
                file_full_path = SharePointLibrary.GetSharePointInstallPath() + "\\Resources\\core" + culture + ".resx";                
            }


            // Pending edits of the previous file are saved before m_res_file_opened and the
            // document are replaced. Any edit not saved here is discarded by the new document.
            if (!string.IsNullOrEmpty(file_full_path))
            {
                this.SaveResourceFileChanges();
                this.m_res_file_opened = resx_file;
                m_res_file_xml_doc = new XmlDataDocument();
                // Whitespace is kept when the XML is read into the document.
                m_res_file_xml_doc.PreserveWhitespace = true;
                m_res_file_xml_doc.DataSet.ReadXml(file_full_path);
                // Marks all loaded rows Unchanged, so only later edits in the grid make
                // SaveResourceFileChanges write.
                m_res_file_xml_doc.DataSet.AcceptChanges();
                if (m_res_file_xml_doc.DataSet.Tables.Contains("data"))
                {
                    // The Name key lets Rows.Find in btnNewResourceEntry_Click work. With
                    // EnforceConstraints on, it also rejects a duplicate name entered in the grid.
                    m_res_file_xml_doc.DataSet.Tables["data"].PrimaryKey = new DataColumn[] { m_res_file_xml_doc.DataSet.Tables["data"].Columns["Name"] };
                    m_res_file_xml_doc.DataSet.EnforceConstraints = true;
                    dgvGridView.DataSource = m_res_file_xml_doc.DataSet.DefaultViewManager;
                    dgvGridView.DataMember = "Data";
                }

                // Shows only the file name, for example "Resources.de-DE.resx".
                this.lblResourceFileName.Text = Path.GetFileName(file_full_path);
                
            }
            else
            {
                // No file was found, so the grid is unbound and nothing is treated as open.
                this.m_res_file_opened = null;
                dgvGridView.DataSource = null;                
                this.lblResourceFileName.Text = C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT;                
            }
        }

        /// <summary>
        /// Rebuilds the culture list for SelectedResourceFile and tries to keep the previous
        /// culture selected. Culture files are found by name as
        /// "&lt;base&gt;.&lt;culture&gt;.resx", and the text after the last dot is the culture. For
        /// example, "core.de-DE.resx" gives "de-DE" with its LCID from CultureInfo. A "Default" row
        /// with the invariant LCID is added for the base file. If nothing ends up selected, the
        /// first item is selected, which loads the grid.
        /// </summary>
        private void RefreshAvailableCultures()
        {

            string resource_file_name = this.SelectedResourceFile;
            // An empty selection returns before the list is cleared, so the old items stay.
            if (string.IsNullOrEmpty(resource_file_name)) return;//no resource file name
            string culture_selected = string.Empty;
            if (this.lvwAvailableCultures.SelectedItems.Count > 0)
                culture_selected = this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;


            // Clearing the items also clears the selection, so the previous culture was read
            // beforehand.
            lvwAvailableCultures.Items.Clear();

            


            // "core" is listed from the install path on disk. Every other name is listed from
            // project items.
            if (resource_file_name.ToLower() == "core" && !Connect.S_Client_Install)
            {
                #region Load Core Resources
                //Load from SetupPath, these are all read only files                
                string spv_setup_path = SharePointLibrary.GetSharePointInstallPath() + "\\Resources";
                if (System.IO.Directory.Exists(spv_setup_path))
                {
                    #region Core Resource Files!
                    string[] file_names = Directory.GetFiles(spv_setup_path);
                    foreach (string fn in file_names)
                    {
                        if (Path.GetExtension(fn).ToLower() != ".resx")
                            continue;
                        string file = Path.GetFileName(fn);
                        // The prefix includes a dot, so the base file itself and names that only
                        // share leading letters are not matched.
                        if (file.ToLower().StartsWith(resource_file_name.ToLower() + "."))
                        {
                            string name_without_ext = Path.GetFileNameWithoutExtension(file);

                            if (name_without_ext.LastIndexOf(".") == -1)//no culture 
                                continue;

                            // For example, "core.fr-FR" gives "fr-FR". A suffix that is not a
                            // culture name makes GetCultureInfo throw, and the rebuild stops with
                            // the list partly filled.
                            string culture_string = name_without_ext.Substring(name_without_ext.LastIndexOf(".") + 1);

                            string[] items = new string[3];
                            items[0] = culture_string;
                            items[1] = CultureInfo.GetCultureInfo(culture_string).LCID.ToString();
                            items[2] = name_without_ext;
                            ListViewItem lvi = new ListViewItem(items);
                            lvwAvailableCultures.Items.Add(lvi);
                        }
                    }
                    #endregion
                }
                #endregion
            }
            else
            {
                #region Get resource folder
                
                EnvDTE.ProjectItem resource_folder = null;
                try
                {
                    if (IsSelectedResourceFileLocal())
                    {
                        resource_folder = this.m_feature_folder.ProjectItems.Item("Resources");
                        if (resource_folder.Kind != Constants.vsProjectItemKindPhysicalFolder)
                            resource_folder = null;
                    }
                    else
                    {
                        resource_folder = this.m_feature_folder.ContainingProject.ProjectItems.Item("12").ProjectItems.Item("Resources");
                    }
                }
                catch
                {

                }

                #endregion

                #region Get files from feature resources folder
                bool feature_resource_found = false;
                if (resource_folder != null)
                {
                    // Culture files are listed only when the base file exists. Item() throws
                    // otherwise, and the flag stays false.
                    try { resource_folder.ProjectItems.Item((IsSelectedResourceFileLocal() ? "Resources.resx" : SelectedResourceFile + ".resx")); feature_resource_found = true; }
                    catch { feature_resource_found = false;}
                    if (feature_resource_found)
                    {

                        foreach (EnvDTE.ProjectItem pi in resource_folder.ProjectItems)
                        {
                            if (!pi.Name.ToLower().EndsWith(".resx"))
                                continue;

                            string file_b4 = IsSelectedResourceFileLocal() ? "Resources" : resource_file_name;
                            // Comparison is case-insensitive on both sides, so
                            // "Resources.DE-de.resx" also matches.
                            if (pi.Name.ToLower().StartsWith(file_b4.ToLower() + "."))
                            {
                                string name_without_ext = Path.GetFileNameWithoutExtension(pi.Name);

                                if (name_without_ext.LastIndexOf(".") == -1)//no culture 
                                    continue;

                                string culture_string = name_without_ext.Substring(name_without_ext.LastIndexOf(".") + 1);

                                string[] items = new string[3];
                                items[0] = culture_string;
                                items[1] = CultureInfo.GetCultureInfo(culture_string).LCID.ToString();
                                items[2] = name_without_ext;
                                ListViewItem lvi = new ListViewItem(items);
                                lvwAvailableCultures.Items.Add(lvi);
                            }
                        }
                    }
                }
                #endregion

                #region Clear Selection if no files found in resource folder
                // With no base file, the list stays empty and nothing is reselected. The setter
                // shows the placeholder text in the top label.
                if (!feature_resource_found)
                {
                    resource_file_name = null;
                    culture_selected = null;
                    SelectedResourceFile = C_NO_RESOURCE_FILE_TEXT;

                }
                #endregion
            }            

            #region Get Default file
            // Skipped when the base file was not found, because resource_file_name was set to null
            // above.
            if (!string.IsNullOrEmpty(resource_file_name))
            {
                string[] items = new string[3];
                items[0] = "Default";
                items[1] = CultureInfo.InvariantCulture.LCID.ToString();
                items[2] = IsSelectedResourceFileLocal() ? "Resources" : resource_file_name;

                ListViewItem lvi = new ListViewItem(items);
                lvwAvailableCultures.Items.Insert(0, lvi);
            }
            #endregion

            #region Set selected index
            // Restores the previous culture, ignoring letter case. Setting Selected raises
            // SelectedIndexChanged, which calls RefreshGrid.
            if (!string.IsNullOrEmpty(culture_selected))
            {
                foreach (ListViewItem li in this.lvwAvailableCultures.Items)
                {
                    if (string.Compare(li.SubItems[0].Text, culture_selected, true) == 0)
                    {
                        this.lvwAvailableCultures.Focus();                        
                        li.Selected = true;
                        break;
                    }
                }
            }
            // Falls back to the first item so a file is always loaded when the list has items.
            if (this.lvwAvailableCultures.SelectedItems.Count == 0 && this.lvwAvailableCultures.Items.Count>0)
            {
                this.lvwAvailableCultures.Focus();
                this.lvwAvailableCultures.Items[0].Selected = true;
            }
            #endregion
        }

        /// <summary>
        /// Saves first, and abandons the change if saving fails so the loaded edits are not lost.
        /// On OK in the picker, the culture list and grid are rebuilt for the new file.
        /// </summary>
        private void btnChangeResourceFile_Click(object sender, EventArgs e)
        {
            try
            {
                SaveResourceFileChanges();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                return;
            }


            try
            {
                using (DialogSelectResource diag = new DialogSelectResource(m_feature_folder, false, SelectedResourceFile))
                {
                    DialogResult res = diag.ShowDialog(this);
                    if (res == DialogResult.OK && !string.IsNullOrEmpty(diag.ResourceFileName))
                    {
                        this.SelectedResourceFile = diag.ResourceFileName;
                        RefreshAvailableCultures();
                        // The rebuilt list may select the same index as before, and then
                        // SelectedIndexChanged skips the reload. The explicit RefreshGrid call
                        // makes sure the new file is shown.
                        dgvGridView.DataSource = null;
                        RefreshGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        /// <summary>
        /// Same flow as Change, but the picker is opened with its create flag set to true.
        /// </summary>
        private void btnNewResourceFile_Click(object sender, EventArgs e)
        {
            try
            {
                SaveResourceFileChanges();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                return;
            }

            try
            {
                using (DialogSelectResource diag = new DialogSelectResource(m_feature_folder, true, SelectedResourceFile))
                {
                    DialogResult res = diag.ShowDialog(this);
                    if (res == DialogResult.OK && !string.IsNullOrEmpty(diag.ResourceFileName))
                    {
                        this.SelectedResourceFile = diag.ResourceFileName;
                        RefreshAvailableCultures();
                        RefreshGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        /// <summary>
        /// Adds an entry with an empty value, keyed by the key parsed from ResourceString, to the
        /// loaded file, then selects its row. For non-local files, the key gets the filtered
        /// feature folder name and "_" in front; for example, key "Title" becomes "&lt;filtered
        /// name&gt;_Title". An existing key only produces a warning.
        /// </summary>
        private void btnNewResourceEntry_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.m_res_file_xml_doc.DataSet != null && this.m_res_file_opened != null)
                {
                    if (!this.m_res_file_xml_doc.DataSet.Tables.Contains("data")) return;                
                    if (ResourceHelper.IsResourceString(this.ResourceString))
                    {
                        string res_key = ResourceHelper.ParseResourceKeyFromRawString(this.ResourceString);
                        if (string.Compare(this.SelectedResourceFile, "_Res", true) != 0)
                            res_key = Common.FilterIllegalCharsInFileName(this.m_feature_folder.Name) + "_" + res_key;
                        if (!string.IsNullOrEmpty(res_key))
                        {
                            // Find relies on the Name primary key set in RefreshGrid.
                            DataRow dr = m_res_file_xml_doc.DataSet.Tables["data"].Rows.Find(res_key);
                            if (dr == null)
                            {
                                // The name and value columns are set by name, as a resx schema
                                // may put value and comment first. The value starts empty.
                                DataRow new_row = m_res_file_xml_doc.DataSet.Tables["data"].NewRow();
                                new_row["name"] = res_key;
                                new_row["value"] = "";
                                // The new row's state is Added, so the next save detects the
                                // change and writes it.
                                m_res_file_xml_doc.DataSet.Tables["data"].Rows.Add(new_row);
                                this.dgvGridView.ClearSelection();
                                foreach (DataGridViewRow r in this.dgvGridView.Rows)
                                {
                                    // Searches the grid rows for the new key so the user sees and
                                    // can pick it right away.
                                    if (r.Cells["name"].Value.ToString() == res_key)
                                    {
                                        r.Selected = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("There is already a default entry.", "Error",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }

        }

        /// <summary>
        /// Saves the current file, then offers every culture. It rejects one already listed,
        /// creates the culture file, fills it with the default file's keys, rebuilds the list and
        /// selects the new culture.
        /// </summary>
        private void btnAddNewCulture_Click(object sender, EventArgs e)
        {
            #region Save old culture file
            try
            {
                SaveResourceFileChanges();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                return;
            }
            #endregion

            #region Add new culture logic
            try
            {
                CultureInfo[] available_cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                List<CultureInfo> remaining_cultures = new List<CultureInfo>(available_cultures);
                using (DialogResourceNewCulture diag = new DialogResourceNewCulture(remaining_cultures))
                {
                    diag.InfoLabel = "Add new culture for " + this.SelectedResourceFile;

                    DialogResult res = diag.ShowDialog(this);
                    if (res == DialogResult.OK)
                    {
                        foreach (ListViewItem li in lvwAvailableCultures.Items)
                        {
                            // The check ignores letter case, so "de-de" matches a listed "de-DE".
                            if (string.Compare(li.SubItems[0].Text, diag.SelectedCulture, true) == 0)
                            {
                                MessageBox.Show("The selected culture is already in the collection.", "Error",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                        }

                        this.NewResourceCulture(diag.SelectedCulture);
                        // An empty source culture means the base file. The new file receives its
                        // keys with empty values.
                        this.CopyResourceFile(string.Empty, diag.SelectedCulture);
                        this.RefreshAvailableCultures();
                        this.SelectCulture(diag.SelectedCulture);

                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
            #endregion
        }        

        #region Copy File from one culture to another

        /// <summary>
        /// Copies the keys of the open file into another culture's file. Targets are all listed
        /// cultures except "Default" and the currently selected one.
        /// </summary>
        private void btnCopyTo_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.m_res_file_opened == null) { 
                    MessageBox.Show("No resource file to copy from.", "Error",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                    return; 
                }
            

                List<CultureInfo> available_cultures = new List<CultureInfo>();
                foreach (ListViewItem li in lvwAvailableCultures.Items)
                {
                    if ((li.SubItems[0].Text == "Default") ||(li.Selected)) continue;
                    available_cultures.Add(new CultureInfo(li.SubItems[0].Text));
                }

                // No target remains when the list holds only "Default" and the selected culture.
                if (available_cultures.Count == 0)
                {
                    MessageBox.Show("No available cultures to copy to. Copy to the default file is not supported either.", "Error",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                    return; 
                }

                #region Prompt for DB Chagned
                try
                {
                    this.SaveResourceFileChanges();
                }
                catch (Exception ex)
                {
                    DialogError.ShowError(ex);
                    return;
                }

                #endregion

                    
                using (DialogResourceNewCulture diag_cores = new DialogResourceNewCulture(available_cultures))
                {
                    diag_cores.InfoLabel = "Copy "+this.m_res_file_opened.Name +" to";
                    diag_cores.AcceptButtonText = "OK";
                    DialogResult res = diag_cores.ShowDialog(this);
                    if (res == DialogResult.OK)
                    {
                        #region Find Duplicate and prompt
                        ListViewItem selected_to_culture = null;
                        foreach (ListViewItem li in lvwAvailableCultures.Items)
                        {
                            if (string.Compare(li.SubItems[0].Text,diag_cores.SelectedCulture, true) == 0)
                            {
                                selected_to_culture = li;
                                break;
                            }
                        }

                        // Gives "" for the "Default" row and the culture name otherwise. It is
                        // read before RefreshAvailableCultures changes the selection.
                        string from_culture = GetSelectedCulture();


                        // No list item matches the chosen culture, so the file is first created if
                        // the user agrees.
                        if (selected_to_culture == null)
                        {
                            if (System.Windows.Forms.MessageBox.
                                Show("The selected culture for this resource is not yet created. Do you want to create one now?", "Prompt",
                                  System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                                  == DialogResult.Yes)
                            {
                                this.NewResourceCulture(diag_cores.SelectedCulture);
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            // An empty source culture is shown as "(default)" in the confirmation.
                            string from_culture_display_string = from_culture;
                            if (string.IsNullOrEmpty(from_culture_display_string)) from_culture_display_string = "(default)";
                            if (System.Windows.Forms.MessageBox.
                                Show("All resource keys in "+diag_cores.SelectedCulture+" will be deleted and copied from "+from_culture_display_string+". Do you want to continue?", "Prompt",
                                  System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                                  != DialogResult.Yes)
                            {
                                return;
                            }                        

                        }
                        


                        #endregion
                        #region Copy
                        // The destination file is overwritten with the source's keys, each with an
                        // empty value.
                        CopyResourceFile(from_culture, diag_cores.SelectedCulture);
                        #endregion
                        #region Refresh and restore culture selection
                        this.RefreshAvailableCultures();
                        #endregion

                        #region Select culture
                        this.SelectCulture(diag_cores.SelectedCulture);
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
                // Rebuilds the list after a failure so it matches the files that now exist.
                try
                {
                    this.RefreshAvailableCultures();
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns "" for the "Default" row, the culture name for other rows, and null when nothing
        /// is selected. btnDeleteCulture_Click relies on "" and null being different.
        /// </summary>
        private string GetSelectedCulture()
        {
            if (this.lvwAvailableCultures.SelectedItems.Count > 0)
            {
                if (lvwAvailableCultures.SelectedItems[0].SubItems[0].Text == "Default")
                    return string.Empty;
                else
                    return lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Selects the matching item only when the list already has a selection.
        /// RefreshAvailableCultures leaves one whenever items exist. MultiSelect is off, so the new
        /// item replaces the old one.
        /// </summary>
        private void SelectCulture(string Culture)
        {
            if (this.lvwAvailableCultures.SelectedItems.Count > 0)
            {
                foreach (ListViewItem li in this.lvwAvailableCultures.Items)
                {
                    if (string.Compare(li.SubItems[0].Text, Culture, true) == 0)
                    {
                        li.Selected = true;
                        this.lvwAvailableCultures.Focus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For the local file, the feature folder is passed as well. For shared files, null is
        /// passed in its place.
        /// </summary>
        private void NewResourceCulture(string CultureString)
        {
            if (IsSelectedResourceFileLocal())
            {
                Common.AddNewCulture("Resources", CultureString, m_feature_folder.ContainingProject, m_feature_folder);
            }
            else
            {
                Common.AddNewCulture(SelectedResourceFile, CultureString, m_feature_folder.ContainingProject, null);
            }
        }

        /// <summary>
        /// Rewrites the destination culture file with every key of the source file, each with an
        /// empty value, so source values and comments are not copied. For example, local with
        /// source "" and destination "de-DE": it reads "Resources.resx" from the folder holding
        /// "Resources.de-DE.resx" and overwrites the latter. The destination must already exist.
        /// </summary>
        private void CopyResourceFile(string SourceCulture, string DestinationCulture)
        {
            ProjectItem dest_item = null;

            string source_file = IsSelectedResourceFileLocal() ? "Resources" : SelectedResourceFile;
            if (!string.IsNullOrEmpty(SourceCulture)) source_file = source_file + "." + SourceCulture;
            source_file = source_file + ".resx";

            string dest_file = IsSelectedResourceFileLocal() ? "Resources" : SelectedResourceFile;
            if (!string.IsNullOrEmpty(DestinationCulture)) dest_file = dest_file + "." + DestinationCulture;
            dest_file = dest_file + ".resx"; 
            EnvDTE.ProjectItem res_folder;
            if (this.IsSelectedResourceFileLocal())
            {
                // The local folder path is built from the feature folder's Name under
                // "12\TEMPLATE\Features".
                res_folder = Common.CreateProjectItemPath(m_feature_folder.ContainingProject, "12\\TEMPLATE\\Features\\"+m_feature_folder.Name+"\\Resources");
                
                try
                {
                    dest_item = res_folder.ProjectItems.Item(dest_file);
                }
                catch
                {
                    throw new Exception("The destination resource file could not be found."); 
                }

            }
            else
            {
                res_folder = Common.CreateProjectItemPath(m_feature_folder.ContainingProject, "12\\Resources");
                
                try
                {
                    dest_item = res_folder.ProjectItems.Item(dest_file);
                }
                catch
                {
                    throw new Exception("The destination resource file could not be found."); 
                }

            }

            if (dest_item != null)
            {
                // If the check-out fails, the method returns without writing.
                if (!Common.CheckOutItemFromSCC(dest_item)) return;

                string dest_file_fullpath = Common.GetProjectItemPath(dest_item);

                string temp_filename = System.IO.Path.GetTempFileName();
                try
                {
                    using (StreamWriter temp_filewriter = new StreamWriter(temp_filename))
                    {
                        using (ResXResourceWriter resgen = new ResXResourceWriter(temp_filewriter))
                        {

                            // The source file is opened on disk in the destination file's
                            // directory, not through project items.
                            using (ResXResourceReader reader = new ResXResourceReader(Path.GetDirectoryName(dest_file_fullpath) + "\\" + source_file))
                            {
                                // Reading data nodes avoids turning stored values into objects;
                                // only the keys are used.
                                reader.UseResXDataNodes = true;
                                foreach (DictionaryEntry r in reader)
                                {
                                    string emptyString = string.Empty;
                                    ResXDataNode node = new ResXDataNode(r.Key.ToString(), emptyString);
                                    resgen.AddResource(node);
                                }
                                reader.Close();
                            }
                            resgen.Close();
                        }
                        temp_filewriter.Close();
                    }
                    // Replaces the destination in one copy after the temp file is complete.
                    System.IO.File.Copy(temp_filename, dest_file_fullpath, true);
                }
                finally
                {
                    try
                    {
                        if (System.IO.File.Exists(temp_filename))
                            System.IO.File.Delete(temp_filename);
                    }
                    catch
                    {

                    }
                }
                
            }
            else
            {
                throw new Exception("The destination resource file could not be found."); 
            }
        }

        #endregion

        /// <summary>
        /// Deletes the open culture's file after confirmation and refuses to delete the default
        /// file. Unsaved edits to the deleted file are not saved.
        /// </summary>
        private void btnDeleteCulture_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.m_res_file_opened != null)
                {
                    string selected_culture = this.GetSelectedCulture();
                    string msg;
                    // Only "" means the "Default" row. A null result, with no selection, goes on
                    // to the delete prompt.
                    if (selected_culture == string.Empty)
                    {
                        msg = "You can not delete the default resource file from this editor.";
                        System.Windows.Forms.MessageBox.
                            Show(msg, "Prompt",
                              System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                    else
                    {
                        msg = "Do you want to delete the resource file named '"+this.m_res_file_opened.Name+"'?";
                    }

                    // Cancel is the default button, so pressing Enter does not delete.
                    if (!(System.Windows.Forms.MessageBox.
                           Show(msg, "Prompt",
                             System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                             == DialogResult.OK))
                        return;

                    m_res_file_opened.Delete();
                    // Cleared before the rebuild so no later save targets the deleted item.
                    this.m_res_file_opened = null;
                    // With the selection cleared, RefreshAvailableCultures has no culture to
                    // restore and selects the first item.
                    this.lvwAvailableCultures.SelectedItems.Clear();
                    this.lblResourceFileName.Text = string.Empty;
                    RefreshAvailableCultures();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

    }

    
}

/*
 * Shows the cultures of one resx resource set, loads the chosen culture's file into a grid, and
 * writes edits back to the project file. Load picks the default resource file and fills the
 * culture list; selecting a culture runs RefreshGrid, which first saves pending edits of the
 * previous file, then reads the new one into a DataSet bound to the grid. m_res_file_xml_doc and
 * m_res_file_opened are the shared state, and most actions call SaveResourceFileChanges before
 * replacing them so unsaved rows are offered for saving first. Closing with OK can turn the
 * selected row into a "$Resources:" string held in ResourceString.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Web.UI;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using System.Resources;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using SPVisualDev.VSAddin.Dialogs;

namespace SPVisualDev
{
	/// <summary>
	/// Modal editor for one resource set. "_Res" names the feature-local set, "core" the set under
	/// the SharePoint install path, and any other name a shared file under the project's
	/// "12\Resources" folder.
	/// </summary>
	internal class DialogResourceEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Placeholder text for the selected-resource label; RefreshAvailableCultures also assigns
		/// it to SelectedResourceFile when the default file is missing.
		/// </summary>
		const string C_NO_RESOURCE_FILE_TEXT = "(no resource file selected)";
		/// <summary>
		/// Placeholder for the file-name label when no culture file is loaded.
		/// </summary>
		const string C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT = "(no resource culture selected)";

		#region Private Member Variables

		/// <summary>
		/// Feature folder item, used to find the local "Resources" subfolder, the feature name and
		/// the containing project.
		/// </summary>
		private ProjectItem m_feature_folder;
		/// <summary>
		/// Resource file the dialog opens with; compared case-insensitively with the selection on
		/// close to decide whether the file name goes into the resource string.
		/// </summary>
		private string m_default_res_file;
		/// <summary>
		/// "_Res", "core" or a shared file root name without culture or extension.
		/// </summary>
		private string m_selected_resource_file;
		/// <summary>
		/// Null means edit-only mode (see Load); otherwise the dialog is in selection mode and the
		/// value is replaced on OK.
		/// </summary>
		private string m_resource_string;

		#endregion

		#region Resource File State

		/// <summary>
		/// Holds the currently loaded resx as a DataSet; a new document is created on every load.
		/// </summary>
		XmlDataDocument m_res_file_xml_doc = new XmlDataDocument();
		/// <summary>
		/// Project item of the loaded file. It stays null for core files, which are read from
		/// outside the project, so the grid is read-only and nothing is saved for them.
		/// </summary>
		ProjectItem m_res_file_opened = null;

		#endregion

		#region Constructors

		/// <summary>
		/// The first selection of a culture happens in Load, not here, because the list view is
		/// filled only once the form loads.
		/// </summary>
		public DialogResourceEditor(ProjectItem FeatureFolder, string DefaultResourceFile, string ResourceName)
		{
			InitializeComponent();
			this.m_feature_folder = FeatureFolder;
			this.m_default_res_file = DefaultResourceFile;
			this.ResourceString = ResourceName;

			// Each time the form becomes active, focus moves back to the culture list.
			this.Activated +=new EventHandler(DialogResourceEditor_Activated);
		}

		private void DialogResourceEditor_Activated(object sender, EventArgs e)
		{
			try
			{
				lvwAvailableCultures.Focus();
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}

		#endregion

		#region Private Members

		private void lvwAvailableCultures_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// SelectedIndexChanged also fires when the old item is deselected, leaving zero
				// selected; that case is skipped so the grid is not reloaded twice.
				if (lvwAvailableCultures.SelectedIndices.Count > 0)
				{
					RefreshGrid();
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}

		#endregion

		#region Accessors

		public string SelectedResourceFile
		{
			get { return this.m_selected_resource_file; }
			set
			{
				// The comparison ignores case, so "_res" is also shown as the feature-local label.
				if (string.Compare(value, "_Res", true) == 0)
				{
					this.lblSelectedResource.Text = "<Feature local>";
				}
				else
				{
					this.lblSelectedResource.Text = value;
				}

				this.m_selected_resource_file = value;
			}
		}

		/// <summary>
		/// True when the selection is the feature-local set, case-insensitive.
		/// </summary>
		private bool IsSelectedResourceFileLocal()
		{
			return (string.Compare(m_selected_resource_file, "_Res", true) == 0);
		}

		private bool IsDefaultResourceFileLocal()
		{
			return (string.Compare(m_default_res_file, "_Res", true) == 0);
		}

		public string ResourceString
		{
			get { return this.m_resource_string; }
			set { this.m_resource_string = value; }
		}

		#endregion

		#region Methods

		#region Event handlers

		/// <summary>
		/// Runs after every rebind of the grid and sets which columns and commands are available
		/// for the newly loaded file.
		/// </summary>
		private void dgvGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			try
			{
				string col_name;
				// Only the name, comment and value columns stay visible; every other column of the
				// data table is hidden.
				foreach (DataGridViewColumn col in this.dgvGridView.Columns)
				{
					col_name = col.Name;
					if (col_name == "name" || col_name == "comment" || col_name == "value")
						col.Visible = true;
					else
						col.Visible = false;
				}

				// Editing commands and row editing are enabled only when the loaded file is a
				// project item, so files from the SharePoint install stay read-only.
				if (this.m_res_file_opened != null)
				{
					btnAddNewCulture.Enabled = true;
					btnCopyTo.Enabled = true;
					btnDeleteCulture.Enabled = true;
					btnNewResourceEntry.Enabled = true;

					dgvGridView.ReadOnly = false;
					dgvGridView.AllowUserToAddRows = true;
					dgvGridView.AllowUserToDeleteRows = true;
				}
				else
				{
					btnAddNewCulture.Enabled = false;
					btnCopyTo.Enabled = false;
					btnDeleteCulture.Enabled = false;
					btnNewResourceEntry.Enabled = false;

					dgvGridView.ReadOnly = true;
					dgvGridView.AllowUserToAddRows = false;
					dgvGridView.AllowUserToDeleteRows = false;
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}

		private void DialogResourceEditor_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				#region Update ResourceKey
				// The key is composed only in selection mode and only when closing with OK; Cancel
				// or edit-only mode go straight to saving.
				if (this.DialogResult == DialogResult.OK && this.ResourceString != null)
				{
					if (this.dgvGridView.SelectedRows.Count > 1)
					{
						MessageBox.Show("You need to select one row only.", "Error",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Cancel = true;
						return;
					}

					// If the user clicked a single cell instead of a row header, that cell's row
					// is selected so it counts as the chosen row.
					if (this.dgvGridView.SelectedRows.Count == 0 && this.dgvGridView.SelectedCells.Count > 0)
						this.dgvGridView.Rows[this.dgvGridView.SelectedCells[0].RowIndex].Selected = true;

					if (this.dgvGridView.SelectedRows.Count == 1)
					{
						DataRowView drv = (DataRowView)dgvGridView.SelectedRows[0].DataBoundItem;
						if (drv == null)
						{
							throw new Exception("No valid item selected.");
						}
						string resourceKey = drv["name"] as string;
						// Example: key "Title" with selected "_Res" and default "_Res" gives
						// "$Resources:Title;"; with selected "core" it gives
						// "$Resources:core,Title;".
						if (string.Compare(this.SelectedResourceFile, this.m_default_res_file, true) == 0)
						{
							this.ResourceString = "$Resources:" +
								resourceKey + ";";
						}
						else
						{
							this.ResourceString = "$Resources:" +
								this.SelectedResourceFile + "," +
								resourceKey + ";";
						}
					}
					else
					{
						// Reached when neither a row nor a cell is selected; cancelling keeps the
						// dialog open.
						MessageBox.Show("You need to select one row.", "Error",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Cancel = true;
						return;
					}
				}
				#endregion

				// Runs on every close path, so edits are also offered for saving when the dialog
				// is cancelled.
				SaveResourceFileChanges();
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
				// Any failure while composing the key or saving keeps the dialog open.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Writes the grid's rows back to the loaded project file when any row changed since it was
		/// loaded. It returns silently when nothing is loaded, no data table exists, the user
		/// declines, or the file cannot be checked out.
		/// </summary>
		private void SaveResourceFileChanges()
		{
			if (m_res_file_xml_doc.DataSet != null && m_res_file_opened != null)
			{
				if (!m_res_file_xml_doc.DataSet.Tables.Contains("data"))
					return;

				bool dirty = false;
				DataRow dr;
				// RefreshGrid calls AcceptChanges after loading, so any row not Unchanged here is
				// an added, edited or deleted row.
				foreach (object o in m_res_file_xml_doc.DataSet.Tables["data"].Rows)
				{
					dr = o as DataRow;
					if (dr.RowState != DataRowState.Unchanged)
					{
						dirty = true;
						break;
					}
				}

				if (dirty)
				{
					#region Ask confirm to save grid changes
					// The flag lives on Connect, so the choice is shared beyond this dialog
					// instance.
					if (!Connect.S_Resources_Dont_Ask_before_save)
					{
						using (DialogYesNoRepeatable dlg = new DialogYesNoRepeatable())
						{
							dlg.DialogMessage = "Save changes to resource file '" + this.m_res_file_opened.Name + "'?";
							dlg.DefaultButtonSelect = true;
							dlg.CheckBoxText = "If answering yes, resources will be saved as needed without asking in the future.";
							DialogResult dr2 = dlg.ShowDialog();
							// The prompt is suppressed later only if the box was ticked and the
							// answer was Yes; ticking it and answering No does not set the flag.
							Connect.S_Resources_Dont_Ask_before_save = dlg.RepeatAction && (dr2 == DialogResult.Yes);
							if (dr2 != DialogResult.Yes) return;
						}
					}
					#endregion

					// Writing stops if the source-control checkout fails, leaving the file
					// untouched.
					if (!Common.CheckOutItemFromSCC(m_res_file_opened))
						return;

					// The resx is generated into a temp file first and copied over the project
					// file only after generation completes.
					string TempFile = Path.GetTempFileName();
					try
					{
						using (StreamWriter sw = new StreamWriter(TempFile))
						using (ResXResourceWriter rw = new ResXResourceWriter(sw))
						{
							foreach (object o in m_res_file_xml_doc.DataSet.Tables["data"].Rows)
							{
								dr = o as DataRow;
								// Deleted rows are skipped because the current values of a deleted
								// DataRow cannot be read.
								if (dr.RowState == DataRowState.Deleted)
									continue;

								// Each row becomes a string node from its Name and Value columns.
								ResXDataNode rn = new ResXDataNode(dr["Name"].ToString(), dr["Value"] as string);
								// A comment is written only when the grid has a Comment column,
								// since a resx without comments produces no such column.
								if (this.dgvGridView.Columns.Contains("Comment"))
									rn.Comment = dr["Comment"] as string;
								rw.AddResource(rn);
							}
							rw.Generate();
							rw.Close();
							sw.Close();
						}

						// Copying with overwrite set replaces the existing project file in place.
						File.Copy(TempFile, Common.GetProjectItemPath(this.m_res_file_opened), true);
					}
					finally
					{
						// A failed temp-file delete is ignored so it cannot hide the result of the
						// save.
						try
						{
							if (File.Exists(TempFile)) File.Delete(TempFile);
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// Wires the events and selects the default resource file. FormClosing is hooked here
		/// rather than in the designer code.
		/// </summary>
		private void DialogResourceEditor_Load(object sender, EventArgs e)
		{
			this.dgvGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dgvGridView_DataBindingComplete);
			this.lvwAvailableCultures.SelectedIndexChanged += new EventHandler(lvwAvailableCultures_SelectedIndexChanged);
			// Single selection keeps GetSelectedCulture and SelectCulture working on one item;
			// HideSelection false keeps it visible while the grid has focus.
			this.lvwAvailableCultures.MultiSelect = false;
			this.lvwAvailableCultures.HideSelection = false;
			this.lvwAvailableCultures.ListViewItemSorter = new ListViewCultureComparer();

			this.lblSelectedResource.Text = C_NO_RESOURCE_FILE_TEXT;
			this.lblResourceFileName.Text = C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT;

			// With no default, the culture list stays empty until the user picks a file with
			// Change or New.
			if (!string.IsNullOrEmpty(this.m_default_res_file))
			{
				this.SelectedResourceFile = this.m_default_res_file;
				// Filling the list selects an item, which fires SelectedIndexChanged and loads the
				// grid.
				RefreshAvailableCultures();
			}

			// Edit-only mode: OK only closes, and the cancel and add-default-entry buttons are
			// hidden because no key is returned.
			if (this.ResourceString == null)
			{
				btnOK.Text = "OK";
				btnCancel.Visible = false;
				btnNewResourceEntry.Visible = false;
			}

			this.FormClosing += new FormClosingEventHandler(DialogResourceEditor_FormClosing);

			this.dgvGridView.CellValueChanged += new DataGridViewCellEventHandler(dgvGridView_CellValueChanged);
			this.dgvGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(dgvGridView_RowsRemoved);

			this.dgvGridView.MultiSelect = true;
		}

		private void dgvGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
		}

		private void dgvGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// Finds the file for the selected resource set and culture, saves pending edits of the
		/// previous file, and binds the new file's data table to the grid. If no file is found, the
		/// grid is cleared and made read-only.
		/// </summary>
		private void RefreshGrid()
		{
			// If no culture is selected, just return. We can't do this anyway.
			if (this.lvwAvailableCultures.SelectedItems.Count == 0) return;

			string res_file_path = null;
			string culture = "";
			// The "Default" item maps to no culture suffix; "de-DE" becomes ".de-DE".
			if (this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text != "Default")
			{
				culture = "." + this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;
			}

			ProjectItem res_file = null;
			// The "core" set (any case) is read from the SharePoint install directory, not from
			// the project.
			if (SelectedResourceFile.ToLower() != "core")
			{
				ProjectItem res_folder = null;
				#region Get project folder:
				try
				{
					// The local set lives in the feature folder's "Resources" subfolder, which
					// must be a physical folder; shared sets live in the project's "12\Resources"
					// folder.
					if (IsSelectedResourceFileLocal())
					{
						res_folder = this.m_feature_folder.ProjectItems.Item("Resources");
						if (res_folder.Kind != EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
							res_folder = null;
					}
					else
					{
						res_folder = this.m_feature_folder.ContainingProject.ProjectItems.Item("12")
							.ProjectItems.Item("Resources");
					}
				}
				catch
				{
				}
				#endregion

				if (res_folder != null)
				{
					#region Get Resource File:
					try
					{
						// Example: shared root "MyRes" with culture ".fr-FR" looks for
						// "MyRes.fr-FR.resx"; the local set with Default looks for
						// "Resources.resx".
						string root = IsSelectedResourceFileLocal() ? "Resources" : SelectedResourceFile;
						res_file = res_folder.ProjectItems.Item(root + culture + ".resx");
					}
					catch
					{
					}
					#endregion

					if (res_file != null)
					{
						res_file_path = Common.GetProjectItemPath(res_file);
					}
				}
			}
			else
			{
				// Example: core with culture ".de-DE" reads "<install
				// path>\Resources\core.de-DE.resx".
				res_file_path = Common.GetSharePointInstallPath() + "\\Resources\\core" + culture + ".resx";
			}


			if (!string.IsNullOrEmpty(res_file_path))
			{
				#region Load resource file into Grid:
				// Must run before m_res_file_opened and the document are replaced, because saving
				// writes to the file still held there.
				SaveResourceFileChanges();
				this.m_res_file_opened = res_file;
				this.m_res_file_xml_doc = new XmlDataDocument();
				this.m_res_file_xml_doc.PreserveWhitespace = true;
				XmlReaderSettings reader_settings = new XmlReaderSettings();
				// DTDs are prohibited and no resolver is set, so reading the resx fetches no
				// external entities.
				reader_settings.DtdProcessing = DtdProcessing.Prohibit;
				reader_settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(res_file_path, reader_settings))
				{
					this.m_res_file_xml_doc.DataSet.ReadXml(reader);
				}
				// Marks every loaded row Unchanged, so the dirty check in SaveResourceFileChanges
				// sees only the user's edits.
				this.m_res_file_xml_doc.DataSet.AcceptChanges();
				if (this.m_res_file_xml_doc.DataSet.Tables.Contains("data"))
				{
					// A primary key on Name lets btnNewResourceEntry use Rows.Find; with
					// constraints enforced, adding a row with a duplicate name throws.
					this.m_res_file_xml_doc.DataSet.Tables["data"].PrimaryKey =
						new DataColumn[] { this.m_res_file_xml_doc.DataSet.Tables["data"].Columns["Name"] };
					this.m_res_file_xml_doc.DataSet.EnforceConstraints = true;

					// The grid binds through the view manager to the "data" table, one grid row
					// per resx data element.
					dgvGridView.DataSource = m_res_file_xml_doc.DataSet.DefaultViewManager;
					dgvGridView.DataMember = "Data";
				}
				this.lblResourceFileName.Text = Path.GetFileName(res_file_path);
				#endregion
			}
			else
			{
				// No file found: the old binding is dropped and m_res_file_opened is cleared, so
				// DataBindingComplete disables editing.
				this.m_res_file_opened = null;
				this.dgvGridView.DataSource = null;

				this.lblResourceFileName.Text = C_NO_RESOURCE_FILE_CULTURE_SELECTED_TEXT;
			}
		}

		/// <summary>
		/// Rebuilds the culture list for the selected resource set and restores the previous
		/// selection if that culture still exists. Each culture row holds the culture name, its
		/// LCID and the file name without extension.
		/// </summary>
		private void RefreshAvailableCultures()
		{
			string root_name = this.SelectedResourceFile;
			if (string.IsNullOrEmpty(root_name)) return;

			string last_selected_culture = string.Empty;
			// Remembered before Clear, which removes the selection.
			if (this.lvwAvailableCultures.SelectedItems.Count > 0)
				last_selected_culture = this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;

			this.lvwAvailableCultures.Items.Clear();

			// For core, cultures come from files in the install Resources directory named
			// "core.<culture>.resx".
			if (root_name.ToLower() == "core")
			{
				string core_dir = Common.GetSharePointInstallPath() + "\\Resources";
				if (Directory.Exists(core_dir))
				{
					foreach (string file_path in Directory.GetFiles(core_dir))
					{
						if (Path.GetExtension(file_path).ToLower() != ".resx")
							continue;

						string file_name = Path.GetFileName(file_path);
						if (file_name.ToLower().StartsWith(root_name.ToLower() + "."))
						{
							string file_name_wo_ext = Path.GetFileNameWithoutExtension(file_name);
							// A name without a dot has no culture part and is skipped.
							if (file_name_wo_ext.LastIndexOf(".") == -1)
								continue;
							// Example: "core.de-DE" yields "de-DE". GetCultureInfo throws for a
							// name that is not a known culture, which aborts the rebuild.
							string culture = file_name_wo_ext.Substring(file_name_wo_ext.LastIndexOf(".") + 1);
							string[] col_values = new string[] {
								culture, 
								System.Globalization.CultureInfo.GetCultureInfo(culture).LCID.ToString(),
								file_name_wo_ext
							};
							ListViewItem lvi = new ListViewItem(col_values);
							this.lvwAvailableCultures.Items.Add(lvi);
						}
					}
				}
			}
			else
			{
				#region Get project folder:
				ProjectItem res_folder = null;
				try
				{
					if (IsSelectedResourceFileLocal())
					{
						res_folder = this.m_feature_folder.ProjectItems.Item("Resources");
						if (res_folder.Kind != EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
							res_folder = null;
					}
					else
					{
						res_folder = this.m_feature_folder.ContainingProject.ProjectItems.Item("12")
							.ProjectItems.Item("Resources");
					}
				}
				catch
				{
				}
				#endregion

				// Culture files are listed only if the default file exists; otherwise the
				// selection is reset below.
				bool default_res_file_found = false;
				if (res_folder != null)
				{
					#region Get Default Resource File:
					try
					{
						ProjectItem def_res_file = res_folder.ProjectItems.Item(IsSelectedResourceFileLocal()
							? "Resources.resx"
							: SelectedResourceFile + ".resx"
							);
						default_res_file_found = true;
					}
					catch
					{
						default_res_file_found = false;
					}
					#endregion

					#region Get other Resource Files:
					if (default_res_file_found)
					{
						IEnumerator e = res_folder.ProjectItems.GetEnumerator();
						while (e.MoveNext())
						{
							ProjectItem pi = e.Current as ProjectItem;
							if (!pi.Name.ToLower().EndsWith(".resx"))
								continue;

							string root_lower_case = IsSelectedResourceFileLocal()
								? "Resources"
								: root_name;
							// The prefix check ignores case, so "myres.fr-FR.resx" matches root
							// "MyRes".
							if (!pi.Name.ToLower().StartsWith(root_lower_case.ToLower() + "."))
								continue;

							string name_wo_ext = Path.GetFileNameWithoutExtension(pi.Name);
							if (name_wo_ext.LastIndexOf(".") == -1)
								continue;

							string culture = name_wo_ext.Substring(name_wo_ext.LastIndexOf(".") + 1);

							string[] col_values = new string[] {
								culture, 
								System.Globalization.CultureInfo.GetCultureInfo(culture).LCID.ToString(),
								name_wo_ext
							};

							ListViewItem lvi = new ListViewItem(col_values);
							this.lvwAvailableCultures.Items.Add(lvi);
						}
					}
					#endregion
				}

				// Without a default file, clearing root_name and last_selected_culture stops the
				// Default row from being added and nothing is reselected.
				if (!default_res_file_found)
				{
					root_name = null;
					last_selected_culture = null;

					this.SelectedResourceFile = C_NO_RESOURCE_FILE_TEXT;
				}
			}

			#region Create default resource string:
			// The Default row uses the invariant culture's LCID and the root name, or "Resources"
			// for the local set.
			if (!string.IsNullOrEmpty(root_name))
			{
				string[] default_culture_values = new string[] { 
					"Default", 
					System.Globalization.CultureInfo.InvariantCulture.LCID.ToString(),
					IsSelectedResourceFileLocal()
						? "Resources"
						: root_name
				};
				ListViewItem default_lvi = new ListViewItem(default_culture_values);
				this.lvwAvailableCultures.Items.Insert(0, default_lvi);
			}

			// Selecting an item fires SelectedIndexChanged, which reloads the grid for that
			// culture.
			if (!string.IsNullOrEmpty(last_selected_culture))
			{
				IEnumerator e = this.lvwAvailableCultures.Items.GetEnumerator();
				while (e.MoveNext())
				{
					ListViewItem lvi = e.Current as ListViewItem;
					if (string.Compare(lvi.SubItems[0].Text, last_selected_culture, true) == 0)
					{
						this.lvwAvailableCultures.Focus();
						lvi.Selected = true;
						break;
					}
				}
			}

			// Falls back to the first item when the previous culture is gone or nothing was
			// selected.
			if (this.lvwAvailableCultures.SelectedItems.Count == 0 && this.lvwAvailableCultures.Items.Count > 0)
			{
				this.lvwAvailableCultures.Focus();
				this.lvwAvailableCultures.Items[0].Selected = true;
			}
			#endregion
		}

		/// <summary>
		/// Saves pending edits, lets the user pick an existing resource file (false argument), then
		/// rebuilds the list and grid.
		/// </summary>
		private void btnChangeResourceFile_Click(object sender, EventArgs e)
		{
			try
			{
				SaveResourceFileChanges();
				using (DialogSelectResource dlg = new DialogSelectResource(this.m_feature_folder, false,
					this.SelectedResourceFile))
				{
					DialogResult dr = dlg.ShowDialog(this);
					if (dr == DialogResult.OK && !string.IsNullOrEmpty(dlg.ResourceFileName))
					{
						this.SelectedResourceFile = dlg.ResourceFileName;
						RefreshAvailableCultures();
						// Clearing the binding ensures the old file's rows are not left showing if
						// no culture ends up selected, since RefreshGrid then returns early.
						this.dgvGridView.DataSource = null;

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
		/// Same flow as Change, but the selection dialog is opened with true as its second
		/// argument.
		/// </summary>
		private void btnNewResourceFile_Click(object sender, EventArgs e)
		{
			try
			{
				SaveResourceFileChanges();
				using (DialogSelectResource dlg = new DialogSelectResource(this.m_feature_folder, true,
					this.SelectedResourceFile))
				{
					DialogResult dr = dlg.ShowDialog(this);
					if (dr == DialogResult.OK && !string.IsNullOrEmpty(dlg.ResourceFileName))
					{
						this.SelectedResourceFile = dlg.ResourceFileName;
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
		/// Adds a row for the key parsed from ResourceString to the loaded file, unless a row with
		/// that key already exists.
		/// </summary>
		private void btnNewResourceEntry_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_res_file_xml_doc.DataSet != null && this.m_res_file_opened != null)
				{
					if (!m_res_file_xml_doc.DataSet.Tables.Contains("data"))
						return;

					if (ResourceHelper.IsResourceString(this.ResourceString))
					{
						string resource_key = ResourceHelper.ParseResourceKeyFromRawString(this.ResourceString);
						// For files other than the feature-local set, the key gets the filtered
						// feature folder name and "_" as a prefix; folder "MyFeature" with key
						// "Title" gives "MyFeature_Title" if the filter leaves the name unchanged.
						if (string.Compare(SelectedResourceFile, "_Res", true) != 0)
							resource_key = Common.FilterIllegalCharsInFileName(m_feature_folder.Name) + "_" + resource_key;

						if (!string.IsNullOrEmpty(resource_key))
						{
							// Find relies on the Name primary key set in RefreshGrid.
							DataRow dr = m_res_file_xml_doc.DataSet.Tables["data"].Rows.Find(resource_key);
							if (dr == null)
							{
								// The key and an empty value are set by column name, as a resx schema
								// may put value and comment first.
								DataRow new_row = m_res_file_xml_doc.DataSet.Tables["data"].NewRow();
								new_row["name"] = resource_key;
								new_row["value"] = "";
								m_res_file_xml_doc.DataSet.Tables["data"].Rows.Add(new_row);
								try
								{
									this.dgvGridView.ClearSelection();
									// The last displayed row is the grid's new-row placeholder, so
									// the row above it is selected; any index error is swallowed.
									int i = this.dgvGridView.Rows.GetLastRow(DataGridViewElementStates.Displayed) - 1;
									this.dgvGridView.Rows[i].Selected = true;
								}
								catch { }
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
		/// Saves pending edits, asks for a culture from all known cultures, and creates its file.
		/// The new file gets the default file's keys with empty values.
		/// </summary>
		private void btnAddNewCulture_Click(object sender, EventArgs e)
		{
			try
			{
				SaveResourceFileChanges();

				CultureInfo[] ci_all = CultureInfo.GetCultures(CultureTypes.AllCultures);
				List<CultureInfo> cultures = new List<CultureInfo>(ci_all);

				using (DialogResourceNewCulture new_culture = new DialogResourceNewCulture(cultures))
				{
					new_culture.InfoLabel = "Add new culture for " + this.SelectedResourceFile;
					DialogResult dr = new_culture.ShowDialog(this);
					if (dr == DialogResult.OK)
					{
						// Cultures already in the list are rejected, ignoring case.
						foreach (ListViewItem lvi in lvwAvailableCultures.Items)
						{
							if (string.Compare(lvi.SubItems[0].Text, new_culture.SelectedCulture, true) == 0)
							{
								MessageBox.Show("The selected culture is already in the collection.", "Error",
									MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							}
						}

						NewResourceCulture(new_culture.SelectedCulture);
						// An empty source culture means the default file is the source of the
						// keys.
						CopyResourceFile(string.Empty, new_culture.SelectedCulture);
						RefreshAvailableCultures();

						SelectCulture(new_culture.SelectedCulture);
					}
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}

			
		}

		/// <summary>
		/// Replaces a culture file's keys with the currently loaded culture's keys, creating the
		/// target file first if it does not exist yet.
		/// </summary>
		private void btnCopyTo_Click(object sender, EventArgs e)
		{
			try
			{
				if (this.m_res_file_opened == null)
				{
					MessageBox.Show("No resource file to copy from.", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				List<CultureInfo> cultures = new List<CultureInfo>();
				foreach(object o in lvwAvailableCultures.Items)
				{
					ListViewItem lvi = o as ListViewItem;
					// The Default file and the currently selected culture are not offered as
					// targets.
					if(lvi.SubItems[0].Text == "Default" || lvi.Selected)
						continue;
					cultures.Add(new CultureInfo(lvi.SubItems[0].Text));
				}

				if (cultures.Count == 0)
				{
					MessageBox.Show("No available cultures to copy to. Copy to the default file is not supported either.", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				SaveResourceFileChanges();
				using (DialogResourceNewCulture new_culture = new DialogResourceNewCulture(cultures))
				{
					new_culture.InfoLabel = "Copy " + this.m_res_file_opened.Name + " to";
					new_culture.AcceptButtonText = "OK";
					DialogResult dr = new_culture.ShowDialog(this);
					if (dr == DialogResult.OK)
					{
						ListViewItem sel_lvi = null;
						foreach (object o in lvwAvailableCultures.Items)
						{
							ListViewItem lvi = o as ListViewItem;
							if (string.Compare(lvi.SubItems[0].Text, new_culture.SelectedCulture, true) == 0)
							{
								sel_lvi = lvi;
								break;
							}
						}

						// Empty when the Default item is selected, so CopyResourceFile reads the
						// default file.
						string source_culture = GetSelectedCulture();
						if (sel_lvi == null)
						{
							#region Create new culture
							if (MessageBox.Show(
								"The selected culture for this resource is not yet created. Do you want to create one now?",
								"Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
							{
								return;
							}
							else
							{
								NewResourceCulture(new_culture.SelectedCulture);
							}
							#endregion
						}
						else
						{
							#region Confirm override
							string source_culture_string = source_culture;
							if (string.IsNullOrEmpty(source_culture_string))
								source_culture_string = "(default)";
							if (MessageBox.Show("All resource keys in " + new_culture.SelectedCulture +
								" will be deleted and copied from " + source_culture_string +
								". Do you want to continue?",
								"Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
							{
								return;
							}
							#endregion
						}

						CopyResourceFile(source_culture, new_culture.SelectedCulture);
						RefreshAvailableCultures();
						SelectCulture(new_culture.SelectedCulture);
					}
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
				// The list is rebuilt after a failure because the target file may already have
				// been created.
				try
				{
					RefreshAvailableCultures();
				}
				catch { }
			}
		}

		/// <summary>
		/// Returns the empty string for Default, the culture name otherwise, and null when nothing
		/// is selected.
		/// </summary>
		private string GetSelectedCulture()
		{
			if (this.lvwAvailableCultures.SelectedItems.Count > 0)
			{
				if (this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text == "Default")
					return string.Empty;
				else
					return this.lvwAvailableCultures.SelectedItems[0].SubItems[0].Text;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Acts only if an item is already selected; with MultiSelect off, selecting the match
		/// deselects it and reloads the grid.
		/// </summary>
		private void SelectCulture(string Culture)
		{
			if (this.lvwAvailableCultures.SelectedItems.Count > 0)
			{
				foreach (ListViewItem lvi in this.lvwAvailableCultures.Items)
				{
					if (string.Compare(lvi.SubItems[0].Text, Culture, true) == 0)
					{
						lvi.Selected = true;
						this.lvwAvailableCultures.Focus();
						break;
					}
				}
			}
		}

		/// <summary>
		/// The local set passes "Resources" and the feature folder; a shared set passes its root
		/// name and null.
		/// </summary>
		private void NewResourceCulture(string CultureString)
		{
			if (IsSelectedResourceFileLocal())
			{
				Common.AddNewCulture("Resources", CultureString,
					m_feature_folder.ContainingProject, m_feature_folder);
			}
			else
			{
				Common.AddNewCulture(SelectedResourceFile, CultureString, m_feature_folder.ContainingProject, null);
			}
		}

		/// <summary>
		/// Overwrites the destination culture file with every key of the source file, each with an
		/// empty value. Example: local set with source "" and destination "fr-FR" reads
		/// "Resources.resx" and writes "Resources.fr-FR.resx" under
		/// "12\TEMPLATE\Features\&lt;feature&gt;\Resources".
		/// </summary>
		private void CopyResourceFile(string SourceCulture, string DestinationCulture)
		{
			ProjectItem DestinationResFile = null;
			string SourceResFileName;
			if (IsSelectedResourceFileLocal())
			{
				SourceResFileName = "Resources";
				if (!string.IsNullOrEmpty(SourceCulture)) SourceResFileName = "Resources." + SourceCulture;
				SourceResFileName = SourceResFileName + ".resx";

				string DestinationResFileName = "Resources";
				if (!string.IsNullOrEmpty(DestinationCulture)) DestinationResFileName = "Resources." + DestinationCulture;
				DestinationResFileName = DestinationResFileName + ".resx";

				#region Get path
				// Example: a feature folder named "Feat" resolves to
				// "12\TEMPLATE\Features\Feat\Resources" in the containing project.
				ProjectItem ResourcesDirectory = Common.CreateProjectItemPath(m_feature_folder.ContainingProject,
					"12\\TEMPLATE\\Features\\" + m_feature_folder.Name + "\\Resources");
				try
				{
					DestinationResFile = ResourcesDirectory.ProjectItems.Item(DestinationResFileName);
				}
				catch
				{
					throw new Exception("The destination resource file could not be found.");
				}
				#endregion
			}
			else
			{
				SourceResFileName = this.SelectedResourceFile;
				if (!string.IsNullOrEmpty(SourceCulture)) SourceResFileName = SourceResFileName + "." + SourceCulture;
				SourceResFileName = SourceResFileName + ".resx";

				string DestinationResFileName = this.SelectedResourceFile;
				if (!string.IsNullOrEmpty(DestinationCulture)) DestinationResFileName = DestinationResFileName + "." + DestinationCulture;
				DestinationResFileName = DestinationResFileName + ".resx";

				#region Get path
				ProjectItem ResourcesDirectory = Common.CreateProjectItemPath(m_feature_folder.ContainingProject,
					"12\\Resources");
				try
				{
					DestinationResFile = ResourcesDirectory.ProjectItems.Item(DestinationResFileName);
				}
				catch
				{
					throw new Exception("The destination resource file could not be found.");
				}
				#endregion
			}

			if (DestinationResFile != null)
			{
				if (!Common.CheckOutItemFromSCC(DestinationResFile)) return;

				string DestResFilePath = Common.GetProjectItemPath(DestinationResFile);

				// Write new destination resource file with resource keys from source file but empty.
				string TempFile = Path.GetTempFileName();
				try
				{
					using (StreamWriter sw = new StreamWriter(TempFile))
					using (ResXResourceWriter rw = new ResXResourceWriter(sw))
					{
						// The source file is read from the destination's directory, so both must
						// sit in the same folder.
						using (ResXResourceReader rr = new ResXResourceReader(Path.GetDirectoryName(DestResFilePath) + "\\" + SourceResFileName))
						{
							rr.UseResXDataNodes = true;
							foreach (DictionaryEntry de in rr)
							{
								// Values are emptied and comments are not copied; only the keys
								// carry over.
								string val = string.Empty;
								ResXDataNode rn = new ResXDataNode(de.Key.ToString(), val);
								rw.AddResource(rn);
							}
							rr.Close();
						}
						rw.Close();
						sw.Close();
					}

					File.Copy(TempFile, DestResFilePath, true);
				}
				finally
				{
					try
					{
						if (File.Exists(TempFile)) File.Delete(TempFile);
					}
					catch { }
				}
			}
			else
			{
				throw new Exception("The destination resource file could not be found.");
			}
		}

		/// <summary>
		/// Deletes the selected culture file from the project after confirmation; the default file
		/// is refused.
		/// </summary>
		private void btnDeleteCulture_Click(object sender, EventArgs e)
		{
			try
			{
				if (this.m_res_file_opened != null)
				{
					string culture = GetSelectedCulture();
					string message;

					// Only the empty string means Default; with no selection (null) the flow
					// continues to the prompt.
					if (culture == string.Empty)
					{
						message = "You can not delete the default resource file from this editor.";
						MessageBox.Show(message, "Prompt",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					else
					{
						message = "Do you want to delete the resource file named '" + this.m_res_file_opened.Name + "'?";
					}

					if (MessageBox.Show(message, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button2) != DialogResult.OK) return;

					this.m_res_file_opened.Delete();
					// Cleared before the refresh so the reselection's SaveResourceFileChanges does
					// not try to write to the deleted item.
					this.m_res_file_opened = null;
					lvwAvailableCultures.SelectedItems.Clear();
					this.lblResourceFileName.Text = string.Empty;
					RefreshAvailableCultures();
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}

		#endregion

		#endregion

		#region Designer

		/// <summary>
		/// Container disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView dgvGridView;
		private System.Windows.Forms.Label lblResourceFileName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnNewResourceFile;
		private System.Windows.Forms.ListView lvwAvailableCultures;
		private System.Windows.Forms.ColumnHeader Culture;
		private System.Windows.Forms.ColumnHeader FileName;
		private System.Windows.Forms.ColumnHeader LCID;
		private System.Windows.Forms.Label lblAvailableCultures;
		private System.Windows.Forms.Button btnAddNewCulture;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblSelectedResourceTitle;
		private System.Windows.Forms.Label lblSelectedResource;
		private System.Windows.Forms.Button btnChangeResourceFile;
		private System.Windows.Forms.Button btnNewResourceEntry;
		private System.Windows.Forms.Label lblSelectedResourcenadCulture;
		private System.Windows.Forms.Button btnCopyTo;
		private System.Windows.Forms.Button btnDeleteCulture;

		/// <summary>
		/// Disposes the designer container along with the form.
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
		/// Builds the controls. btnOK carries DialogResult.OK, so clicking it closes the form and
		/// runs FormClosing with that result; the culture list's three columns match the three
		/// strings each list item holds.
		/// </summary>
		private void InitializeComponent()
		{
			this.dgvGridView = new System.Windows.Forms.DataGridView();
			this.lblResourceFileName = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnNewResourceFile = new System.Windows.Forms.Button();
			this.lvwAvailableCultures = new System.Windows.Forms.ListView();
			this.Culture = new System.Windows.Forms.ColumnHeader();
			this.LCID = new System.Windows.Forms.ColumnHeader();
			this.FileName = new System.Windows.Forms.ColumnHeader();
			this.lblAvailableCultures = new System.Windows.Forms.Label();
			this.btnAddNewCulture = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblSelectedResourceTitle = new System.Windows.Forms.Label();
			this.lblSelectedResource = new System.Windows.Forms.Label();
			this.btnChangeResourceFile = new System.Windows.Forms.Button();
			this.btnNewResourceEntry = new System.Windows.Forms.Button();
			this.lblSelectedResourcenadCulture = new System.Windows.Forms.Label();
			this.btnCopyTo = new System.Windows.Forms.Button();
			this.btnDeleteCulture = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgvGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvGridView
			// 
			this.dgvGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvGridView.Location = new System.Drawing.Point(12, 270);
			this.dgvGridView.Name = "dgvGridView";
			this.dgvGridView.Size = new System.Drawing.Size(656, 243);
			this.dgvGridView.TabIndex = 0;
			// 
			// lblResourceFileName
			// 
			this.lblResourceFileName.AutoSize = true;
			this.lblResourceFileName.Location = new System.Drawing.Point(9, 250);
			this.lblResourceFileName.Name = "lblResourceFileName";
			this.lblResourceFileName.Size = new System.Drawing.Size(99, 13);
			this.lblResourceFileName.TabIndex = 5;
			this.lblResourceFileName.Text = "(resource file name)";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(593, 521);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "Select";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnNewResourceFile
			// 
			this.btnNewResourceFile.Location = new System.Drawing.Point(126, 45);
			this.btnNewResourceFile.Name = "btnNewResourceFile";
			this.btnNewResourceFile.Size = new System.Drawing.Size(108, 23);
			this.btnNewResourceFile.TabIndex = 8;
			this.btnNewResourceFile.Text = "New resource file";
			this.btnNewResourceFile.UseVisualStyleBackColor = true;
			this.btnNewResourceFile.Click += new System.EventHandler(this.btnNewResourceFile_Click);
			// 
			// lvwAvailableCultures
			// 
			this.lvwAvailableCultures.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.Culture,
				this.LCID,
				this.FileName});
			this.lvwAvailableCultures.FullRowSelect = true;
			this.lvwAvailableCultures.GridLines = true;
			this.lvwAvailableCultures.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvwAvailableCultures.Location = new System.Drawing.Point(12, 96);
			this.lvwAvailableCultures.MultiSelect = false;
			this.lvwAvailableCultures.Name = "lvwAvailableCultures";
			this.lvwAvailableCultures.ShowGroups = false;
			this.lvwAvailableCultures.Size = new System.Drawing.Size(656, 106);
			this.lvwAvailableCultures.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvwAvailableCultures.TabIndex = 10;
			this.lvwAvailableCultures.UseCompatibleStateImageBehavior = false;
			this.lvwAvailableCultures.View = System.Windows.Forms.View.Details;
			// 
			// Culture
			// 
			this.Culture.Text = "Culture";
			// 
			// LCID
			// 
			this.LCID.Text = "LCID";
			// 
			// FileName
			// 
			this.FileName.Text = "File name";
			this.FileName.Width = 531;
			// 
			// lblAvailableCultures
			// 
			this.lblAvailableCultures.AutoSize = true;
			this.lblAvailableCultures.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAvailableCultures.Location = new System.Drawing.Point(13, 80);
			this.lblAvailableCultures.Name = "lblAvailableCultures";
			this.lblAvailableCultures.Size = new System.Drawing.Size(108, 13);
			this.lblAvailableCultures.TabIndex = 11;
			this.lblAvailableCultures.Text = "Available cultures";
			// 
			// btnAddNewCulture
			// 
			this.btnAddNewCulture.Location = new System.Drawing.Point(575, 208);
			this.btnAddNewCulture.Name = "btnAddNewCulture";
			this.btnAddNewCulture.Size = new System.Drawing.Size(93, 23);
			this.btnAddNewCulture.TabIndex = 12;
			this.btnAddNewCulture.Text = "Add new culture";
			this.btnAddNewCulture.UseVisualStyleBackColor = true;
			this.btnAddNewCulture.Click += new System.EventHandler(this.btnAddNewCulture_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(12, 521);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblSelectedResourceTitle
			// 
			this.lblSelectedResourceTitle.AutoSize = true;
			this.lblSelectedResourceTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSelectedResourceTitle.Location = new System.Drawing.Point(13, 9);
			this.lblSelectedResourceTitle.Name = "lblSelectedResourceTitle";
			this.lblSelectedResourceTitle.Size = new System.Drawing.Size(135, 13);
			this.lblSelectedResourceTitle.TabIndex = 18;
			this.lblSelectedResourceTitle.Text = "Selected resource file:";
			// 
			// lblSelectedResource
			// 
			this.lblSelectedResource.AutoSize = true;
			this.lblSelectedResource.Location = new System.Drawing.Point(13, 22);
			this.lblSelectedResource.Name = "lblSelectedResource";
			this.lblSelectedResource.Size = new System.Drawing.Size(52, 13);
			this.lblSelectedResource.TabIndex = 19;
			this.lblSelectedResource.Text = "(filename)";
			// 
			// btnChangeResourceFile
			// 
			this.btnChangeResourceFile.Location = new System.Drawing.Point(12, 45);
			this.btnChangeResourceFile.Name = "btnChangeResourceFile";
			this.btnChangeResourceFile.Size = new System.Drawing.Size(108, 23);
			this.btnChangeResourceFile.TabIndex = 20;
			this.btnChangeResourceFile.Text = "Change";
			this.btnChangeResourceFile.UseVisualStyleBackColor = true;
			this.btnChangeResourceFile.Click += new System.EventHandler(this.btnChangeResourceFile_Click);
			// 
			// btnNewResourceEntry
			// 
			this.btnNewResourceEntry.Location = new System.Drawing.Point(106, 521);
			this.btnNewResourceEntry.Name = "btnNewResourceEntry";
			this.btnNewResourceEntry.Size = new System.Drawing.Size(128, 23);
			this.btnNewResourceEntry.TabIndex = 21;
			this.btnNewResourceEntry.Text = "Add default entry";
			this.btnNewResourceEntry.UseVisualStyleBackColor = true;
			this.btnNewResourceEntry.Click += new System.EventHandler(this.btnNewResourceEntry_Click);
			// 
			// lblSelectedResourcenadCulture
			// 
			this.lblSelectedResourcenadCulture.AutoSize = true;
			this.lblSelectedResourcenadCulture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSelectedResourcenadCulture.Location = new System.Drawing.Point(9, 237);
			this.lblSelectedResourcenadCulture.Name = "lblSelectedResourcenadCulture";
			this.lblSelectedResourcenadCulture.Size = new System.Drawing.Size(182, 13);
			this.lblSelectedResourcenadCulture.TabIndex = 22;
			this.lblSelectedResourcenadCulture.Text = "Selected resource and culture:";
			// 
			// btnCopyTo
			// 
			this.btnCopyTo.Location = new System.Drawing.Point(382, 208);
			this.btnCopyTo.Name = "btnCopyTo";
			this.btnCopyTo.Size = new System.Drawing.Size(75, 23);
			this.btnCopyTo.TabIndex = 23;
			this.btnCopyTo.Text = "Copy to";
			this.btnCopyTo.UseVisualStyleBackColor = true;
			this.btnCopyTo.Click += new System.EventHandler(this.btnCopyTo_Click);
			// 
			// btnDeleteCulture
			// 
			this.btnDeleteCulture.Location = new System.Drawing.Point(480, 208);
			this.btnDeleteCulture.Name = "btnDeleteCulture";
			this.btnDeleteCulture.Size = new System.Drawing.Size(89, 23);
			this.btnDeleteCulture.TabIndex = 24;
			this.btnDeleteCulture.Text = "Delete culture";
			this.btnDeleteCulture.UseVisualStyleBackColor = true;
			this.btnDeleteCulture.Click += new System.EventHandler(this.btnDeleteCulture_Click);
			// 
			// DialogResourceEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(680, 553);
			this.Controls.Add(this.btnDeleteCulture);
			this.Controls.Add(this.btnCopyTo);
			this.Controls.Add(this.lblSelectedResourcenadCulture);
			this.Controls.Add(this.btnNewResourceEntry);
			this.Controls.Add(this.btnChangeResourceFile);
			this.Controls.Add(this.lblSelectedResource);
			this.Controls.Add(this.lblSelectedResourceTitle);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAddNewCulture);
			this.Controls.Add(this.lblAvailableCultures);
			this.Controls.Add(this.lvwAvailableCultures);
			this.Controls.Add(this.btnNewResourceFile);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblResourceFileName);
			this.Controls.Add(this.dgvGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "DialogResourceEditor";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Resource editor";
			this.Load += new System.EventHandler(this.DialogResourceEditor_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgvGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

/*
 * Lets the user pick event receiver classes for a list template or content type property sheet
 * through a modal dialog, and returns the chosen list of CodeClass objects as the new property
 * value. EditValue first checks that the sheet has a name and a type or ID. It then reads the
 * default code folder and namespace from the hosting feature editor, requires a SharePoint
 * assembly reference, and makes sure the project is signed, building it when needed. Finally it
 * shows a class selector and writes the result back to the sheet, which regenerates its receivers.
 * Declining any prompt or dialog returns the incoming value unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing.Design;
using EnvDTE;
using System.Reflection;
using EnvDTE80;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    internal class EventClassCollectionEditor : UITypeEditor 
    {
        #region UITypeEditor implementation
        /// <summary>
        /// These fields are filled afresh on every EditValue call from the descriptor context, so
        /// they only carry state within one edit.
        /// </summary>
        private IPropertySheet m_owner_sheet = null;
        private string m_property_name = null;
        private object m_init_value = null;
        private string m_default_code_folder;
        private string m_default_namespace;
        private object m_instance = null;

        /// <summary>
        /// Modal makes the property grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, 
            IServiceProvider provider, object value)
        {
            m_instance = context.Instance;
            m_owner_sheet = context.Instance as IPropertySheet;
            m_property_name = context.PropertyDescriptor.Name;
            m_init_value = value;

            // The list template needs a name and a concrete type, and the content type needs a
            // name and an ID, before receivers can be attached; otherwise the edit is stopped with
            // an exception.
            if (m_instance is PropSheetListTemplate)
            {
                PropSheetListTemplate inst = m_instance as PropSheetListTemplate;
                if (String.IsNullOrEmpty(inst.Name))
                    throw new Exception("You must enter a list template name first.");
                if (inst.Type == ListTemplateType.Generic || inst.Type == ListTemplateType.None)
                    throw new Exception("You must assign a list tempalte type first.");
            }
            else if (m_instance is PropSheetContentType)
            {
                PropSheetContentType inst = m_instance as PropSheetContentType;
                if (String.IsNullOrEmpty(inst.Name.RawString))
                    throw new Exception("You must enter a content type name first.");
                if (String.IsNullOrEmpty(inst.ID))
                    throw new Exception("You must assign a content type ID first.");
            }
            // The hosting PropertyGrid is found by reading a property named OwnerGrid from the
            // context through reflection, and its parent form supplies the code folder and
            // namespace defaults.
            PropertyInfo ogridProp = context.GetType().GetProperty("OwnerGrid");
            PropertyGrid grid = ogridProp.GetValue(context, null) as PropertyGrid;
            DialogFeatureEditor featureEditor = grid.ParentForm as DialogFeatureEditor;
            if (featureEditor != null)
            {
                this.m_default_code_folder = featureEditor.DefaultCodeFolder;
                this.m_default_namespace = featureEditor.DefaultCodeNamespace;
            }
            string msg;
            // Without a Microsoft.Sharepoint reference the user is warned, and returning the
            // original value leaves the property unchanged.
            if (!Common.HasAssemblyReferenced(this.m_owner_sheet.ParentFeatureFolder.ContainingProject, "Microsoft.Sharepoint"))
            {
                msg = "You need to add a reference to Microsoft.Sharepoint.dll in order to add event receivers to this project. " +
                    "If you are connected to a remote server, you can import this dll by right clicking on the project node in the solution explorer and choose 'Import SP dlls' from the context menu.";
                
                MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return value;
            }
            // A build is needed when the manager has no assembly strong name yet, because the
            // public key token is read from the built assembly.
            bool build = false;
            if (String.IsNullOrEmpty((this.m_instance as IPropertySheet).ElementInfo.Manager.AssemblyStrongName))
                build = true;
            bool projSigned = Common.ProjectHasKeyFileAssigned(this.m_owner_sheet.ParentFeatureFolder.ContainingProject);
            if (!projSigned)
            {
                msg = "You need to assign a key pair file to the project so it can be signed and have a valid strong name. Click OK if you want to import an existing or create a new.";
                DialogResult dr = MessageBox.Show(msg, "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (dr != DialogResult.OK)
                    return value;
                using (DialogSNKSelector dialogKeys = new DialogSNKSelector(this.m_owner_sheet.ParentFeatureFolder.ContainingProject))
                {
                    dr = dialogKeys.ShowDialog();
                    if (dr != DialogResult.OK)
                        return value;
                    // The selected tree node's Tag must be a ProjectItem whose Kind equals the one
                    // GUID accepted here; any other selection throws.
                    if (dialogKeys.ProjectExplorer.TreeView.SelectedNode == null || dialogKeys.ProjectExplorer.TreeView.SelectedNode.Tag == null)
                        throw new Exception("No key file selected.");
                    ProjectItem selectedSnkFile = dialogKeys.ProjectExplorer.TreeView.SelectedNode.Tag as ProjectItem;
                    if (selectedSnkFile == null)
                        throw new Exception("No key file selected.");
                    if (selectedSnkFile.Kind != "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")
                        throw new Exception("No key file selected.");
                    // Points the project at the chosen key file, turns on signing and sets the GAC
                    // build type in the project's global config.
                    selectedSnkFile.ContainingProject.Properties.Item("AssemblyOriginatorKeyFile").Value
                        = Common.GetProjectItemPath(selectedSnkFile);
                    selectedSnkFile.ContainingProject.Properties.Item("SignAssembly").Value = true;
                    selectedSnkFile.ContainingProject.Properties.Item("AssemblyOriginatorKeyFileType").Value = 1;
                    Common.SetProjectGlobalConfigKey(selectedSnkFile.ContainingProject, "AssemblyBuildType", "GAC", true);
                    //save project
                    bool isUnderSCC = (selectedSnkFile.DTE as EnvDTE80.DTE2).SourceControl.IsItemUnderSCC(selectedSnkFile.ContainingProject.FullName);
                    if (isUnderSCC)
                    {
                        // The project file is checked out only when source control manages it and
                        // it is not already checked out, so that the save below can write it.
                        bool isCheckedOut = (selectedSnkFile.DTE as EnvDTE80.DTE2).SourceControl.IsItemCheckedOut(selectedSnkFile.ContainingProject.FullName);
                        if (!isCheckedOut)
                            (selectedSnkFile.DTE as EnvDTE80.DTE2).SourceControl.CheckOutItem(selectedSnkFile.ContainingProject.FullName);
                    }
                    // Saving keeps the signing properties, and the new signing setup forces a
                    // build so that a strong name exists.
                    selectedSnkFile.ContainingProject.Save(selectedSnkFile.ContainingProject.FullName);
                }
                build = true;
            }
            if (build)
            {
                MessageBox.Show("SPVisualDev must build the project now to be able to extract the public key token. Click OK to proceed.", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // A failed build throws instead of returning, so the dialog never opens against an
                // assembly without a strong name.
                bool success = Common.BuildProject(this.m_owner_sheet.ParentFeatureFolder.ContainingProject, true, true);
                if (!success)
                {
                    throw new Exception("Build failed. See the build output window for more details.");
                }
            }
            Project project = this.m_owner_sheet.ParentFeatureFolder.ContainingProject;
            string codeFolderStart;
            string suggestedName=String.Empty;
            // The default folder may begin with a placeholder prefix. Any "<Feature folder>\"
            // prefix is replaced by the feature folder path plus "\CodeFiles", and the rest of the
            // setting is ignored. Otherwise only "<Project root>\" is stripped, so "<Project
            // root>\Code" becomes "Code".
            if (m_default_code_folder.StartsWith(@"<Feature folder>\", StringComparison.OrdinalIgnoreCase))
            {
                codeFolderStart = Common.GetProjectItemPath(this.m_owner_sheet.ParentFeatureFolder, true) + @"\CodeFiles";
            }
            else
            {
                codeFolderStart = m_default_code_folder.Replace(@"<Project root>\", "");
            }
            // The suggested class name for a list template is its name, since the earlier check
            // requires one; a template named "Tasks" gives "Tasks".
            if (m_instance is PropSheetListTemplate)
            {
                PropSheetListTemplate inst = (m_instance as PropSheetListTemplate);
                if (String.IsNullOrEmpty(inst.Name))
                {
                    suggestedName = "ListTemplate_" + inst.Type.ToString();
                }
                else
                {
                    suggestedName = inst.Name;
                }
            }
            else if (m_instance is PropSheetContentType)
            {
                PropSheetContentType inst = (m_instance as PropSheetContentType);

                suggestedName = "ContentType";
                // For content types the raw name, or its resource key when it is a resource
                // string, is appended, so a plain name "Invoice" gives "ContentType_Invoice".
                if (ResourceHelper.IsResourceString(inst.Name.RawString))
                {
                    if (!String.IsNullOrEmpty(inst.Name.RawString))
                        suggestedName += "_" + ResourceHelper.ParseResourceKeyFromRawString(inst.Name.RawString);
                }
                else
                {
                    if (!String.IsNullOrEmpty(inst.Name.RawString))
                        suggestedName += "_" + inst.Name.RawString;
                }
            }
            using (DialogEventClassSelector dialog = new DialogEventClassSelector(project))
            {
                // Only classes based on SPItemEventReceiver or SPListEventReceiver are offered,
                // and the current value seeds the dialog's class list.
                dialog.BaseClassesConstraint = new List<string>(new string[] { "SPItemEventReceiver", "SPListEventReceiver" });
                dialog.StartupCodeFolder = codeFolderStart;
                dialog.DefaultNamespace = m_default_namespace;
                dialog.SuggestedName = suggestedName;
                dialog.CodeClassesList = value as List<CodeClass>;
                DialogResult dr=  dialog.ShowDialog();
                if (dr != DialogResult.OK)
                    return value;
                // On OK the selected classes are stored on the sheet before GenerateEventReceivers
                // runs, so generation sees the new list; that list is also returned as the
                // property value.
                if (m_instance is PropSheetListTemplate)
                {
                    (m_instance as PropSheetListTemplate).EventReceiverClasses = dialog.CodeClassesList;
                    this.m_owner_sheet.ElementInfo.Manager.GenerateEventReceivers();
                }
                else
                {
                    (m_instance as PropSheetContentType).EventReceiverClasses = dialog.CodeClassesList;
                    this.m_owner_sheet.ElementInfo.Manager.GenerateEventReceivers();
                }
                return dialog.CodeClassesList;
            }
        }
        #endregion
    }
}

/*
 * Lets the user pick a folder of a project. The constructor fills a tree whose root is the project
 * name and whose child nodes are the project's physical folders, gathered recursively by
 * AddFolders and each tagged with its ProjectItem. StartupFolder preselects a path by walking the
 * tree one segment at a time. After the dialog closes, SelectedItem reads the tag of the chosen
 * node back, so choosing the root, which has no tag, gives null.
 */
using System;
using System.Windows.Forms;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Picks a folder of the project (FolderView; the project node gives SelectedItem null).
    /// rdoProjectFiles and rdoClasses choose between the folder tree and a class view.
    /// </summary>
    public class DialogCodeFileSelector : Form
    {
        public RadioButton rdoProjectFiles = new RadioButton();
        public RadioButton rdoClasses = new RadioButton();
        private DialogSNKSelector.KeptSelectionTreeView treeView = new DialogSNKSelector.KeptSelectionTreeView();
        private Project m_project;

        public DialogCodeFileSelector(Project Project, string Filter)
        {
            m_project = Project;
            this.Text = "Select folder";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(360, 360);
            rdoProjectFiles.Text = "Project files";
            rdoProjectFiles.SetBounds(10, 5, 150, 22);
            rdoClasses.Text = "Classes";
            rdoClasses.SetBounds(170, 5, 150, 22);
            treeView.SetBounds(10, 30, 340, 285);
            // The root gets no Tag, which is why SelectedItem is null for it.
            TreeNode root = treeView.Nodes.Add(Project.Name);
            AddFolders(root, Project.ProjectItems);
            root.Expand();
            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(195, 325, 75, 25);
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(275, 325, 75, 25);
            this.Controls.AddRange(new Control[] { rdoProjectFiles, rdoClasses, treeView, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void AddFolders(TreeNode Parent, ProjectItems Items)
        {
            foreach (ProjectItem item in Items)
            {
                // Only folders get nodes; their subfolders are reached through the recursive call
                // below, and files never appear.
                if (item.Kind != Constants.vsProjectItemKindPhysicalFolder) continue;
                TreeNode node = Parent.Nodes.Add(item.Name);
                // SelectedItem returns this Tag.
                node.Tag = item;
                AddFolders(node, item.ProjectItems);
            }
        }

        public bool FolderView { get; set; }

        /// <summary>The folder, relative to the project, selected when the dialog opens.</summary>
        public string StartupFolder
        {
            set
            {
                // The walk starts at the root, which the constructor always adds; a null or empty
                // value leaves the root selected.
                TreeNode node = treeView.Nodes[0];
                foreach (string part in (value ?? "").Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    TreeNode child = null;
                    foreach (TreeNode n in node.Nodes)
                        if (string.Compare(n.Text, part, true) == 0) child = n;
                    // The first segment with no matching child ends the walk, so "12\Missing\X"
                    // selects node 12 if it exists, and the root otherwise.
                    if (child == null) break;
                    node = child;
                }
                treeView.SelectedNode = node;
            }
        }

        public ProjectItem SelectedItem
        {
            // The as cast gives null for the untagged root as well as when no node is selected.
            get { return treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as ProjectItem; }
        }
    }
}

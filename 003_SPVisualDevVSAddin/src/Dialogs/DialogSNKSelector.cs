/*
 * Shows the project's items in a tree and lets the user pick the key file. After OK, the caller
 * reads ProjectExplorer.TreeView.SelectedNode, and its Tag for the ProjectItem. CreateKeyFile
 * writes a new key, adds it to the project, and puts a selected node for it under the root. The
 * tree view keeps its selection itself, so that read still works once the form is closed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Picks the key pair file (.snk) that signs the project from a tree of the project's files;
    /// "New key file" writes a new key pair into the project root and selects it.
    /// </summary>
    public class DialogSNKSelector : Form
    {
        private Project m_project;

        public DialogSNKSelector(Project Project)
        {
            m_project = Project;
            this.Text = "Select key file";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(360, 360);
            ProjectExplorer = new UCProjectExplorer(Project);
            ProjectExplorer.SetBounds(10, 10, 340, 305);
            Button btnNew = new Button();
            btnNew.Name = "btnNew";
            btnNew.Text = "New key file";
            btnNew.SetBounds(10, 325, 100, 25);
            btnNew.Click += delegate { CreateKeyFile(); };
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
            this.Controls.AddRange(new Control[] { ProjectExplorer, btnNew, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        /// <summary>
        /// This is public so the caller can reach the tree and its chosen node.
        /// </summary>
        public UCProjectExplorer ProjectExplorer { get; private set; }

        private void CreateKeyFile()
        {
            // The file path joins folder and name directly, so this relies on LocalPath ending in
            // a directory separator.
            string folder = m_project.Properties.Item("LocalPath").Value.ToString();
            // Common.GetSafeName picks the file name in that folder, starting from
            // "<project>.snk".
            string name = Common.GetSafeName(folder, m_project.Name + ".snk");
            // This creates a new 1024-bit RSA key. ExportCspBlob(true) includes the private key,
            // which signing needs, and the provider is disposed once the file is written.
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024))
                File.WriteAllBytes(folder + name, key.ExportCspBlob(true));
            // The node goes directly under the root (Nodes[0]), whatever folders the other items
            // are in.
            TreeNode node = ProjectExplorer.TreeView.Nodes[0].Nodes.Add(name);
            // Tag holds the ProjectItem from AddFromFile, like every other item node, so the
            // caller reads it the same way.
            node.Tag = m_project.ProjectItems.AddFromFile(folder + name);
            // The new node is selected, so pressing OK right away uses the new file.
            ProjectExplorer.TreeView.SelectedNode = node;
        }

        /// <summary>The project's folders and files; each node's Tag is its ProjectItem.</summary>
        public class UCProjectExplorer : UserControl
        {
            public UCProjectExplorer(Project Project)
            {
                TreeView = new KeptSelectionTreeView();
                TreeView.Name = "treeView";
                TreeView.Dock = DockStyle.Fill;
                this.Controls.Add(TreeView);
                TreeNode root = TreeView.Nodes.Add(Project.Name);
                // The root node's Tag stays null; only item nodes carry a ProjectItem.
                AddItems(root, Project.ProjectItems);
                root.Expand();
            }

            public KeptSelectionTreeView TreeView { get; private set; }

            private void AddItems(TreeNode Parent, ProjectItems Items)
            {
                foreach (ProjectItem item in Items)
                {
                    TreeNode node = Parent.Nodes.Add(item.Name);
                    node.Tag = item;
                    // This recurses into items that have children, so folders show their files at
                    // any depth.
                    if (item.ProjectItems != null) AddItems(node, item.ProjectItems);
                }
            }
        }

        /// <summary>
        /// Keeps its selected node once the dialog is closed, where the caller reads it: .NET's tree
        /// view does, Mono's forgets it with its window.
        /// </summary>
        public class KeptSelectionTreeView : TreeView
        {
            private TreeNode m_selected;

            public new TreeNode SelectedNode
            {
                // Once the window is gone, this returns the node cached by OnAfterSelect or the
                // setter. Because it is declared new, it is used only through a
                // KeptSelectionTreeView reference; through a TreeView reference, the base property
                // is read.
                get { return IsHandleCreated ? base.SelectedNode : m_selected; }
                set { base.SelectedNode = m_selected = value; }
            }

            protected override void OnAfterSelect(TreeViewEventArgs e)
            {
                // Each selection change is cached while the handle exists.
                m_selected = e.Node;
                base.OnAfterSelect(e);
            }
        }
    }
}

/*
 * Shows a server farm as a tree that is filled as nodes are expanded, with an optional property
 * grid below it. InitExplorer picks the service, either a connection of its own built from the
 * RemoteServer* properties or the current project's proxy, then adds the farm root and expands it.
 * Each node that can have children gets a placeholder child, and expanding the node makes
 * BeforeExpand replace the placeholder with group nodes or child objects from the service.
 * Selecting a node loads its properties when the grid is visible. Right-clicking selects the node,
 * and the context menu is built from that node's browse URLs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE80;
using SPVisualDev.Services;
using SPVisualDev.VSAddin.Services;

namespace SPVisualDev.VSAddin
{
    public static class SPExplorer
    {
        /// <summary>Tree shows the whole farm; TreeLevel2 stops at the site collections.</summary>
        public enum eViewStyle { Tree, TreeLevel2 }

        public enum eLocation { Local, Remote }
    }
}

namespace SPVisualDev.VSAddin.UserControls
{
    /// <summary>
    /// A tree of the farm, loaded through the SPVisualDev service as nodes are expanded: a node's
    /// sub-groups, and under each the group's children. The Show* flags leave groups out. The
    /// context menu opens the node's browse links; with ShowProperties the selected node's
    /// properties show below the tree.
    /// </summary>
    public class UCSPExplorer : UserControl
    {
        /// <summary>
        /// BeforeExpand treats a node as unfilled when its only child has this name.
        /// </summary>
        private const string C_DUMMY = "__dummy__";

        private TreeView treeView;
        private PropertyGrid propertyGrid;
        private SplitContainer splitContainer;
        private ContextMenuStrip contextMenu;
        private IMainService m_service;
        /// <summary>
        /// Set only when this control opens its own connection; the project's proxy is never
        /// disposed here.
        /// </summary>
        private MainServiceWrapper m_remote_service;

        public UCSPExplorer()
        {
            // All groups and content types show by default.
            ShowContentTypeGroups = ShowContentTypes = ShowFields = ShowSolutions = ShowFeatures = ShowLists = true;

            treeView = new TreeView();
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.BeforeExpand += new TreeViewCancelEventHandler(treeView_BeforeExpand);
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            // A right click does not select a TreeView node by itself, so without this the context
            // menu would act on the previously selected node.
            treeView.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { treeView.SelectedNode = e.Node; };

            contextMenu = new ContextMenuStrip();
            contextMenu.Opening += new System.ComponentModel.CancelEventHandler(contextMenu_Opening);
            treeView.ContextMenuStrip = contextMenu;

            propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.ToolbarVisible = false;

            splitContainer = new SplitContainer();
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Panel1.Controls.Add(treeView);
            splitContainer.Panel2.Controls.Add(propertyGrid);
            // The grid stays hidden until ShowProperties is set.
            splitContainer.Panel2Collapsed = true;
            this.Controls.Add(splitContainer);
        }

        public SPExplorer.eViewStyle ViewType { get; set; }
        public bool ShowContentTypeGroups { get; set; }
        public bool ShowContentTypes { get; set; }
        public bool ShowFields { get; set; }
        public bool ShowSolutions { get; set; }
        public bool ShowFeatures { get; set; }
        public bool ShowLists { get; set; }
        public SpecialProject CurrentProject { get; set; }
        public bool DisableContextMenus { get; set; }
        public string RemoteServerAddress { get; set; }
        public string RemoteServerPassword { get; set; }
        public int RemoteServerPort { get; set; }
        public string RemoteServerUserName { get; set; }

        /// <summary>Shows the selected node's properties below the tree.</summary>
        public bool ShowProperties
        {
            // ShowProperties keeps no state of its own; it reads and sets the panel's collapsed
            // flag.
            get { return !splitContainer.Panel2Collapsed; }
            set { splitContainer.Panel2Collapsed = !value; }
        }

        public TreeView TreeView
        {
            get { return treeView; }
        }

        public string SelectedUrl
        {
            get
            {
                // Group nodes carry a string array tag, so as yields null for them and SelectedUrl
                // is null.
                IExplorerUrlContainer node = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as IExplorerUrlContainer;
                return node == null ? null : node.Url;
            }
        }

        public string SelectedTitle
        {
            get
            {
                IExplorerObjectContainer node = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as IExplorerObjectContainer;
                return node == null ? null : node.Title;
            }
        }

        /// <summary>
        /// Connects to the service, through RemoteServer* when they are set, else through the project's
        /// connection, and shows the farm as the root node.
        /// </summary>
        public void InitExplorer(DTE2 dte, SpecialProject project, SPExplorer.eLocation location)
        {
            // A null project keeps the previous CurrentProject.
            if (project != null) CurrentProject = project;
            // The tree is cleared even if connecting then fails.
            treeView.Nodes.Clear();
            try
            {
                // A non-empty address or a non-zero port selects a separate connection; with an
                // empty address and port 8000, for example, the wrapper connects to
                // localhost:8000.
                if (!string.IsNullOrEmpty(RemoteServerAddress) || RemoteServerPort != 0)
                {
                    ConnectionDetailsStruct connection = new ConnectionDetailsStruct();
                    connection.Address = RemoteServerAddress;
                    connection.Port = RemoteServerPort;
                    connection.UserName = RemoteServerUserName;
                    connection.Password = RemoteServerPassword;
                    // The old connection is disposed before it is replaced, so repeated calls
                    // leave no factory open.
                    if (m_remote_service != null) m_remote_service.Dispose();
                    m_remote_service = new MainServiceWrapper(connection);
                    m_service = m_remote_service.ServiceProxy;
                }
                else
                {
                    // Without a CurrentProject this throws, and the catch below shows the error.
                    m_service = CurrentProject.ServiceProxy;
                }

                ExFarm farm = new ExFarm();
                TreeNode root = AddNode(treeView.Nodes, farm.Title, farm);
                // Expanding runs BeforeExpand, so the farm's groups load here.
                root.Expand();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        private TreeNode AddNode(TreeNodeCollection nodes, string text, object tag)
        {
            TreeNode node = nodes.Add(text);
            node.Tag = tag;
            IExplorerObjectContainer container = tag as IExplorerObjectContainer;
            // Group tags are not containers and always get a placeholder; in the TreeLevel2 view a
            // site gets none, so it shows no expand arrow and the tree stops there.
            if (container == null || (container.CanHaveChildren && !(ViewType == SPExplorer.eViewStyle.TreeLevel2 && container is ExSite)))
                node.Nodes.Add(C_DUMMY, C_DUMMY);
            return node;
        }

        private bool ShowGroup(string group)
        {
            // Any group whose name ends in lowercase "features" follows ShowFeatures.
            if (group.EndsWith("features")) return ShowFeatures;
            switch (group)
            {
                case "Solutions": return ShowSolutions;
                case "Lists": return ShowLists;
                case "Fields": return ShowFields;
                case "Content types": return ShowContentTypeGroups;
                // Unknown group names are always shown; ShowContentTypes does not act here but
                // filters child objects in BeforeExpand.
                default: return true;
            }
        }

        /// <summary>Fills the node on its first expansion: an object's groups, or a group's children.</summary>
        void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Once filled, a node's later expansions reuse its children without calling the
            // service.
            if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Name != C_DUMMY) return;
            try
            {
                string[] group = e.Node.Tag as string[];
                // A group node's object is its parent's tag, because the group node's own tag is
                // the name array.
                IExplorerObjectContainer parent = (IExplorerObjectContainer)(group != null ? e.Node.Parent.Tag : e.Node.Tag);
                List<IExplorerObjectContainer> children = null;
                List<string> groups = null;
                if (group != null)
                {
                    // group[0] is the group name the service lists children for.
                    children = m_service.GetChildren(parent, group[0]);
                }
                else
                {
                    groups = m_service.GetSubGroups(parent);
                    // An object with no sub-groups gets its children directly, with a null group
                    // name.
                    if (groups == null || groups.Count == 0)
                        children = m_service.GetChildren(parent, null);
                }

                // The placeholder is removed only after the service calls succeed; on an error the
                // catch cancels the expansion and the placeholder stays, so the next expansion
                // tries again.
                e.Node.Nodes.Clear();
                if (children != null)
                {
                    foreach (IExplorerObjectContainer child in children)
                        if (!(child is ExContentType) || ShowContentTypes)
                            AddNode(e.Node.Nodes, child.Title, child);
                }
                else
                {
                    foreach (string name in groups)
                        if (ShowGroup(name)) AddNode(e.Node.Nodes, name, new string[] { name });
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                DialogError.ShowError(ex);
            }
        }

        void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // No service call is made while the grid is hidden.
            if (!ShowProperties) return;
            IExplorerObjectContainer node = e.Node.Tag as IExplorerObjectContainer;
            try
            {
                FarmExplorerObjectWrapper properties = null;
                // A group node leaves properties null, which empties the grid.
                if (node != null)
                {
                    properties = new FarmExplorerObjectWrapper(m_service.GetProperties(node));
                    properties.Type = node.GetType().Name;
                    // Type is the runtime class name, and SelectedUrl reads the node just
                    // selected.
                    properties.URL = SelectedUrl;
                }
                propertyGrid.SelectedObject = properties;
            }
            catch (Exception ex)
            {
                propertyGrid.SelectedObject = null;
                DialogError.ShowError(ex);
            }
        }

        /// <summary>Offers the selected node's browse links.</summary>
        void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu is rebuilt each time it opens, so it always matches the current selection.
            contextMenu.Items.Clear();
            IExplorerObjectContainer node = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as IExplorerObjectContainer;
            if (DisableContextMenus || node == null || node.BrowseToURLs == null || node.BrowseToURLs.Count == 0)
            {
                // Cancelling the opening shows no menu at all.
                e.Cancel = true;
                return;
            }
            foreach (KeyValuePair<string, Uri> link in node.BrowseToURLs)
            {
                // The URL is copied into a loop-local variable, so each item's handler opens its
                // own link.
                string url = link.Value.ToString();
                contextMenu.Items.Add(link.Key, null, delegate { Common.LaunchBrowser(url); });
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the connection this control opened is disposed.
            if (disposing && m_remote_service != null) m_remote_service.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Builds a lazily filled tree of solution projects, their namespaces and the classes in them, for
 * picking a class from the Visual Studio code model. Initialize stores the project that
 * RenderRootNode needs, so it must be called first. RenderRootNode adds one node per project, each
 * holding a placeholder child. The BeforeExpand handler swaps that placeholder for namespace nodes
 * or class nodes on first expansion. Each node's Tag carries the Project, CodeNamespace or
 * CodeClass it shows. SelectedNode hands back that Tag only when it is a class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using SPVisualDev.VSAddin.Dialogs;
using System.Linq;

namespace SPVisualDev.VSAddin.UserControls
{
    internal class UCClassExplorer : UserControl
    {
        /// <summary>
        /// Set by Initialize and read by RenderRootNode; RenderRootNode dereferences it without a
        /// null check.
        /// </summary>
        private Project m_startup_project = null;
        private System.ComponentModel.IContainer components = null;

        public UCClassExplorer()
        {
            InitializeComponent();
            // Hooked here so that children are loaded on demand, including when RenderRootNode
            // expands nodes itself.
            ClassesTreeView.BeforeExpand += new TreeViewCancelEventHandler(ClassesTreeView_BeforeExpand);
        }

        /// <summary>
        /// 获取内置的TreeView
        /// </summary>
        public TreeView TreeView
        {
            get
            {
                return ClassesTreeView;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected node is the root, a project
        /// or a namespace.
        /// </summary>
        public CodeClass SelectedNode
        {
            get
            {
                if (ClassesTreeView.SelectedNode == null)
                    return null;

                return ClassesTreeView.SelectedNode.Tag as CodeClass;
            }
        }

        /// <summary>
        /// 是否只显示当前项目中的类
        /// </summary>
        public bool ShowOnlyProjectClasses { get; set; }

        /// <summary>
        /// 初始化附属项目
        /// </summary>
        public void Initialize(Project ParentProject)
        {
            m_startup_project = ParentProject;
            ClassesTreeView.Nodes.Clear();
        }

        /// <summary>
        /// 渲染TreeView第一个节点
        /// </summary>
        public void RenderRootNode()
        {
            ClassesTreeView.Nodes.Clear();

            TreeNode top_node = new TreeNode("Solution projects");
            top_node.Name = null;
            top_node.Tag = null;
            top_node.ImageKey = "Folder";
            top_node.SelectedImageKey = "Folder";
            ClassesTreeView.Nodes.Add(top_node);

            // Later steps add to and expand TopNode, so they rely on this assignment pointing at
            // the root node.
            ClassesTreeView.TopNode = top_node;

            Solution currentSolution = ((_DTE)m_startup_project.DTE).Solution;
            TreeNode startup_project_node = null;

            foreach (Project project in currentSolution.Projects)
            {
                // With the filter on, only the project passed to Initialize gets a node.
                if (this.ShowOnlyProjectClasses && !ReferenceEquals(project, m_startup_project))
                    continue;

                TreeNode newPrjNode = new TreeNode(project.Name);
                newPrjNode.Name = project.Name;
                newPrjNode.Tag = project;
                newPrjNode.ImageKey = "Folder";
                newPrjNode.SelectedImageKey = "Folder";
                if (project.Name == m_startup_project.Name)
                {
                    startup_project_node = newPrjNode;
                }

                // The placeholder child makes the node expandable, so BeforeExpand fires and fills
                // in the real children.
                ClassesTreeView.TopNode.Nodes.Add(newPrjNode);
                // 添加傀儡节点
                TreeNode node = new TreeNode(string.Empty);
                node.Name = "__dummy__";
                newPrjNode.Nodes.Add(node);
            }

            // Expanding the startup project raises BeforeExpand, so its namespaces are loaded
            // right away.
            ClassesTreeView.TopNode.Expand();
            if (startup_project_node != null)
            {
                startup_project_node.Expand();
            }

            ClassesTreeView.Sort();
            ClassesTreeView.Refresh();
        }

        private void ClassesTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // The root node has a null Tag, so expanding it never loads anything.
                if (e.Node.Tag == null) return;

                // Carries on when the node has exactly one child or its first child is the
                // placeholder. A node already filled with several real children is left untouched.
                if (e.Node.Nodes.Count != 1 && e.Node.Nodes[0].Name != "__dummy__")
                    return;

                // 删除傀儡节点，进行命名空间的遍历
                e.Node.Nodes.Clear();

                #region 展开时显示
                if (e.Node.Tag is Project)
                {
                    Project project = e.Node.Tag as Project;
                    // Namespaces come back flattened, so nested namespaces appear as siblings
                    // under the project, each labeled with its full name.
                    List<CodeNamespace> ns_list = GetAllNamespacesInCollection(project.CodeModel.CodeElements);
                    foreach (CodeNamespace ns in ns_list)
                    {
                        TreeNode namespaceNode = new TreeNode(ns.FullName);
                        namespaceNode.Name = ns.FullName;
                        namespaceNode.Tag = ns;
                        namespaceNode.SelectedImageKey = "Namespace";
                        namespaceNode.ImageKey = "Namespace";
                        e.Node.Nodes.Add(namespaceNode);

                        // 添加傀儡节点
                        TreeNode node = new TreeNode(string.Empty);
                        node.Name = "__dummy__";
                        namespaceNode.Nodes.Add(node);
                    }
                }
                else if (e.Node.Tag is CodeNamespace)
                {
                    CodeNamespace ns = e.Node.Tag as CodeNamespace;
                    foreach (CodeElement elem in ns.Members)
                    {
                        // Drops members that the code model reports as coming from outside the
                        // project, such as referenced assemblies.
                        if (this.ShowOnlyProjectClasses && elem.InfoLocation != vsCMInfoLocation.vsCMInfoLocationProject)
                            continue;

                        // Only direct class members are listed here. Child namespaces are not,
                        // because they already appear flattened at project level.
                        if (elem is CodeClass)
                        {
                            CodeClass cl = elem as CodeClass;
                            TreeNode classNode = new TreeNode(cl.Name);
                            classNode.Name = cl.FullName;
                            classNode.Tag = cl;
                            classNode.SelectedImageKey = "Class";
                            classNode.ImageKey = "Class";

                            e.Node.Nodes.Add(classNode);
                        }
                    }
                }
                #endregion

                ClassesTreeView.Refresh();
            }
            catch (Exception exp)
            {
                // Any code-model exception is shown to the user instead of escaping the event
                // handler.
                DialogError.ShowError(exp);
            }
        }

        /// <summary>
        /// Walks the collection recursively and returns namespaces in depth-first order. A
        /// namespace is added only if it directly holds classes and at least one of them is
        /// declared in the project. A namespace whose classes are all external is skipped along
        /// with everything nested inside it. A namespace with no direct classes is not added, but
        /// the search still descends into it. For example, if A has no classes and A.B holds one
        /// project class, only A.B is returned.
        /// </summary>
        private List<CodeNamespace> GetAllNamespacesInCollection(CodeElements collection)
        {
            List<CodeNamespace> to_ret = new List<CodeNamespace>();
            foreach (CodeElement element in collection)
            {
                CodeNamespace ns = element as CodeNamespace;
                if (ns != null)
                {
                    List<CodeClass> clazzzzz = ns.Members.OfType<CodeClass>().ToList<CodeClass>();
                    if (clazzzzz.Count > 0)
                    {
                        bool any_mine = clazzzzz.Any(c => c.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject);
                        if (!any_mine)
                            continue;

                        to_ret.Add(ns);
                    }

                    List<CodeNamespace> child_ns = this.GetAllNamespacesInCollection(ns.Members);
                    if (child_ns.Count > 0)
                    {
                        to_ret.AddRange(child_ns);
                    }
                }
            }

            return to_ret;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 设计器中定义的变量
        private System.Windows.Forms.TreeView ClassesTreeView;
        private System.Windows.Forms.ImageList treeImages;
        #endregion

        #region 组件设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCClassExplorer));
            this.ClassesTreeView = new System.Windows.Forms.TreeView();
            this.treeImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // ClassesTreeView
            // 
            this.ClassesTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ClassesTreeView.ImageIndex = 0;
            this.ClassesTreeView.ImageList = this.treeImages;
            this.ClassesTreeView.Location = new System.Drawing.Point(3, 3);
            this.ClassesTreeView.Name = "ClassesTreeView";
            this.ClassesTreeView.SelectedImageIndex = 0;
            this.ClassesTreeView.Size = new System.Drawing.Size(289, 318);
            this.ClassesTreeView.TabIndex = 0;
            // 
            // treeImages
            // 
            this.treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImages.ImageStream")));
            this.treeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImages.Images.SetKeyName(0, "File");
            this.treeImages.Images.SetKeyName(1, "Folder");
            this.treeImages.Images.SetKeyName(2, "Class");
            this.treeImages.Images.SetKeyName(3, "Namespace");
            // 
            // UCClassExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ClassesTreeView);
            this.Name = "UCClassExplorer";
            this.Size = new System.Drawing.Size(295, 324);
            this.ResumeLayout(false);
        }
        #endregion
    }
}

/*
 * Lets the user build a list of event receiver classes while working on a private copy of the
 * caller's list. m_classes and lstClasses hold the same classes at the same indexes: AddClass
 * appends to both and RemoveClass removes one index from both, so the list box's selected index
 * picks the class. Created classes go through the same AddClass checks as picked ones.
 * BaseClassesConstraint must be set before Add or Create is used, and StartupCodeFolder before
 * Create.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using SPVisualDev.VSAddin.UserControls;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Chooses event receiver classes: "Add" takes the class selected in the class explorer when it
    /// derives from one of BaseClassesConstraint; "Create" writes a new class, deriving from the first
    /// of them, named as txtNewClass says, into StartupCodeFolder and DefaultNamespace, and adds it.
    /// </summary>
    public class DialogEventClassSelector : Form
    {
        private Project m_project;
        private UCClassExplorer classExplorer = new UCClassExplorer();
        private ListBox lstClasses = new ListBox();
        private TextBox txtNewClass = new TextBox();
        /// <summary>
        /// This is the working list behind lstClasses; the CodeClassesList setter replaces it
        /// rather than filling it.
        /// </summary>
        private List<CodeClass> m_classes = new List<CodeClass>();

        public DialogEventClassSelector(Project Project)
        {
            m_project = Project;
            this.Text = "Event receiver classes";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(620, 400);
            classExplorer.Name = "classExplorer";
            classExplorer.SetBounds(10, 10, 295, 324);
            lstClasses.Name = "lstClasses";
            lstClasses.SetBounds(315, 10, 295, 290);
            Button btnAdd = NewButton("btnAdd", "Add", 315, 305);
            btnAdd.Click += delegate { AddClass(classExplorer.SelectedNode); };
            Button btnRemove = NewButton("btnRemove", "Remove", 395, 305);
            btnRemove.Click += delegate { if (lstClasses.SelectedIndex != -1) RemoveClass(lstClasses.SelectedIndex); };
            txtNewClass.Name = "txtNewClass";
            txtNewClass.SetBounds(10, 342, 295, 20);
            Button btnCreate = NewButton("btnCreate", "Create", 315, 340);
            btnCreate.Click += delegate { CreateClass(); };
            Button btnOK = NewButton("btnOK", "OK", 455, 370);
            btnOK.DialogResult = DialogResult.OK;
            Button btnCancel = NewButton("btnCancel", "Cancel", 535, 370);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { classExplorer, lstClasses, btnAdd, btnRemove, txtNewClass, btnCreate, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            // The class explorer is filled on Load rather than in the constructor, so it reads the
            // project only when the dialog is shown.
            this.Load += delegate
            {
                classExplorer.Initialize(m_project);
                classExplorer.RenderRootNode();
            };
        }

        private Button NewButton(string Name, string Text, int X, int Y)
        {
            Button button = new Button();
            button.Name = Name;
            button.Text = Text;
            button.SetBounds(X, Y, 75, 25);
            return button;
        }

        public List<string> BaseClassesConstraint { get; set; }
        public string StartupCodeFolder { get; set; }
        public string DefaultNamespace { get; set; }

        public string SuggestedName
        {
            get { return txtNewClass.Text; }
            set { txtNewClass.Text = value; }
        }

        /// <summary>The chosen classes; the list given is copied, so it stays as it was on Cancel.</summary>
        public List<CodeClass> CodeClassesList
        {
            // The getter returns the working list itself, so after OK the caller sees every add
            // and remove made in the dialog.
            get { return m_classes; }
            set
            {
                // A null value becomes an empty list.
                m_classes = value == null ? new List<CodeClass>() : new List<CodeClass>(value);
                lstClasses.Items.Clear();
                foreach (CodeClass c in m_classes) lstClasses.Items.Add(c.FullName);
            }
        }

        private void AddClass(CodeClass Class)
        {
            // A missing selection, or a class already listed (compared by FullName), is ignored
            // without a message.
            if (Class == null || m_classes.Exists(delegate(CodeClass c) { return c.FullName == Class.FullName; })) return;
            // The class passes if it has any of the listed base classes, as
            // Common.HasBaseCodeClass decides for each name. Otherwise a warning names them all,
            // for example "A or B".
            if (!BaseClassesConstraint.Exists(delegate(string b) { return Common.HasBaseCodeClass(Class, b); }))
            {
                MessageBox.Show("The class must inherit from " + string.Join(" or ", BaseClassesConstraint.ToArray()) + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_classes.Add(Class);
            lstClasses.Items.Add(Class.FullName);
        }

        private void RemoveClass(int Index)
        {
            m_classes.RemoveAt(Index);
            lstClasses.Items.RemoveAt(Index);
        }

        private void CreateClass()
        {
            // Every non-word character becomes an underscore; for example, "My receiver-1" becomes
            // "My_receiver_1".
            string name = Regex.Replace(txtNewClass.Text, @"\W", "_");
            // An empty name, or one starting with a digit, gets a leading underscore, so "1st"
            // becomes "_1st" and "" becomes "_".
            if (name == "" || char.IsDigit(name[0])) name = "_" + name;
            ProjectItem folder = Common.CreateProjectItemPath(m_project, StartupCodeFolder);
            // The file name comes from Common.GetSafeName for that folder, while the class keeps
            // name, so the two can differ.
            string path = Common.GetProjectItemPath(folder) + "\\" + Common.GetSafeName(Common.GetProjectItemPath(folder), name + ".cs");
            // An empty file is written first so the project can add it and return a FileCodeModel
            // to generate code into.
            System.IO.File.WriteAllText(path, "");
            EnvDTE80.FileCodeModel2 code = (EnvDTE80.FileCodeModel2)folder.ProjectItems.AddFromFile(path).FileCodeModel;
            code.AddImport("Microsoft.SharePoint", 0, null);
            // With no DefaultNamespace the class goes at file level; otherwise it goes inside a
            // new namespace. Either way it is public and derives from the first base class in the
            // constraint.
            CodeClass created = string.IsNullOrEmpty(DefaultNamespace)
                ? code.AddClass(name, -1, BaseClassesConstraint[0], null, vsCMAccess.vsCMAccessPublic)
                : code.AddNamespace(DefaultNamespace, -1).AddClass(name, -1, BaseClassesConstraint[0], null, vsCMAccess.vsCMAccessPublic);
            // The new class is listed through AddClass, so it also passes the duplicate and base
            // class checks.
            AddClass(created);
        }
    }
}

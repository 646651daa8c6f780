// Stand-in for Visual Studio (the host program of the add-in): its automation object model (EnvDTE)
// over a solution folder on disk. Projects are the folders that hold a project file; their items are
// the files and folders in them. Only the members that the add-in calls are here; Dispatch hands
// them out as the EnvDTE interfaces, and any other member throws NotImplementedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Extensibility;

namespace VisualStudio
{
    [Automation(typeof(EnvDTE.DTE), typeof(EnvDTE80.DTE2))]
    public class VsDte
    {
        public VsDte(string solutionFolder)
        {
            Solution = new VsSolution(this, Path.GetFullPath(solutionFolder));
            AddIns = new VsAddIns();
            Commands = new VsCommands();
            CommandBars = new VsCommandBars();
            SourceControl = new VsSourceControl();
            SelectedItems = new VsSelectedItems();
            Windows = new VsWindows();
        }

        public VsDebugger Debugger { get; } = new VsDebugger();
        public VsEvents Events { get; } = new VsEvents();
        public VsSolution Solution { get; private set; }
        public VsAddIns AddIns { get; private set; }
        public VsCommands Commands { get; private set; }
        public VsCommandBars CommandBars { get; private set; }
        public VsSourceControl SourceControl { get; private set; }
        public VsSelectedItems SelectedItems { get; private set; }
        public VsWindows Windows { get; private set; }
    }

    [Automation(typeof(EnvDTE.Solution), typeof(EnvDTE80.Solution2))]
    public class VsSolution
    {
        readonly Dictionary<string, VsProject> m_projects = new Dictionary<string, VsProject>(StringComparer.OrdinalIgnoreCase);

        public VsSolution(VsDte dte, string folder)
        {
            DTE = dte;
            Folder = folder;
        }

        public VsDte DTE { get; private set; }
        public string Folder { get; private set; }
        public string FullName { get { return Folder + "\\" + Path.GetFileName(Folder) + ".sln"; } }
        public VsSolutionBuild SolutionBuild { get { return new VsSolutionBuild(this); } }

        /// <summary>The projects: every subfolder that holds a project file.</summary>
        public VsProjects Projects
        {
            get
            {
                VsProjects projects = new VsProjects();
                // Projects come from scanning subfolders on every call, not from a .sln file as in
                // Visual Studio; only the first *.csproj of a folder counts.
                foreach (string dir in Directory.GetDirectories(Folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                {
                    string file = Directory.GetFiles(dir, "*.csproj").FirstOrDefault();
                    if (file == null) continue;
                    VsProject project;
                    if (!m_projects.TryGetValue(file, out project)) m_projects[file] = project = new VsProject(this, file);
                    projects.Add(project);
                }
                return projects;
            }
        }

        /// <summary>
        /// Language is ignored here; Visual Studio picks the template by language.
        /// </summary>
        public string GetProjectItemTemplate(string TemplateName, string Language)
        {
            return Templates.Find("ItemTemplates", TemplateName);
        }

        public string GetProjectTemplate(string TemplateName, string Language)
        {
            return Templates.Find("ProjectTemplates", TemplateName);
        }
    }

    [Automation(typeof(EnvDTE.Projects))]
    public class VsProjects : List<VsProject>
    {
        public VsProject Item(object index)
        {
            VsProject project = index is int ? this.ElementAtOrDefault((int)index - 1)
                : this.FirstOrDefault(p => string.Equals(p.UniqueName, (string)index, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Name, (string)index, StringComparison.OrdinalIgnoreCase));
            if (project == null) throw new ArgumentException("The parameter is incorrect: no project '" + index + "'.");
            return project;
        }

        public new IEnumerator GetEnumerator() { return Dispatch.Each(this).GetEnumerator(); }
    }

    [Automation(typeof(EnvDTE.AddIns))]
    public class VsAddIns : List<VsAddIn>
    {
        public VsAddIn Item(object index)
        {
            VsAddIn addIn = index is int ? this.ElementAtOrDefault((int)index - 1) : this.FirstOrDefault(a => a.ProgID == (string)index);
            if (addIn == null) throw new ArgumentException("The parameter is incorrect: no add-in '" + index + "'.");
            return addIn;
        }
    }

    [Automation(typeof(EnvDTE.AddIn))]
    public class VsAddIn
    {
        public string ProgID { get; set; }
        public string Name { get { return ProgID; } }
        public object Object { get; set; }
        public bool Connected { get; set; }
    }

    [Automation(typeof(EnvDTE.Commands), typeof(EnvDTE80.Commands2))]
    public class VsCommands : List<VsCommand>
    {
        /// <summary>
        /// Bitmap, ContextUIGUIDs, status, style and control type are ignored here, where Visual
        /// Studio applies them to the command.
        /// </summary>
        public VsCommand AddNamedCommand2(object AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, object Bitmap,
            ref object[] ContextUIGUIDs, int vsCommandStatusValue, int CommandStyleFlags, EnvDTE80.vsCommandControlType ControlType)
        {
            string name = ((VsAddIn)AddInInstance).ProgID + "." + Name;
            if (this.Any(c => c.Name == name)) throw new ArgumentException("Command '" + name + "' already exists.");
            VsCommand command = new VsCommand { Name = name, ButtonText = ButtonText, Tooltip = Tooltip };
            Add(command);
            return command;
        }

        public VsCommand Item(object index, int ID)
        {
            VsCommand command = index is int ? this.ElementAtOrDefault((int)index - 1) : this.FirstOrDefault(c => c.Name == (string)index);
            if (command == null) throw new ArgumentException("The parameter is incorrect: no command '" + index + "'.");
            return command;
        }
    }

    [Automation(typeof(EnvDTE.Command))]
    public class VsCommand
    {
        public string Name { get; set; }
        public string ButtonText { get; set; }
        public string Tooltip { get; set; }

        /// <summary>Places the command on a command bar (a context menu or its popup).</summary>
        public object AddControl(object Owner, int Position)
        {
            VsCommandBarControl control = new VsCommandBarControl { Caption = ButtonText, Command = this };
            ((VsCommandBar)Owner).Controls.Insert(Math.Max(0, Math.Min(Position - 1, ((VsCommandBar)Owner).Controls.Count)), control);
            return control;
        }
    }

    [Automation(typeof(Microsoft.VisualStudio.CommandBars.CommandBars), typeof(Microsoft.VisualStudio.CommandBars._CommandBars))]
    public class VsCommandBars : List<VsCommandBar>
    {
        /// <summary>The command bar of that name, such as the context menus "Project", "Folder" and "Item".</summary>
        public VsCommandBar get_Item(object Index)
        {
            // An unknown name adds an empty bar in this stub, where Visual Studio throws.
            VsCommandBar bar = this.FirstOrDefault(b => b.Name == (string)Index);
            if (bar == null) Add(bar = new VsCommandBar { Name = (string)Index });
            return bar;
        }
    }

    [Automation(typeof(Microsoft.VisualStudio.CommandBars.CommandBar))]
    public class VsCommandBar
    {
        public VsCommandBar() { Controls = new VsCommandBarControls(); }

        public string Name { get; set; }
        public VsCommandBarControls Controls { get; private set; }
    }

    [Automation(typeof(Microsoft.VisualStudio.CommandBars.CommandBarControls))]
    public class VsCommandBarControls : List<VsCommandBarControl>
    {
        /// <summary>Adds a control; a popup (msoControlPopup) brings a command bar of its own.</summary>
        public VsCommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            VsCommandBarControl control = Convert.ToInt32(Type) == (int)Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup
                ? new VsCommandBarPopup() : new VsCommandBarControl();
            if (Before is int) Insert(Math.Max(0, Math.Min((int)Before - 1, Count)), control); else Add(control);
            return control;
        }

        public VsCommandBarControl get_Item(object Index)
        {
            VsCommandBarControl control = Index is int ? this.ElementAtOrDefault((int)Index - 1) : this.FirstOrDefault(c => c.Caption == (string)Index);
            if (control == null) throw new ArgumentException("The parameter is incorrect: no control '" + Index + "'.");
            return control;
        }

        public new IEnumerator GetEnumerator() { return Dispatch.Each(this).GetEnumerator(); }
    }

    [Automation(typeof(Microsoft.VisualStudio.CommandBars.CommandBarControl), typeof(Microsoft.VisualStudio.CommandBars.CommandBarButton))]
    public class VsCommandBarControl
    {
        public virtual string Caption { get; set; }
        public VsCommand Command { get; set; }
    }

    [Automation(typeof(Microsoft.VisualStudio.CommandBars.CommandBarPopup), typeof(Microsoft.VisualStudio.CommandBars.CommandBarControl))]
    public class VsCommandBarPopup : VsCommandBarControl
    {
        public VsCommandBarPopup() { CommandBar = new VsCommandBar(); }

        public VsCommandBar CommandBar { get; private set; }
        public override string Caption { get { return CommandBar.Name; } set { CommandBar.Name = value; } }
    }

    /// <summary>No item is under source control.</summary>
    [Automation(typeof(EnvDTE.SourceControl))]
    public class VsSourceControl
    {
        public bool IsItemUnderSCC(string ItemName) { return false; }
        public bool IsItemCheckedOut(string ItemName) { return false; }
        /// <summary>
        /// Reports success without checking anything out.
        /// </summary>
        public bool CheckOutItem(string ItemName) { return true; }
    }

    [Automation(typeof(EnvDTE.SelectedItems))]
    public class VsSelectedItems : List<VsSelectedItem>
    {
        public VsSelectedItem Item(object index) { return this[(int)index - 1]; }
        public bool MultiSelect { get { return Count > 1; } }
        public new IEnumerator GetEnumerator() { return Dispatch.Each(this).GetEnumerator(); }
    }

    /// <summary>A selected node of the solution explorer: a project, or an item of one.</summary>
    [Automation(typeof(EnvDTE.SelectedItem))]
    public class VsSelectedItem
    {
        public VsProject Project { get; set; }
        public VsProjectItem ProjectItem { get; set; }
        public string Name { get { return ProjectItem != null ? ProjectItem.Name : Project.Name; } }
    }
}

// Stand-in for Visual Studio: the host program (devenv). It opens a solution folder, loads the add-in
// SPVisualDev.Connect as Visual Studio loads it (OnConnection, OnStartupComplete), then lists the
// add-in's commands, runs one project or item template, or executes one command on a project or item.
using System;
using System.Linq;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
    public class VsHost
    {
        public const string AddInProgID = "SPVisualDev.Connect";

        public VsHost(string solutionFolder)
        {
            // No WinForms synchronization context on this thread: under Mono, the service's WCF
            // client waits there for a reply that such a context would have to deliver.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            if (System.Threading.SynchronizationContext.Current is System.Windows.Forms.WindowsFormsSynchronizationContext)
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // As Visual Studio does, an exception that an add-in's window event lets through is
            // reported and the window goes on.
            System.Windows.Forms.Application.ThreadException -= ReportThreadException;
            System.Windows.Forms.Application.ThreadException += ReportThreadException;
            Dte = new VsDte(solutionFolder);
            AddIn = new VsAddIn { ProgID = AddInProgID, Object = Activator.CreateInstance(Type.GetType("SPVisualDev.Connect, SPVisualDev", true)), Connected = true };
            Dte.AddIns.Add(AddIn);
            Array custom = new object[0];
            // ext_cm_Startup is passed on every run, as when Visual Studio loads an add-in at its
            // own start; Visual Studio passes ext_cm_AfterStartup when an add-in is loaded later.
            Extensibility.OnConnection(Dispatch.Of(Dte), ext_ConnectMode.ext_cm_Startup, Dispatch.Of(AddIn), ref custom);
            Extensibility.OnStartupComplete(ref custom);
        }

        static void ReportThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Console.Error.WriteLine(e.Exception);
        }

        public VsDte Dte { get; private set; }
        public VsAddIn AddIn { get; private set; }
        IDTExtensibility2 Extensibility { get { return (IDTExtensibility2)AddIn.Object; } }
        IDTCommandTarget CommandTarget { get { return (IDTCommandTarget)AddIn.Object; } }

        /// <summary>The solution (""), a project ("Name") or one of its items ("Name\12\TEMPLATE").</summary>
        public object Find(string path)
        {
            string[] parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Dte.Solution;
            object node = Dte.Solution.Projects.Item(parts[0]);
            foreach (string part in parts.Skip(1))
                node = (node is VsProject ? ((VsProject)node).ProjectItems : ((VsProjectItem)node).ProjectItems).Item(part);
            return node;
        }

        /// <summary>Selects the node in the solution explorer, as a right-click does.</summary>
        public void Select(object node)
        {
            Dte.SelectedItems.Clear();
            Dte.SelectedItems.Add(new VsSelectedItem { Project = node as VsProject, ProjectItem = node as VsProjectItem });
        }

        public bool IsEnabled(string command, string path)
        {
            Select(Find(path));
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            CommandTarget.QueryStatus(AddInProgID + "." + command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return (status & vsCommandStatus.vsCommandStatusEnabled) != 0;
        }

        public void Exec(string command, string path)
        {
            if (!IsEnabled(command, path)) throw new InvalidOperationException("Command '" + command + "' is not enabled on '" + path + "'.");
            object input = null, output = null;
            bool handled = false;
            CommandTarget.Exec(AddInProgID + "." + command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
            if (!handled) throw new InvalidOperationException("Command '" + command + "' was not handled.");
        }

        public VsProject NewProject(string template, string name)
        {
            // Project templates are always looked up for CSharp here, while in Visual Studio the
            // template's language is chosen in the dialog.
            return Templates.AddProject(Dte.Solution, Dte.Solution.GetProjectTemplate(template, "CSharp"), name);
        }

        public VsProjectItem NewItem(string template, string folder, string name)
        {
            object node = Find(folder);
            VsProjectItems items = node is VsProject ? ((VsProject)node).ProjectItems : ((VsProjectItem)node).ProjectItems;
            // Item templates are likewise looked up for CSharp only.
            return items.AddFromTemplate(Dte.Solution.GetProjectItemTemplate(template, "CSharp"), name);
        }

        public void Close()
        {
            Array custom = new object[0];
            Extensibility.OnBeginShutdown(ref custom);
            Extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }

    static class Program
    {
        const string Usage = "devenv <solution folder> [new-project <template> <name> | new-item <template> <project[\\folder]> <name> | exec <command> <project[\\item]>]";

        [STAThread]
        static int Main(string[] args)
        {
            string verb = args.Length > 1 ? args[1] : null;
            if (!(args.Length == 1 || (args.Length == 4 && (verb == "new-project" || verb == "exec")) || (args.Length == 5 && verb == "new-item")))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            try
            {
                VsHost host = new VsHost(args[0]);
                if (verb == null)
                {
                    foreach (VsCommand command in host.Dte.Commands)
                    {
                        string place = string.Join(", ", host.Dte.CommandBars.SelectMany(b => b.Controls.OfType<VsCommandBarPopup>()
                            .Where(p => p.CommandBar.Controls.Any(c => c.Command == command)).Select(p => b.Name + " > " + p.Caption)));
                        string[] enabled = host.Dte.Solution.Projects.Where(p => host.IsEnabled(command.Name.Substring(VsHost.AddInProgID.Length + 1), p.Name)).Select(p => p.Name).ToArray();
                        Console.WriteLine(command.Name + " (" + place + " > " + command.ButtonText + "): enabled on " + (enabled.Length == 0 ? "no project" : string.Join(", ", enabled)));
                    }
                }
                else if (verb == "new-project")
                    Console.WriteLine("Created project " + host.NewProject(args[2], args[3]).FileName);
                else if (verb == "new-item")
                    Console.WriteLine("Created item " + host.NewItem(args[2], args[3], args[4]).Name);
                else
                {
                    host.Exec(args[2], args[3]);
                    Console.WriteLine("Executed " + args[2]);
                    foreach (VsWindow window in host.Dte.Windows)
                        if (window.Visible) System.Windows.Forms.Application.Run(window.Form);
                }
                host.Close();
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}

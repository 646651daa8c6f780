/*
 * Connects Visual Studio's solution explorer to SPVisualDev projects and their server service. All
 * command names share the prefix "<ProgID>."; QueryStatus and Exec both strip it and switch on the
 * short name. Both decide what applies through a chain of selection helpers: single selected item,
 * then its path under 12, then its path under FEATURES, then the feature folder. SpecialSolution
 * is created on first use and disposed on disconnection. Server work goes through each
 * SpecialProject's ServiceProxy or the Deployment helpers, and any exception from a command ends
 * in an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using SPVisualDev.VSAddin;
using SPVisualDev.VSAddin.Dialogs;
using SPVisualDev.VSAddin.UserControls;

namespace SPVisualDev
{
    /// <summary>
    /// The add-in class that Visual Studio loads (ProgID SPVisualDev.Connect). OnConnection registers
    /// the commands under an "SPVisualDev" popup of the solution explorer's context menus, QueryStatus
    /// enables each where it applies and Exec runs its job.
    /// </summary>
    [ProgId("SPVisualDev.Connect")]
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        /// <summary>True on a client-only installation, where this machine has no SharePoint.</summary>
        public static bool S_Client_Install;

        /// <summary>True when changed resource files are saved without asking first.</summary>
        public static bool S_Resources_Dont_Ask_before_save;

        private DTE2 _applicationObject;
        private AddIn _addInInstance;
        /// <summary>
        /// Created lazily by the SpecialSolution property and disposed and cleared in
        /// OnDisconnection.
        /// </summary>
        private SpecialSolution m_special_solution;
        private DebugHelper m_debug_helper;
        /// <summary>
        /// Kept in a field so that the BuildEvents object, and with it the handler attached in
        /// OnConnection, is not released by the garbage collector.
        /// </summary>
        private BuildEvents m_build_events;

        public SpecialSolution SpecialSolution
        {
            get
            {
                // After OnDisconnection has cleared the field, the next access builds a new
                // SpecialSolution.
                if (m_special_solution == null) m_special_solution = new SpecialSolution(_applicationObject);
                return m_special_solution;
            }
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE2)application;
            _addInInstance = (AddIn)addInInst;
            // Only the text "True", in any letter case, marks a client-only install; any other
            // value, or none, gives false.
            S_Client_Install = string.Equals(Common.GetInstallationKey("ClientInstall", false), "True", StringComparison.OrdinalIgnoreCase);
            m_debug_helper = new DebugHelper(_applicationObject);

            // The trailing arguments name the solution explorer context menus ("Project",
            // "Folder", "Item", "Solution") whose SPVisualDev popup gets a button for the command.
            // AddCommand skips a command that already exists, so reconnecting does not register it
            // twice.
            AddCommand("ArtifactConfig", "Artifact config", "Edit the SPVisualDev settings of the project.", "Project");
            AddCommand("SharePointExplorer", "SharePoint explorer", "Browse the farm that the project deploys to.", "Project");
            AddCommand("FeatureTargets", "Feature targets", "Choose the sites that features are activated on.", "Project", "Folder");
            AddCommand("InstallFeature", "Install feature", "Install the feature in the farm.", "Folder");
            AddCommand("ActivateFeature", "Activate feature", "Activate the feature on its targets.", "Folder");
            AddCommand("DeactivateFeature", "Deactivate feature", "Deactivate the feature on its targets.", "Folder");
            AddCommand("UninstallFeature", "Uninstall feature", "Uninstall the feature from the farm.", "Folder");
            AddCommand("FeatureEditor", "Feature editor", "Edit the feature: its properties, elements and activation dependencies.", "Folder");
            AddCommand("RefreshFeatureFile", "Refresh Feature.xml", "Rewrite Feature.xml and the element manifests of the feature.", "Folder");
            AddCommand("RefreshEventReceivers", "Refresh event receivers", "Build the project and write the feature's event receiver registrations from its assembly.", "Folder");
            AddCommand("Deploy", "Deploy", "Build the solution package and deploy it to the chosen web applications.", "Project", "Solution");
            AddCommand("IncludedAssemblies", "Included assemblies", "Choose the referenced assemblies that go with the project.", "Project");
            AddCommand("PushDown", "Push down", "Copy the files into the 12 hive.", "Project", "Folder", "Item");
            AddCommand("ExcludeFromPushDown", "Exclude from push down", "Leave this out when pushing down.", "Folder", "Item");
            AddCommand("IncludeInPushDown", "Include in push down", "Push this down again.", "Folder", "Item");
            AddCommand("AttachDebugger", "Attach debugger", "Attach the debugger to the worker process of the debug target.", "Project");
            AddCommand("SelectDebugTarget", "Select debug target", "Choose the page or web application to debug.", "Project");
            AddCommand("DebugPage", "Debug this application page", "Open the page and attach the debugger to its worker process.", "Item");
            AddCommand("AttachToService", "Attach to SPVisualDev service", "Attach the debugger to the SPVisualDev service.", "Project");
            AddCommand("StopDebugger", "Stop debugger", "Stop debugging.", "Project");
            m_build_events = _applicationObject.Events.BuildEvents;
            // After each project build, OnBuildProjConfigDone may install the built assemblies
            // through the service.
            m_build_events.OnBuildProjConfigDone += OnBuildProjConfigDone;
            AddCommand("MakeEntityClasses", "Make entity classes", "Generate the entity classes of the feature's fields, content types and lists.", "Folder", "Item");
            AddCommand("ImportSPDlls", "Import SP dlls", "Copy the SharePoint assemblies from the server into the project and reference them.", "Project");
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            if (m_special_solution != null) m_special_solution.Dispose();
            m_special_solution = null;
        }

        public void OnAddInsUpdate(ref Array custom) { }

        public void OnStartupComplete(ref Array custom) { }

        public void OnBeginShutdown(ref Array custom) { }

        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // Answers only plain status queries for this add-in's own commands; text requests and
            // other commands keep the status they came with.
            if (neededText != vsCommandStatusTextWanted.vsCommandStatusTextWantedNone || !commandName.StartsWith(_addInInstance.ProgID + ".")) return;
            status = vsCommandStatus.vsCommandStatusSupported;
            // For "SPVisualDev.Connect.Deploy", cutting off the ProgID and the dot leaves
            // "Deploy". Every own command is reported as supported and is enabled only when
            // IsEnabled agrees.
            if (IsEnabled(commandName.Substring(_addInInstance.ProgID.Length + 1))) status |= vsCommandStatus.vsCommandStatusEnabled;
        }

        /// <summary>Whether the command applies to what is selected.</summary>
        private bool IsEnabled(string command)
        {
            switch (command)
            {
                case "ArtifactConfig":
                case "SharePointExplorer":
                case "IncludedAssemblies":
                case "AttachDebugger":
                case "SelectDebugTarget":
                case "AttachToService":
                case "ImportSPDlls":
                    // Each helper needs exactly one selected node, so a multiple selection
                    // disables every command except StopDebugger.
                    return GetSelectedSpecialProject() != null;
                case "FeatureTargets":
                    return GetSelectedSpecialProject() != null || GetSelectedFeatureFolder() != null;
                case "InstallFeature":
                case "ActivateFeature":
                case "DeactivateFeature":
                case "UninstallFeature":
                case "FeatureEditor":
                case "RefreshFeatureFile":
                case "RefreshEventReceivers":
                    return GetSelectedFeatureFolder() != null;
                case "Deploy":
                    return GetSelectedSpecialProject() != null || IsSolutionWithSpecialProjectSelected();
                case "PushDown":
                    return GetSelectedSpecialProject() != null || GetSelected12HivePath() != null;
                case "ExcludeFromPushDown":
                    // GetSelected12HivePath is non-null only when GetSelectedSpecialItem is, so
                    // ContainingProject is reached only for a real item. Exclude is offered while
                    // IsPathExcluded is false.
                    return GetSelected12HivePath() != null && !SpecialSolution.GetSpecialProject(GetSelectedSpecialItem().ContainingProject).PushDown.IsPathExcluded(GetSelected12HivePath());
                case "IncludeInPushDown":
                    // Include is offered only when the lowercased path itself is listed in
                    // ExcludedPaths, so the two commands use different tests.
                    return GetSelected12HivePath() != null && SpecialSolution.GetSpecialProject(GetSelectedSpecialItem().ContainingProject).PushDown.ExcludedPaths.Contains(GetSelected12HivePath().ToLower());
                case "DebugPage":
                    string page = GetSelected12HivePath();
                    // Example: "12\TEMPLATE\LAYOUTS\x\p.ASPX" qualifies, because both checks
                    // ignore letter case; a page outside LAYOUTS does not.
                    return page != null && page.StartsWith(@"12\TEMPLATE\LAYOUTS\", StringComparison.OrdinalIgnoreCase) && page.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase);
                case "StopDebugger":
                    // Depends on the debugger's mode only, not on the selection.
                    return _applicationObject.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode;
                case "MakeEntityClasses":
                    string[] entityPath = GetSelectedPathInFeatures();
                    // Offered on a feature folder or on a .cs file directly inside one:
                    // "MyFeature\Entities.cs" splits into two parts and qualifies, while a file
                    // one folder deeper gives three.
                    return GetSelectedFeatureFolder() != null || (entityPath != null && entityPath.Length == 2 && entityPath[1].EndsWith(".cs", StringComparison.OrdinalIgnoreCase));
                default:
                    return false;
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            // Exec first marks the command unhandled, and it becomes handled only for this
            // add-in's own commands on a default execution.
            handled = false;
            if (executeOption != vsCommandExecOption.vsCommandExecOptionDoDefault || !commandName.StartsWith(_addInInstance.ProgID + ".")) return;
            handled = true;
            try
            {
                switch (commandName.Substring(_addInInstance.ProgID.Length + 1))
                {
                    case "ArtifactConfig":
                        ArtifactConfig(GetSelectedSpecialProject());
                        break;
                    case "SharePointExplorer":
                        ShowSharePointExplorer(GetSelectedSpecialProject());
                        break;
                    case "FeatureTargets":
                        ProjectItem feature = GetSelectedFeatureFolder();
                        // With the project node selected there is no feature, so the dialog edits
                        // the targets of the project as a whole with a null feature name.
                        using (DialogTargets dialog = feature == null
                            ? new DialogTargets(SpecialSolution.GetSpecialProject(GetSelectedSpecialProject()), null)
                            : new DialogTargets(SpecialSolution.GetSpecialProject(feature.ContainingProject), feature.Name))
                        {
                            dialog.InfoMessage = "Choose the sites that " + (feature == null ? "the project's features are" : "feature " + feature.Name + " is") + " activated on.";
                            dialog.ShowDialog();
                        }
                        break;
                    case "InstallFeature":
                        feature = GetSelectedFeatureFolder();
                        SpecialSolution.GetSpecialProject(feature.ContainingProject).ServiceProxy.InstallFeature(feature.Name, false);
                        break;
                    case "UninstallFeature":
                        feature = GetSelectedFeatureFolder();
                        SpecialSolution.GetSpecialProject(feature.ContainingProject).ServiceProxy.UninstallFeature(feature.Name, false);
                        break;
                    case "ActivateFeature":
                    case "DeactivateFeature":
                        // The command name's suffix tells the shared method whether to activate or
                        // deactivate.
                        ActivateFeature(GetSelectedFeatureFolder(), commandName.EndsWith(".ActivateFeature"));
                        break;
                    case "FeatureEditor":
                        using (DialogFeatureEditor dlg = new DialogFeatureEditor(GetSelectedFeatureFolder(), this))
                            dlg.ShowDialog();
                        break;
                    case "RefreshFeatureFile":
                        if (!Common.RefreshFeatureFile(GetSelectedFeatureFolder()))
                            throw new Exception("Feature.xml of '" + GetSelectedFeatureFolder().Name + "' could not be refreshed.");
                        break;
                    case "RefreshEventReceivers":
                        feature = GetSelectedFeatureFolder();
                        // The project is built and waited for first, so that the event receivers
                        // are generated from the newly built assembly. Reading, generating and
                        // writing must then run in that order.
                        Common.BuildProject(feature.ContainingProject, true, false);
                        FeatureManager manager = new FeatureManager(SpecialSolution.GetSpecialProject(feature.ContainingProject), feature);
                        manager.ReadContent();
                        manager.GenerateEventReceivers();
                        manager.WriteContent(false);
                        break;
                    case "Deploy":
                        Deploy(GetSelectedSpecialProject());
                        break;
                    case "IncludedAssemblies":
                        using (DialogIncludedAssemblies dlg = new DialogIncludedAssemblies(SpecialSolution.GetSpecialProject(GetSelectedSpecialProject())))
                            dlg.ShowDialog();
                        break;
                    case "PushDown":
                        ProjectItem item = GetSelectedSpecialItem();
                        // With the project node selected there is no selected item, so the
                        // project's whole "12" folder is pushed down.
                        if (item == null) item = GetSelectedSpecialProject().ProjectItems.Item("12");
                        Deployment.PushDown(SpecialSolution.GetSpecialProject(item.ContainingProject), item);
                        break;
                    case "ExcludeFromPushDown":
                    case "IncludeInPushDown":
                        PushDownManager pushDown = SpecialSolution.GetSpecialProject(GetSelectedSpecialItem().ContainingProject).PushDown;
                        if (commandName.EndsWith(".ExcludeFromPushDown")) pushDown.AddPath(GetSelected12HivePath(), true);
                        else pushDown.DeletePath(GetSelected12HivePath(), true);
                        // The changed exclusion list is written back to the project's settings.
                        pushDown.WriteSettings();
                        break;
                    case "AttachDebugger":
                        m_debug_helper.AttachDebugger(SpecialSolution.GetSpecialProject(GetSelectedSpecialProject()), false);
                        break;
                    case "SelectDebugTarget":
                        m_debug_helper.OpenDebugTargetDialog(SpecialSolution.GetSpecialProject(GetSelectedSpecialProject()), true);
                        break;
                    case "DebugPage":
                        DebugPage(GetSelectedSpecialItem());
                        break;
                    case "AttachToService":
                        m_debug_helper.AttachDebuggerToSPVisualDevService(SpecialSolution.GetSpecialProject(GetSelectedSpecialProject()));
                        break;
                    case "StopDebugger":
                        m_debug_helper.StopDebugger();
                        break;
                    case "MakeEntityClasses":
                        feature = GetSelectedFeatureFolder();
                        Common.MakeEntityClasses(feature ?? GetSelectedSpecialItem(), feature == null);
                        break;
                    case "ImportSPDlls":
                        SpecialSolution.GetSpecialProject(GetSelectedSpecialProject()).ImportSPDlls();
                        break;
                    default:
                        // Unknown names fall through here, so Visual Studio may look for another
                        // handler.
                        handled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a command is shown to the user and does not propagate;
                // handled stays true.
                DialogError.ShowError(ex);
            }
        }

        /// <summary>
        /// The project's configuration screen: the SPVisualDev_ settings of the project, saved on OK.
        /// </summary>
        public void ArtifactConfig(Project project)
        {
            using (DialogArtifactConfig dlg = new DialogArtifactConfig(project))
                dlg.ShowDialog();
        }

        /// <summary>The farm of the project's deploy target in a tool window, with the selected node's properties.</summary>
        private void ShowSharePointExplorer(Project project)
        {
            object control = null;
            // Visual Studio creates the UCSPExplorer user control inside a new tool window and
            // returns it through control; the fixed GUID identifies that tool window.
            Window window = ((Windows2)_applicationObject.Windows).CreateToolWindow2(_addInInstance, typeof(UCSPExplorer).Assembly.Location,
                typeof(UCSPExplorer).FullName, "SharePoint explorer - " + project.Name, "{5B0C3E2A-8D4F-4A61-9C7E-2F1B6D3A9E80}", ref control);
            window.Visible = true;
            UCSPExplorer explorer = (UCSPExplorer)control;
            explorer.ShowProperties = true;
            // The window shows the selected node's properties and browses the local farm for the
            // project.
            explorer.InitExplorer(_applicationObject, SpecialSolution.GetSpecialProject(project), SPExplorer.eLocation.Local);
        }

        /// <summary>
        /// Activates or deactivates the feature on each ticked target stored for it, with the stored
        /// Force. With no targets stored, the targets dialog asks for them first.
        /// </summary>
        private void ActivateFeature(ProjectItem feature, bool activate)
        {
            SpecialProject project = SpecialSolution.GetSpecialProject(feature.ContainingProject);
            List<string[]> targets;
            bool force;
            // This first dialog is never shown; it only loads the stored targets and Force setting
            // of the feature.
            using (DialogTargets stored = new DialogTargets(project, feature.Name))
            {
                stored.LoadConfig();
                targets = stored.Targets;
                force = stored.Force;
            }
            // Only when nothing is stored is the user asked. Cancelling returns without any
            // service call, and the choices are used for this run.
            if (targets.Count == 0)
            {
                using (DialogTargets dialog = new DialogTargets(project, feature.Name))
                {
                    dialog.OKButtonText = activate ? "Activate" : "Deactivate";
                    dialog.InfoMessage = "No targets are stored for feature " + feature.Name + ". Choose where it is to be " + (activate ? "activated." : "deactivated.");
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    targets = dialog.Targets;
                    force = dialog.Force;
                }
            }

            foreach (string[] target in targets)
            {
                // Each target is a row whose element 2 is "True" when ticked and whose element 1
                // is the URL. Only rows with exactly "True" are acted on, each with one service
                // call.
                if (target[2] != "True") continue;
                if (activate)
                    project.ServiceProxy.ActivateFeature(feature.Name, target[1], force);
                else
                    project.ServiceProxy.DeactivateFeature(feature.Name, target[1], force);
            }
        }

        /// <summary>
        /// Deploys the project, or each SPVisualDev project of the solution for none, to the web
        /// applications chosen in the deploy target dialog.
        /// </summary>
        private void Deploy(Project project)
        {
            List<string> targets;
            using (DialogDeployTargetSelector dlg = new DialogDeployTargetSelector(_applicationObject, SpecialSolution, project))
            {
                // The dialog comes first, so cancelling it deploys nothing.
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                targets = dlg.GetTargetWebApplications();
            }
            // A null project means the solution node was selected, so every project of the
            // solution is considered and the non-SPVisualDev ones are skipped. Each project gets
            // the same target list.
            foreach (Project p in project == null ? (System.Collections.IEnumerable)_applicationObject.Solution.Projects : new Project[] { project })
            {
                if (!Common.CheckIfSpecialProject(p)) continue;
                SpecialProject specialProject = SpecialSolution.GetSpecialProject(p);
                // The service proxy is rebuilt before each deployment.
                specialProject.ReloadServiceProxy();
                Deployment.Deploy(specialProject, targets.ToArray());
            }
        }

        /// <summary>Debugs the application page at its place under the debug target's web application.</summary>
        private void DebugPage(ProjectItem page)
        {
            SpecialProject specialProject = SpecialSolution.GetSpecialProject(page.ContainingProject);
            string url = specialProject.GetUserSettingsValue("DebugTargetURL");
            // Without a stored target the dialog asks for one. A null answer skips debugging.
            if (string.IsNullOrEmpty(url)) url = m_debug_helper.OpenDebugTargetDialog(specialProject, false);
            if (url != null) m_debug_helper.AttachDebugger(specialProject, page, new Uri(url).GetLeftPart(UriPartial.Authority));
        }

        /// <summary>After a good build of an SPVisualDev project that uses the service, its assemblies are installed.</summary>
        private void OnBuildProjConfigDone(string Project, string ProjectConfig, string Platform, string SolutionConfig, bool Success)
        {
            // Errors are caught and shown here, because this runs from a build event rather than
            // from a command.
            try
            {
                Project project = _applicationObject.Solution.Projects.Item(Project);
                // Failed builds and projects that are not SPVisualDev projects are ignored.
                if (!Success || !Common.CheckIfSpecialProject(project)) return;
                SpecialProject specialProject = SpecialSolution.GetSpecialProject(project);
                if (specialProject.UseService) Deployment.InstallBuiltAssemblies(specialProject);
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

        public bool BuildProject(Project project, bool WaitForBuildToFinish, bool ReturnFalseOnFailure)
        {
            // Delegates to Common.BuildProject with the same arguments.
            return Common.BuildProject(project, WaitForBuildToFinish, ReturnFalseOnFailure);
        }

        /// <summary>The one selected node when it is an SPVisualDev project, else null.</summary>
        private Project GetSelectedSpecialProject()
        {
            SelectedItems items = _applicationObject.SelectedItems;
            // The selection collection is indexed from 1. A project node has a Project, while
            // items and the solution node have none.
            if (items.Count != 1 || items.Item(1).Project == null) return null;
            return Common.CheckIfSpecialProject(items.Item(1).Project) ? items.Item(1).Project : null;
        }

        /// <summary>The one selected node when it is an item of an SPVisualDev project, else null.</summary>
        private ProjectItem GetSelectedSpecialItem()
        {
            SelectedItems items = _applicationObject.SelectedItems;
            if (items.Count != 1 || items.Item(1).ProjectItem == null) return null;
            // The item's containing project decides, so items of ordinary projects give null.
            return Common.CheckIfSpecialProject(items.Item(1).ProjectItem.ContainingProject) ? items.Item(1).ProjectItem : null;
        }

        /// <summary>The path of the selected item of an SPVisualDev project when it is under its 12 folder, else null.</summary>
        private string GetSelected12HivePath()
        {
            ProjectItem item = GetSelectedSpecialItem();
            string path = item == null ? null : Common.GetProjectItemPath(item, true);
            // The path is relative to the project. "12" and "12\TEMPLATE\x" qualify, but "120\x"
            // does not, because of the backslash test.
            return path != null && (path.Equals("12") || path.StartsWith("12\\")) ? path : null;
        }

        /// <summary>True when the solution node is selected and the solution has an SPVisualDev project.</summary>
        private bool IsSolutionWithSpecialProjectSelected()
        {
            SelectedItems items = _applicationObject.SelectedItems;
            // The solution node carries neither a project nor an item, which tells it apart from
            // every other node.
            if (items.Count != 1 || items.Item(1).Project != null || items.Item(1).ProjectItem != null) return false;
            foreach (Project project in _applicationObject.Solution.Projects)
                if (Common.CheckIfSpecialProject(project)) return true;
            return false;
        }

        /// <summary>The selected item's path below 12\TEMPLATE\FEATURES, split at '\'; null when it is not there.</summary>
        private string[] GetSelectedPathInFeatures()
        {
            const string features = @"12\TEMPLATE\FEATURES\";
            string path = GetSelected12HivePath();
            // Example: "12\TEMPLATE\FEATURES\MyFeature\elements.xml" gives ["MyFeature",
            // "elements.xml"].
            return path != null && path.StartsWith(features, StringComparison.OrdinalIgnoreCase) ? path.Substring(features.Length).Split('\\') : null;
        }

        /// <summary>The selected folder when it is a feature folder, 12\TEMPLATE\FEATURES\&lt;name&gt;, else null.</summary>
        private ProjectItem GetSelectedFeatureFolder()
        {
            string[] path = GetSelectedPathInFeatures();
            ProjectItem item = GetSelectedSpecialItem();
            // A single part means the item sits directly under FEATURES, and it must also be a
            // physical folder, so a file placed there does not count. A non-null path implies a
            // non-null item.
            return path != null && path.Length == 1 && item.Kind == Constants.vsProjectItemKindPhysicalFolder ? item : null;
        }

        /// <summary>Adds the command, unless it exists, to the SPVisualDev popup of each command bar.</summary>
        private void AddCommand(string name, string buttonText, string tooltip, params string[] commandBars)
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                // Commands.Item throws ArgumentException for an unknown name; a found command
                // returns at once, and no further controls are added.
                commands.Item(_addInInstance.ProgID + "." + name, -1);
                return;
            }
            catch (ArgumentException) { }

            object[] contextGUIDS = new object[] { };
            // The command starts as supported and enabled, and QueryStatus later narrows this per
            // selection. An empty context GUID list leaves availability to QueryStatus.
            Command command = commands.AddNamedCommand2(_addInInstance, name, buttonText, tooltip, true, 59, ref contextGUIDS,
                (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
            foreach (string barName in commandBars)
                command.AddControl(GetSPVisualDevPopup(barName).CommandBar, 1);
        }

        private CommandBarPopup GetSPVisualDevPopup(string commandBarName)
        {
            CommandBar bar = ((CommandBars)_applicationObject.CommandBars)[commandBarName];
            foreach (CommandBarControl control in bar.Controls)
                if (control.Caption == "SPVisualDev") return (CommandBarPopup)control;

            // A missing popup is added as the first control of the bar, as a temporary control.
            CommandBarPopup popup = (CommandBarPopup)bar.Controls.Add(MsoControlType.msoControlPopup, Missing.Value, Missing.Value, 1, true);
            popup.Caption = "SPVisualDev";
            return popup;
        }
    }
}

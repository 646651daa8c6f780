using System;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using SPVisualDev.VSAddin;
using SPVisualDev.VSAddin.Dialogs;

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
        private SpecialSolution m_special_solution;
        private DebugHelper m_debug_helper;

        public SpecialSolution SpecialSolution
        {
            get
            {
                if (m_special_solution == null) m_special_solution = new SpecialSolution(_applicationObject);
                return m_special_solution;
            }
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE2)application;
            _addInInstance = (AddIn)addInInst;
            S_Client_Install = string.Equals(Common.GetInstallationKey("ClientInstall", false), "True", StringComparison.OrdinalIgnoreCase);
            m_debug_helper = new DebugHelper(_applicationObject);

            AddCommand("ArtifactConfig", "Artifact config", "Edit the SPVisualDev settings of the project.", "Project");
            AddCommand("FeatureEditor", "Feature editor", "Edit the feature: its properties, elements and activation dependencies.", "Folder");
            AddCommand("RefreshFeatureFile", "Refresh Feature.xml", "Rewrite Feature.xml and the element manifests of the feature.", "Folder");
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
            if (neededText != vsCommandStatusTextWanted.vsCommandStatusTextWantedNone || !commandName.StartsWith(_addInInstance.ProgID + ".")) return;
            status = vsCommandStatus.vsCommandStatusSupported;
            if (IsEnabled(commandName.Substring(_addInInstance.ProgID.Length + 1))) status |= vsCommandStatus.vsCommandStatusEnabled;
        }

        /// <summary>Whether the command applies to what is selected.</summary>
        private bool IsEnabled(string command)
        {
            switch (command)
            {
                case "ArtifactConfig":
                    return GetSelectedSpecialProject() != null;
                case "FeatureEditor":
                case "RefreshFeatureFile":
                    return GetSelectedFeatureFolder() != null;
                default:
                    return false;
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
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
                    case "FeatureEditor":
                        using (DialogFeatureEditor dlg = new DialogFeatureEditor(GetSelectedFeatureFolder(), this))
                            dlg.ShowDialog();
                        break;
                    case "RefreshFeatureFile":
                        if (!Common.RefreshFeatureFile(GetSelectedFeatureFolder()))
                            throw new Exception("Feature.xml of '" + GetSelectedFeatureFolder().Name + "' could not be refreshed.");
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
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

        public bool BuildProject(Project project, bool WaitForBuildToFinish, bool ReturnFalseOnFailure)
        {
            return Common.BuildProject(project, WaitForBuildToFinish, ReturnFalseOnFailure);
        }

        /// <summary>The one selected node when it is an SPVisualDev project, else null.</summary>
        private Project GetSelectedSpecialProject()
        {
            SelectedItems items = _applicationObject.SelectedItems;
            if (items.Count != 1 || items.Item(1).Project == null) return null;
            return Common.CheckIfSpecialProject(items.Item(1).Project) ? items.Item(1).Project : null;
        }

        /// <summary>The one selected node when it is an item of an SPVisualDev project, else null.</summary>
        private ProjectItem GetSelectedSpecialItem()
        {
            SelectedItems items = _applicationObject.SelectedItems;
            if (items.Count != 1 || items.Item(1).ProjectItem == null) return null;
            return Common.CheckIfSpecialProject(items.Item(1).ProjectItem.ContainingProject) ? items.Item(1).ProjectItem : null;
        }

        /// <summary>The selected folder when it is a feature folder, 12\TEMPLATE\FEATURES\&lt;name&gt;, else null.</summary>
        private ProjectItem GetSelectedFeatureFolder()
        {
            ProjectItem item = GetSelectedSpecialItem();
            if (item == null || item.Kind != Constants.vsProjectItemKindPhysicalFolder) return null;
            string[] path = Common.GetProjectItemPath(item, true).Trim('\\').Split('\\');
            return path.Length == 4 && string.Join("\\", path, 0, 3).Equals(@"12\TEMPLATE\FEATURES", StringComparison.OrdinalIgnoreCase) ? item : null;
        }

        /// <summary>Adds the command, unless it exists, to the SPVisualDev popup of each command bar.</summary>
        private void AddCommand(string name, string buttonText, string tooltip, params string[] commandBars)
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                commands.Item(_addInInstance.ProgID + "." + name, -1);
                return;
            }
            catch (ArgumentException) { }

            object[] contextGUIDS = new object[] { };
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

            CommandBarPopup popup = (CommandBarPopup)bar.Controls.Add(MsoControlType.msoControlPopup, Missing.Value, Missing.Value, 1, true);
            popup.Caption = "SPVisualDev";
            return popup;
        }
    }
}

/*
 * Runs as the template wizard for a new SharePoint artifacts project. After Visual Studio has
 * generated the project, ProjectFinishedGenerating stamps it with global configuration keys: a
 * project marker, namespace suffixes, a new solution id and code-placement flags. It then switches
 * off the debug web server and IIS use, expands the 12\TEMPLATE folder, tells the user what comes
 * next and opens the add-in's artifact configuration dialog. A failure in either RunStarted or
 * ProjectFinishedGenerating ends in a WizardBackoutException, which makes Visual Studio abandon
 * the project creation.
 */
using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.VisualStudio.Web.Application;


namespace SPVisualDev
{
    public class NewSPArtifactsProject : IWizard
    {

        // -------------- Private Variables ---------------
        private DTE m_DTE;
        private string m_project_name;

        // ------------------ Contructor ------------------
        public NewSPArtifactsProject()
        {
        }


        public void RunFinished()
        {
        }

        public void ProjectItemFinishedGenerating(EnvDTE.ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(EnvDTE.Project project)
        {
            try
            {
                // Create artifact projetc

                Common.SetProjectGlobalConfigKey(project, "SPVisualDev_ProjID", "SharePointArtifactsProject", true);
                Common.SetProjectGlobalConfigKey(project, "ASPXPagesNSsuffix", "ApplicationPages", true);
                Common.SetProjectGlobalConfigKey(project, "WebCustomConstrolNSsuffix", "UI.WebControls", true);
                Common.SetProjectGlobalConfigKey(project, "MasterPagesNSsuffix", "MasterPages", true);
                Common.SetProjectGlobalConfigKey(project, "WebPartsNSsuffix", "UI.WebParts",true);
                Common.SetProjectGlobalConfigKey(project, "EventRecNSsuffix", "EventReceivers", true);
                // Each new project gets its own GUID here, in the default lowercase hyphenated
                // form, so two projects made from the template never share a solution id.
                Common.SetProjectGlobalConfigKey(project, "WSPSolutionId", System.Guid.NewGuid().ToString(), true);
                Common.SetProjectGlobalConfigKey(project, "EventRecCodeInFeatureFolder", "True", true);
                Common.SetProjectGlobalConfigKey(project, "WPCodeInFeatureFolder", "True", true);

                // The extender is read with as, so it is null when the project has no
                // "WebApplication" extender; the next line then throws and the catch below backs
                // the wizard out.
                WAProjectExtender _waExt = project.get_Extender("WebApplication") as WAProjectExtender;
                _waExt.StartWebServerOnDebug = false;
                _waExt.UseIIS = false;

                // Expand the template folder that contains "starter" artifacts
                EnvDTE.ProjectItem ArtifactsFolder;
                // Failure here is swallowed on purpose: a missing "12" or "TEMPLATE" item only
                // leaves the folder collapsed and does not cancel the project.
                try
                {
                    ArtifactsFolder = project.ProjectItems.Item("12");
                    ArtifactsFolder.ProjectItems.Item("TEMPLATE").ExpandView();
                }
                catch
                {
                }

                MessageBox.Show("You have now successfully created a new project with default settings. You will now be redirected to the configuration screen where you can change settings for the project.\r\n\r\nMore information about the various settings can be found in the product documentation. When you are ready configuring the project click 'save' and you will be able to start working with your project.\r\n\r\nYou can return anytime to the configuration dialog by right-clicking the project node and then go to SPVisualDev --> Atifact config.", "Project succefully created", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // The add-in registered as "SPVisualDev.Connect" is looked up through DTE, and its
                // Connect object opens the configuration screen for the new project; this happens
                // after the message box, so the user reads the notice first.
                Connect _f = project.DTE.AddIns.Item("SPVisualDev.Connect").Object as Connect;
                _f.ArtifactConfig(project);


            }
            catch (Exception e)
            {
                DialogError.ShowError(e);
                // The error is shown to the user first, then WizardBackoutException tells the
                // template engine to roll back the project creation.
                throw new WizardBackoutException(e.ToString());
            }
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        public void RunStarted(object automationObject, System.Collections.Generic.Dictionary<string, string> replacementsDictionary, Microsoft.VisualStudio.TemplateWizard.WizardRunKind runKind, object[] customParams)
        {
            try
            {
                m_DTE = (DTE)automationObject;
                m_project_name = replacementsDictionary["$projectname$"];
            }
            catch (Exception e)
            {
                // Unlike ProjectFinishedGenerating, no dialog is shown here; a missing
                // $projectname$ token or an automation object that is not a DTE cancels the run at
                // once.
                throw new WizardBackoutException(e.ToString());
            }
        }

        public void BeforeOpeningFile(EnvDTE.ProjectItem projectItem)
        {
        }
    }
}

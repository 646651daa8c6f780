/*
 * Runs as the Visual Studio template wizard for new feature items. When a run starts it keeps the
 * automation object and the item's root name. It also adds a fresh GUID under the $guid10$
 * replacement token, so the template can put a unique identifier into the generated files. The
 * other IWizard callbacks do nothing, and ShouldAddProjectItem accepts every file.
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
using Microsoft.VisualStudio.TemplateWizard;

namespace SPVisualDev
{
    public class NewFeatureWizard : IWizard
    {

        // -------------- Private Variables ---------------
        private DTE m_DTE;
        private string m_feature_name;

        // ------------------ Contructor ------------------
        public NewFeatureWizard()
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
                m_feature_name = replacementsDictionary["$rootname$"];
                // The "D" format gives the hyphenated 36-character form, upper-cased here, and a
                // new value is made on each run.
                replacementsDictionary["$guid10$"] = System.Guid.NewGuid().ToString("D").ToUpper();
            }
            catch (Exception e)
            {
                // Errors are shown and then swallowed, so expansion continues; if the cast or the
                // $rootname$ lookup fails, $guid10$ is never set.
                DialogError.ShowError(e);
            }
        }

        public void BeforeOpeningFile(EnvDTE.ProjectItem projectItem)
        {
        }
    }


}

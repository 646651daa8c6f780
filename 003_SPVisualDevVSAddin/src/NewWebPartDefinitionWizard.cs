/*
 * Implements the Visual Studio template wizard callbacks without changing generation: every hook
 * does nothing and no replacement values are added, so the template's files come out as written.
 */
namespace SPVisualDev.VSAddin
{
    using System.Collections.Generic;
    using EnvDTE;
    using Microsoft.VisualStudio.TemplateWizard;
    using EnvDTE80;

    public class NewWebPartDefinitionWizard : IWizard
    {
        private DTE m_DTE;
        public NewWebPartDefinitionWizard()
        {
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(Project project)
        {
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {

        }

        public void RunFinished()
        {
        }

        public void RunStarted(object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind, object[] customParams)
        {
        }

        // This method is only called for item templates,
        // not for project templates.
        public bool ShouldAddProjectItem(string filePath)
        {
            // Returning true for every path lets the template add each of its files to the
            // project.
            return true;
        }
    }
}

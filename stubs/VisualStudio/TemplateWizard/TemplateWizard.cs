// Stand-in for Visual Studio's Microsoft.VisualStudio.TemplateWizardInterface (IWizard, WizardRunKind,
// WizardBackoutException) and for Microsoft.VisualStudio.Web.Application's WAProjectExtender: the
// types that the add-in's template wizards use. The stand-in's template engine (../Templates.cs) calls them.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind { AsNewItem = 1, AsNewProject = 2 }

    public interface IWizard
    {
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
        void ProjectFinishedGenerating(Project project);
        void ProjectItemFinishedGenerating(ProjectItem projectItem);
        bool ShouldAddProjectItem(string filePath);
        void BeforeOpeningFile(ProjectItem projectItem);
        void RunFinished();
    }

    /// <summary>Thrown by a wizard to have the template engine undo what the template made.</summary>
    public class WizardBackoutException : Exception
    {
        public WizardBackoutException(string message) : base(message) { }
    }
}

namespace Microsoft.VisualStudio.Web.Application
{
    /// <summary>The "WebApplication" extender of a web application project; its values go to the project file.</summary>
    public class WAProjectExtender
    {
        readonly Func<string, string> m_get;
        readonly Action<string, string> m_set;

        public WAProjectExtender(Func<string, string> get, Action<string, string> set)
        {
            m_get = get;
            m_set = set;
        }

        public bool StartWebServerOnDebug
        {
            get { return m_get("StartWebServerOnDebug") != "False"; }
            set { m_set("StartWebServerOnDebug", value.ToString()); }
        }

        public bool UseIIS
        {
            get { return m_get("UseIIS") == "True"; }
            set { m_set("UseIIS", value.ToString()); }
        }
    }
}

/*
 * Wraps a Visual Studio project that passes the special-project check and keeps the state tied to
 * it: an XML settings document, a PushDownManager, connection details and a service proxy that is
 * created on first use. The constructor's order matters: settings are loaded first, then the
 * PushDownManager is built and reads its settings, and the connection details are resolved last.
 * Settings are read and changed in memory through GetUserSettingsValue and SetUserSettingsValue,
 * and changes reach disk only through SaveSettings. ImportSPDlls and callers of ServiceProxy reach
 * the server through the lazily built proxy, which ReloadServiceProxy and Dispose release.
 */
using System;
using System.IO;
using EnvDTE;
using EnvDTE80;
using System.Xml;
using System.ServiceModel;
using System.Collections.Generic;
using VSLangProj;
using VSLangProj80;
using SPVisualDev.VSAddin.Dialogs;

namespace SPVisualDev.VSAddin
{
    public class SpecialProject : IDisposable
    {
        #region PRIVATE VARIABLES

        /// <summary>
        /// The COM project object can become unusable; the Project getter replaces it by looking
        /// the project up again through m_project_name.
        /// </summary>
        private Project m_project;
        private SPVisualDev.VSAddin.Services.MainServiceWrapper m_service_proxy;
        private ConnectionDetailsStruct m_remote_connection;
        private DTE2 m_dte;
        /// <summary>
        /// UniqueName is captured at construction so the project can be found again in the solution
        /// later.
        /// </summary>
        private string m_project_name;
        private SpecialSolution m_special_solution;
        private SPVisualDev.VSAddin.PushDownManager m_push_down;

        /// <summary>
        /// The constructor's LoadSettings call replaces this document. The initial one has no root
        /// element, so the settings accessors depend on that load having run.
        /// </summary>
        private System.Xml.XmlDocument m_user_settings_xml = new XmlDocument();

        #endregion

        #region CONSTRUCTORS

        public SpecialProject(Project project, SpecialSolution specialSolution)
        {
            if (!Common.CheckIfSpecialProject(project))
                throw new Exception("Project is not a SPVisualDev special project.");

            this.m_project = project;
            this.m_dte = project.DTE as DTE2;
            this.m_project_name = project.UniqueName;
            this.SpecialSolution = specialSolution;

            // LoadSettings must run before PushDownManager is created, because the manager's
            // ReadSettings runs next and may read these settings.
            this.LoadSettings();
            this.PushDown = new SPVisualDev.VSAddin.PushDownManager(this);
            this.PushDown.ReadSettings();
            // Connection details are read once here so the UseRemoteServer and UseService checks
            // work before any proxy is built.
            this.m_remote_connection = Common.GetServiceConnection(this);
        }

        #endregion

        #region DESTRUCTOR

        public void Dispose()
        {
            // Only the service proxy is released; the project and the settings document are left
            // as they are.
            if (m_service_proxy != null)
            {
                m_service_proxy.Dispose();
            }
        }

        #endregion

        #region PUBLIC PROPERTIES

        public SpecialSolution SpecialSolution
        {
            get { return m_special_solution; }
            private set { m_special_solution = value; }
        }

        public Project Project
        {
            get
            {
                try
                {
                    // Reading FileName is only a probe: if the COM object has gone stale the
                    // access throws, and the catch looks the project up again by its unique name.
                    string temp_name = m_project.FileName;
                }
                catch
                {
                    m_project = m_dte.Solution.Projects.Item(this.m_project_name);
                }

                return m_project;
            }
        }

        public PushDownManager PushDown
        {
            get { return m_push_down; }
            private set { m_push_down = value; }
        }

        public SPVisualDev.Services.IMainService ServiceProxy
        {
            get 
            {
                // The proxy is built on first use. The connection details are read again at that
                // point, so settings changed after construction take effect.
                if (this.m_service_proxy == null)
                {
                    this.m_remote_connection = Common.GetServiceConnection(this);
                    this.m_service_proxy = new SPVisualDev.VSAddin.Services.MainServiceWrapper(this.m_remote_connection);
                }
                    
                return this.m_service_proxy.ServiceProxy;
            }
        }

        /// <summary>
        /// Disposing and clearing the proxy makes the next ServiceProxy access build a new one. The
        /// connection details are refreshed right away, so RemoteConnection and the flags that
        /// depend on it show current values.
        /// </summary>
        public void ReloadServiceProxy()
        {
            if (m_service_proxy != null)
            {
                m_service_proxy.Dispose();
                m_service_proxy = null;
            }
            m_remote_connection = Common.GetServiceConnection(this);
        }

        #endregion

        #region PUBLIC METHODS

        public List<DialogIncludedAssemblies.IncludeAssemblyStruct> GetIncludedAssemblies()
        {
            List<DialogIncludedAssemblies.IncludeAssemblyStruct> return_value = new List<DialogIncludedAssemblies.IncludeAssemblyStruct>();

            string includedassemblies = Common.GetProjectGlobalConfigKey(this.Project, "IncludedAssemblies");
            VSProject2 proj = (VSProject2)this.Project.Object;

            // Both the configured names and the reference names are lower-cased, so matching
            // ignores case: "MyLib;Other" becomes ["mylib","other"], and a reference named "MyLib"
            // then matches.
            string[] includedassembly = includedassemblies.ToLower().Split(';');
            string[] includedrefassembly = null;

            if (!String.IsNullOrEmpty(GetUserSettingsValue("IncludedReferencedAssemblies")))
            {
                includedrefassembly = GetUserSettingsValue("IncludedReferencedAssemblies").ToLower().Split(';');
            }

            // The References collection is indexed from 1 up to Count.
            for (int i = 1; i <= proj.References.Count;i++)
            {
                Reference reference = proj.References.Item(i);
                DialogIncludedAssemblies.IncludeAssemblyStruct item = new DialogIncludedAssemblies.IncludeAssemblyStruct();
                item.Name = reference.Name;

                // Framework and SharePoint assemblies never appear in the returned list, whatever
                // the configuration says.
                if (reference.Name.StartsWith("System.") || reference.Name == "mscorlib" || reference.Name == "Microsoft.SharePoint"
                                                                                          || reference.Name == "System" || reference.Name.StartsWith("Microsoft.SharePoint."))
                {
                    //skip those references
                    continue;
                }

                if (Array.IndexOf(includedassembly, reference.Name.ToLower()) != -1)
                {
                    item.IncludeInWSP = true;
                }

                if (includedrefassembly != null && Array.IndexOf(includedrefassembly, reference.Name.ToLower()) != -1)
                {
                    item.IncludeWhenBuilding = true;
                }

                return_value.Add(item);
            }

            return return_value;
        }

        public string GetUserSettingsValue(string Key)
        {
            // Key is evaluated as an XPath relative to the root, so a plain name selects the first
            // child element with that name. Null means the key is absent.
            XmlNode n = m_user_settings_xml.DocumentElement.SelectSingleNode(Key);
            if (n != null)
                return n.InnerText;
            else
                return null;
        }

        public void SetUserSettingsValue(string Key, string Value)
        {
            SetUserSettingsValue(Key, Value, false);
        }

        public void SetUserSettingsValue(string Key, string Value, Boolean WriteImmediately)
        {
            // A null value is stored as an empty element, so a later read returns an empty string
            // rather than null.
            if (Value == null)
                Value = string.Empty;

            XmlNode n = m_user_settings_xml.DocumentElement.SelectSingleNode(Key);
            if (n != null)
                n.InnerText = Value;
            else
            {
                // A missing key is added as a new child of the root. Key must be a valid XML
                // element name or CreateElement throws.
                XmlElement e = m_user_settings_xml.CreateElement(Key);
                e.InnerText = Value;
                m_user_settings_xml.DocumentElement.AppendChild(e);
            }

            if (WriteImmediately)
            {
                this.SaveSettings();
            }
        }

        public void LoadSettings()
        {
            if(this.m_project == null)
                throw new NullReferenceException("No project assigned.");

            // LocalPath is concatenated directly with the file name, so it is expected to end with
            // a directory separator.
            string path = (m_project.Properties.Item("LocalPath").Value).ToString() + "projsettings.xml";

            try
            {
                XmlDocument d = new XmlDocument();

                // projsettings.xml is preferred when it exists; otherwise
                // spvisualdev_proj.spvdinfo is used.
                if (!File.Exists(path))
                {
                    path = (this.m_project.Properties.Item("LocalPath").Value).ToString() + "spvisualdev_proj.spvdinfo";
                }

                // When neither file exists, an empty Settings document is created and written
                // under the spvdinfo name, so later saves find a file.
                if (!File.Exists(path))
                {
                    d.LoadXml("<Settings></Settings>");
                    d.Save(path);
                }
                else
                {
                    d.Load(path);
                }

                this.m_user_settings_xml = d;
            }
            catch (Exception exc)
            {
                // Any load or create failure is rethrown with the resolved path added to the
                // message.
                throw new Exception("Failed to create load settings file at " + path + ". " + exc.Message);
            }
        }

        public void SaveSettings()
        {
            if(this.m_project == null)
                throw new NullReferenceException("No project assigned.");

            // The path is built from the Project getter, which re-resolves a stale project, unlike
            // LoadSettings, which reads m_project directly.
            string path = (this.Project.Properties.Item("LocalPath").Value).ToString() + "projsettings.xml";

            try
            {
                // The same fallback as LoadSettings, so the document is written back to whichever
                // file it was loaded from.
                if (!File.Exists(path))
                {
                    path = (this.Project.Properties.Item("LocalPath").Value).ToString() + "spvisualdev_proj.spvdinfo";
                }

                m_user_settings_xml.Save(path);
            }
            catch (Exception exc)
            {
                throw new Exception("Failed to create load settings file at " + path + ". " + exc.Message);
            }
        }

        /// <summary>
        /// Copies the SharePoint assemblies (ISAPI\Microsoft.SharePoint*.dll) of the connected
        /// server's 12 hive into the project's SPDlls folder and references them.
        /// </summary>
        public void ImportSPDlls()
        {
            string folder = this.Project.Properties.Item("LocalPath").Value.ToString() + "SPDlls";
            Directory.CreateDirectory(folder);
            // Each server file is checked in turn; only names that start with Microsoft.SharePoint
            // and end in .dll, compared without case, are copied.
            foreach (string file in this.ServiceProxy.EnumerateFilesIn12HiveDirectory("ISAPI"))
            {
                if (!file.StartsWith("Microsoft.SharePoint", StringComparison.OrdinalIgnoreCase) || !file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;
                using (Stream source = this.ServiceProxy.GetFileIn12Hive(@"ISAPI\" + file))
                using (FileStream target = File.Create(folder + "\\" + file))
                    source.CopyTo(target);
                ((VSProject2)this.Project.Object).References.Add(folder + "\\" + file);
            }
        }

        /// <summary>
        /// This reflects only the solution-level setting, without looking at this project's own
        /// connection.
        /// </summary>
        public Boolean IsRemoteConfigFromSolution
        {
            get
            {
                return this.SpecialSolution.UseRemoteServer;
            }
        }

        public Boolean UseRemoteServer
        {
            get
            {
                // A non-empty address in this project's connection is enough to count as remote,
                // even when the solution does not use a remote server.
                if (!String.IsNullOrEmpty(RemoteConnection.Address) || this.SpecialSolution.UseRemoteServer)
                    return true;
                else
                    return false;
            }
        }

        public Boolean UseService
        {
            get
            {
                // The service is also used without a remote server when a non-zero port is
                // configured.
                if (UseRemoteServer || (RemoteConnection.Port != 0))
                    return true;
                else
                    return false;
            }
        }

        public ConnectionDetailsStruct RemoteConnection
        {
            get
            {
                return m_remote_connection;
            }
        }

        #endregion
    }
}

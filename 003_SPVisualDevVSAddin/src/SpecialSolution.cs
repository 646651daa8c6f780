/*
 * Tracks the open solution for the add-in. It caches one SpecialProject per project, keyed by the
 * project's unique name, and keeps solution-level settings as child elements of a Settings root in
 * an XML file beside the solution. The settings document is loaded on first use, and changes stay
 * in memory until a call asks for a write. Dispose disposes every cached project but does not save
 * the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;

namespace SPVisualDev.VSAddin
{
    /// <summary>
    /// The open solution as the add-in sees it: one SpecialProject per SPVisualDev project, and the
    /// solution-level settings, kept in spvisualdev_sln.spvdinfo beside the solution file.
    /// </summary>
    public class SpecialSolution : IDisposable
    {
        private DTE2 m_dte;
        /// <summary>
        /// Keyed by UniqueName, so each project is wrapped once and later lookups return the same
        /// instance until Dispose clears the cache.
        /// </summary>
        private Dictionary<string, SpecialProject> m_projects = new Dictionary<string, SpecialProject>();
        private XDocument m_settings;

        public SpecialSolution(DTE2 dte)
        {
            m_dte = dte;
        }

        /// <summary>The SpecialProject of an SPVisualDev project; null for no project.</summary>
        public SpecialProject GetSpecialProject(Project project)
        {
            if (project == null) return null;
            SpecialProject specialProject;
            // The wrapper is created on the first request and reused after that.
            if (!m_projects.TryGetValue(project.UniqueName, out specialProject))
                m_projects[project.UniqueName] = specialProject = new SpecialProject(project, this);
            return specialProject;
        }

        /// <summary>True when the solution's deploy target is another server.</summary>
        public bool UseRemoteServer
        {
            // A stored empty string counts as no remote server, and setting the key to null stores
            // "", which also reads as local.
            get { return !string.IsNullOrEmpty(GetUserSettingsValue("DeployTargetServerAddress")); }
        }

        private string SettingsFile
        {
            // The file lives in the solution's directory, so it depends on Solution.FullName.
            get { return Path.GetDirectoryName(m_dte.Solution.FullName) + "\\spvisualdev_sln.spvdinfo"; }
        }

        private XDocument Settings
        {
            get
            {
                // Loaded once; a missing file gives an empty Settings root that exists only in
                // memory, and later changes to the file on disk are not re-read.
                if (m_settings == null)
                    m_settings = File.Exists(SettingsFile) ? XDocument.Load(SettingsFile) : new XDocument(new XElement("Settings"));
                return m_settings;
            }
        }

        public string GetUserSettingsValue(string Key)
        {
            XElement setting = Settings.Root.Element(Key);
            // Returns null when the key is absent and "" when it is present but empty.
            return setting == null ? null : setting.Value;
        }

        public void SetUserSettingsValue(string Key, string Value)
        {
            SetUserSettingsValue(Key, Value, false);
        }

        public void SetUserSettingsValue(string Key, string Value, bool WriteImmediately)
        {
            // Null is stored as "" because SetElementValue with null would remove the element
            // instead of setting it.
            Settings.Root.SetElementValue(Key, Value ?? string.Empty);
            // The whole document is saved at once, so an unsaved change is written only by a later
            // call that passes true.
            if (WriteImmediately) Settings.Save(SettingsFile);
        }

        public void Dispose()
        {
            foreach (SpecialProject project in m_projects.Values) project.Dispose();
            m_projects.Clear();
        }
    }
}

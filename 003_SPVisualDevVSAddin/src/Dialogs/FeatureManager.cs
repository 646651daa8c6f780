using System;
using System.Collections.Generic;
using System.Xml;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Reads and writes a feature folder's Feature.xml and the element manifests it names.
    /// </summary>
    public class FeatureManager
    {
        private ProjectItem m_feature_folder;
        private XmlDocument m_feature_xml;
        private Dictionary<string, XmlDocument> m_manifests = new Dictionary<string, XmlDocument>();

        public FeatureManager(ProjectItem FeatureFolder)
        {
            m_feature_folder = FeatureFolder;
        }

        public void ReadContent()
        {
            m_feature_xml = new XmlDocument();
            m_feature_xml.Load(Common.GetProjectItemPath(m_feature_folder.ProjectItems.Item("Feature.xml")));
            m_manifests.Clear();
            foreach (XmlElement manifest in m_feature_xml.GetElementsByTagName("ElementManifest", Common.C_MS_SHAREPOINT_XMLNS))
            {
                XmlDocument elements = new XmlDocument();
                elements.Load(Common.GetProjectItemPath(m_feature_folder) + "\\" + manifest.GetAttribute("Location"));
                m_manifests[manifest.GetAttribute("Location")] = elements;
            }
        }

        /// <summary>
        /// Saves Feature.xml and the manifests. Unless SkipCheckOut, each file is first checked out
        /// of source control, and one whose check-out is declined is not written.
        /// </summary>
        public void WriteContent(bool SkipCheckOut)
        {
            Write(m_feature_folder.ProjectItems.Item("Feature.xml"), m_feature_xml, SkipCheckOut);
            foreach (KeyValuePair<string, XmlDocument> manifest in m_manifests)
            {
                ProjectItem item = m_feature_folder;
                foreach (string part in manifest.Key.Split('\\', '/')) item = item.ProjectItems.Item(part);
                Write(item, manifest.Value, SkipCheckOut);
            }
        }

        private static void Write(ProjectItem item, XmlDocument document, bool SkipCheckOut)
        {
            if (SkipCheckOut || Common.CheckOutItemFromSCC(item))
                Common.SaveXmlIndented(ref document, Common.GetProjectItemPath(item));
        }
    }
}

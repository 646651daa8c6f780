/*
 * Loads a feature's Feature.xml, plus each element manifest it lists, into XmlDocuments keyed by
 * manifest location, and wraps every child element of a manifest in an ElementInfo with a running
 * ID. Callers run ReadContent first, then change elements, feature attributes and activation
 * dependencies in memory, and finally call WriteContent. WriteContent adds missing manifest,
 * element-file and dependency entries to Feature.xml before saving it and each manifest.
 * GenerateEventReceivers links list templates and content types to code classes through a Category
 * attribute and builds the project when that link changes. It then merges receiver XML returned by
 * Common.RefreshEventReceivers back into the manifests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Reads and writes a feature folder's Feature.xml and the element manifests it names. Elements
    /// are added and removed in memory and written by WriteContent; RemoveElement with Commit removes
    /// the element from its manifest on disk at once. The default code folder and namespace are kept
    /// in the project settings.
    /// </summary>
    public class FeatureManager
    {
        /// <summary>
        /// This may be null when the one-argument constructor is used. In that case the default
        /// code folder and namespace are never read from or stored in the user settings.
        /// </summary>
        private SpecialProject m_project;
        private ProjectItem m_feature_folder;
        private XmlDocument m_feature_xml;
        /// <summary>
        /// Keys are the Location attributes as written in Feature.xml, compared without case, so
        /// two locations differing only in case share one document.
        /// </summary>
        private Dictionary<string, XmlDocument> m_manifests = new Dictionary<string, XmlDocument>(StringComparer.OrdinalIgnoreCase);
        private List<ElementInfo> m_elements = new List<ElementInfo>();
        private List<Guid> m_activation_dependencies = new List<Guid>();
        /// <summary>
        /// This counter is not reset by ReadContent, so IDs stay unique across reloads of the same
        /// manager, and a higher ID always means the element was registered later.
        /// </summary>
        private int m_next_id = 1;

        public FeatureManager(ProjectItem FeatureFolder) : this(null, FeatureFolder)
        {
        }

        public FeatureManager(SpecialProject Project, ProjectItem FeatureFolder)
        {
            m_project = Project;
            m_feature_folder = FeatureFolder;
        }

        /// <summary>
        /// This must run before any member that reads m_feature_xml. Each manifest path is the
        /// feature folder's path joined with its Location attribute, and a manifest that fails to
        /// load throws out of the method after the earlier manifests have already been stored.
        /// </summary>
        public void ReadContent()
        {
            m_feature_xml = new XmlDocument();
            m_feature_xml.Load(Common.GetProjectItemPath(m_feature_folder.ProjectItems.Item("Feature.xml")));
            m_manifests.Clear();
            m_elements.Clear();
            foreach (XmlElement manifest in m_feature_xml.GetElementsByTagName("ElementManifest", Common.C_MS_SHAREPOINT_XMLNS))
            {
                XmlDocument elements = new XmlDocument();
                elements.Load(Common.GetProjectItemPath(m_feature_folder) + "\\" + manifest.GetAttribute("Location"));
                m_manifests[manifest.GetAttribute("Location")] = elements;
                // Only element children become ElementInfos. Comments and whitespace are skipped,
                // which RemoveElement relies on when it counts positions.
                foreach (XmlNode node in elements.DocumentElement.ChildNodes)
                    if (node is XmlElement) NewElementInfo(manifest.GetAttribute("Location"), (XmlElement)node, false);
            }
            // The project's code model is walked only when a list template or content type exists,
            // since only those elements get attached receiver classes.
            if (m_elements.Exists(delegate(ElementInfo e) { return e.ElementName == "ListTemplate" || e.ElementName == "ContentType"; }))
                ReadAttachedEventReceiverClasses(m_feature_folder.ContainingProject.CodeModel.CodeElements);
            m_activation_dependencies.Clear();
            // The activation dependency list is rebuilt from the file on every read. A FeatureId
            // that is not a valid GUID makes the Guid constructor throw.
            foreach (XmlElement dependency in m_feature_xml.GetElementsByTagName("ActivationDependency", Common.C_MS_SHAREPOINT_XMLNS))
                m_activation_dependencies.Add(new Guid(Common.GetXmlAttribute(dependency, "FeatureId")));
        }

        /// <summary>
        /// Saves Feature.xml and the manifests. Unless SkipCheckOut, each file is first checked out
        /// of source control, and one whose check-out is declined is not written. Feature.xml then
        /// lists every manifest, the activation dependencies, and as element files the files in the
        /// feature's subfolders but Resources.
        /// </summary>
        public void WriteContent(bool SkipCheckOut)
        {
            XmlElement root = m_feature_xml.DocumentElement;
            // ElementManifests is created when missing. Both newly added manifests and newly found
            // element files are appended to it.
            XmlElement manifests = GetFeatureChild("ElementManifests", true);
            foreach (string location in m_manifests.Keys)
                if (FindFeatureXmlEntry("ElementManifest", location) == null)
                    AppendFeatureXmlEntry(manifests, "ElementManifest", "Location", location);
            // Entries are only added here, never removed. A file already listed as a manifest is
            // not listed again as an element file, and stale entries are dropped only through
            // RemoveFeatureXMLElementFile.
            foreach (string file in GetElementFiles(m_feature_folder, ""))
                if (FindFeatureXmlEntry("ElementManifest", file) == null && FindFeatureXmlEntry("ElementFile", file) == null)
                    AppendFeatureXmlEntry(manifests, "ElementFile", "Location", file);

            // The node is created only when there is something to write. An existing node is
            // emptied and refilled from the list, each GUID in upper-case format D (hyphens, no
            // braces).
            XmlElement dependencies = GetFeatureChild("ActivationDependencies", m_activation_dependencies.Count > 0);
            if (dependencies != null)
            {
                dependencies.RemoveAll();
                foreach (Guid id in m_activation_dependencies)
                    AppendFeatureXmlEntry(dependencies, "ActivationDependency", "FeatureId", id.ToString("D").ToUpper());
                // For example, with an empty list and an existing ActivationDependencies node, the
                // node is emptied and then taken out of Feature.xml entirely.
                if (m_activation_dependencies.Count == 0) root.RemoveChild(dependencies);
            }

            // Feature.xml is saved before the manifests. A declined check-out skips only that one
            // file, and the manifests are still written.
            CommitChangesToFeatureXML(SkipCheckOut);
            foreach (KeyValuePair<string, XmlDocument> manifest in m_manifests)
                WriteManifest(manifest.Key, manifest.Value, SkipCheckOut);
            // After saving, no element counts as new, which tells RemoveElement that its node is
            // now on disk.
            foreach (ElementInfo element in m_elements) element.New = false;

            // Both settings use the per-feature key built by SettingsKey, and are stored only when
            // a project was given.
            if (m_project != null)
            {
                m_project.SetUserSettingsValue(SettingsKey("FeatureDefaultCodeFolder"), FeatureDefaultCodeFolder, false);
                m_project.SetUserSettingsValue(SettingsKey("FeatureDefaultCodeNamespace"), FeatureDefaultCodeNamespace, true);
            }
        }

        public void CommitChangesToFeatureXML()
        {
            CommitChangesToFeatureXML(false);
        }

        /// <summary>
        /// When the check-out is declined, the document stays changed in memory but the file on
        /// disk is left unchanged.
        /// </summary>
        private void CommitChangesToFeatureXML(bool SkipCheckOut)
        {
            ProjectItem item = m_feature_folder.ProjectItems.Item("Feature.xml");
            if (SkipCheckOut || Common.CheckOutItemFromSCC(item))
                Common.SaveXmlIndented(ref m_feature_xml, Common.GetProjectItemPath(item));
        }

        /// <summary>A manifest not yet on disk is created and added to the feature folder.</summary>
        private void WriteManifest(string Location, XmlDocument document, bool SkipCheckOut)
        {
            // Location may include subfolders, for example "Sub\Elements.xml", which is joined to
            // the feature folder's path as is.
            string path = Common.GetProjectItemPath(m_feature_folder) + "\\" + Location;
            // A new file is saved and added to the project without any check-out.
            if (!File.Exists(path))
            {
                Common.SaveXmlIndented(ref document, path);
                m_feature_folder.ProjectItems.AddFromFile(path);
                return;
            }
            ProjectItem item = m_feature_folder;
            // For an existing file, the project item is found by walking one path part at a time
            // from the feature folder, splitting on either slash.
            foreach (string part in Location.Split('\\', '/')) item = item.ProjectItems.Item(part);
            if (SkipCheckOut || Common.CheckOutItemFromSCC(item))
                Common.SaveXmlIndented(ref document, path);
        }

        /// <summary>Files under the feature's subfolders, Resources and code files left out, as "folder\file".</summary>
        private static List<string> GetElementFiles(ProjectItem Folder, string RelativePath)
        {
            List<string> files = new List<string>();
            foreach (ProjectItem item in Folder.ProjectItems)
            {
                if (item.Kind == Constants.vsProjectItemKindPhysicalFolder)
                {
                    // At the feature folder's own level, files are skipped and a folder named
                    // Resources in any case is not entered, while deeper levels enter every
                    // folder. For example, Images\logo.png and Layouts\Sub\page.aspx are returned,
                    // but Feature.xml and Images\Code.cs are not.
                    if (RelativePath != "" || string.Compare(item.Name, "Resources", true) != 0)
                        files.AddRange(GetElementFiles(item, RelativePath + item.Name + "\\"));
                }
                else if (RelativePath != "" && string.Compare(Path.GetExtension(item.Name), ".cs", true) != 0)
                    files.Add(RelativePath + item.Name);
            }
            return files;
        }

        /// <summary>
        /// Removes the ElementFile entries of the path; with IsFolder, those of every file under it.
        /// </summary>
        public void RemoveFeatureXMLElementFile(string Path, bool IsFolder)
        {
            // Matches are collected first and removed afterwards, because the list returned by
            // GetElementsByTagName is live and removing nodes while walking it would skip entries.
            List<XmlElement> entries = new List<XmlElement>();
            foreach (XmlElement entry in m_feature_xml.GetElementsByTagName("ElementFile", Common.C_MS_SHAREPOINT_XMLNS))
            {
                string location = Common.GetXmlAttribute(entry, "Location");
                // For example, Path "Images" with IsFolder matches "Images\a.png" and
                // "images\sub\b.png" but not "ImagesOld\c.png", because the separator is part of
                // the prefix.
                if (string.Compare(location, Path, true) == 0 || (IsFolder && location.StartsWith(Path + "\\", StringComparison.OrdinalIgnoreCase)))
                    entries.Add(entry);
            }
            foreach (XmlElement entry in entries) entry.ParentNode.RemoveChild(entry);
        }

        /// <summary>
        /// Only direct children of the root are checked, matched by local name whatever their
        /// namespace. A created child is appended last, in the SharePoint namespace.
        /// </summary>
        private XmlElement GetFeatureChild(string Name, bool Create)
        {
            foreach (XmlNode node in m_feature_xml.DocumentElement.ChildNodes)
                if (node.LocalName == Name) return (XmlElement)node;
            if (!Create) return null;
            return (XmlElement)m_feature_xml.DocumentElement.AppendChild(m_feature_xml.CreateElement(Name, Common.C_MS_SHAREPOINT_XMLNS));
        }

        /// <summary>
        /// Searches the whole Feature.xml rather than only ElementManifests, and compares Location
        /// without case.
        /// </summary>
        private XmlElement FindFeatureXmlEntry(string Name, string Location)
        {
            foreach (XmlElement entry in m_feature_xml.GetElementsByTagName(Name, Common.C_MS_SHAREPOINT_XMLNS))
                if (string.Compare(Common.GetXmlAttribute(entry, "Location"), Location, true) == 0) return entry;
            return null;
        }

        private void AppendFeatureXmlEntry(XmlElement Parent, string Name, string Attribute, string Value)
        {
            XmlElement entry = m_feature_xml.CreateElement(Name, Common.C_MS_SHAREPOINT_XMLNS);
            entry.SetAttribute(Attribute, Value);
            Parent.AppendChild(entry);
        }

        public IEnumerable<ElementInfo> GetAllElements()
        {
            // Returns a copy, so callers can remove elements while looping over the result.
            return new List<ElementInfo>(m_elements);
        }

        /// <summary>
        /// Adds the element, given as XML in the SharePoint namespace by default, to the manifest
        /// (Elements.xml when null), which is created when the feature has none of that name.
        /// </summary>
        public ElementInfo AddElement(string ElementFileName, string ElementXml)
        {
            if (string.IsNullOrEmpty(ElementFileName)) ElementFileName = "Elements.xml";
            XmlDocument manifest;
            // The lookup ignores case through the dictionary's comparer, so "elements.xml" finds
            // an existing "Elements.xml".
            if (!m_manifests.TryGetValue(ElementFileName, out manifest))
            {
                manifest = new XmlDocument();
                manifest.AppendChild(manifest.CreateXmlDeclaration("1.0", "utf-8", null));
                manifest.AppendChild(manifest.CreateElement("Elements", Common.C_MS_SHAREPOINT_XMLNS));
                m_manifests[ElementFileName] = manifest;
            }

            // Binding the default namespace lets an unprefixed fragment such as <Field Name="X"/>
            // be read as an element in the SharePoint namespace.
            XmlNamespaceManager namespaces = new XmlNamespaceManager(manifest.NameTable);
            namespaces.AddNamespace("", Common.C_MS_SHAREPOINT_XMLNS);
            using (XmlReader reader = new XmlTextReader(ElementXml, XmlNodeType.Element, new XmlParserContext(null, namespaces, null, XmlSpace.None)))
            {
                // The fragment's first node is appended to the manifest root in memory and
                // registered as new, so it reaches disk only through WriteContent.
                XmlElement element = (XmlElement)manifest.DocumentElement.AppendChild(manifest.ReadNode(reader));
                return NewElementInfo(ElementFileName, element, true);
            }
        }

        /// <summary>
        /// Called while reading with New false and while adding with New true. The ID is taken from
        /// the shared counter before the element is stored.
        /// </summary>
        private ElementInfo NewElementInfo(string ElementFileName, XmlElement Element, bool New)
        {
            ElementInfo info = new ElementInfo();
            info.ID = m_next_id++;
            info.ElementName = Element.LocalName;
            info.ElementFileName = ElementFileName;
            info.XmlElementNode = Element;
            info.New = New;
            info.Manager = this;
            m_elements.Add(info);
            return info;
        }

        /// <summary>
        /// Removes the element; with Commit its manifest on disk is written at once without it. Elements
        /// not yet saved stay out of the file until WriteContent.
        /// </summary>
        public void RemoveElement(int ID, bool Commit)
        {
            // An unknown ID does nothing.
            ElementInfo info = m_elements.Find(delegate(ElementInfo e) { return e.ID == ID; });
            if (info == null) return;
            // its place on disk: the saved elements of the manifest keep the order of their IDs
            int index = m_elements.FindAll(delegate(ElementInfo e) { return !e.New && e.ID < ID && string.Equals(e.ElementFileName, info.ElementFileName, StringComparison.OrdinalIgnoreCase); }).Count;
            m_elements.Remove(info);
            // The node also leaves the in-memory manifest, so a later WriteContent omits it as
            // well.
            info.XmlElementNode.ParentNode.RemoveChild(info.XmlElementNode);
            string path = Common.GetProjectItemPath(m_feature_folder) + "\\" + info.ElementFileName;
            // Only a saved element is looked for on disk. Loading the file fresh, instead of
            // writing the in-memory document, keeps other pending edits of that manifest off disk.
            if (Commit && !info.New && File.Exists(path))
            {
                XmlDocument manifest = new XmlDocument();
                manifest.Load(path);
                // "*" selects element children only, matching how ReadContent skipped other node
                // kinds, so the computed index lines up with the file.
                XmlNode node = manifest.DocumentElement.SelectNodes("*")[index];
                node.ParentNode.RemoveChild(node);
                // This write always asks for a check-out, and a declined check-out leaves the file
                // unchanged.
                WriteManifest(info.ElementFileName, manifest, false);
            }
        }

        /// <summary>
        /// Gives the classes newly attached to a list template or content type the Category that the
        /// worker looks for (see EventReceiverCategory) and takes it from those detached; after such a
        /// change the project is built. Then each manifest's receivers are made afresh from the built
        /// assembly, those of this assembly dropped first, so that a renamed class leaves none behind.
        /// </summary>
        public void GenerateEventReceivers()
        {
            Project project = m_feature_folder.ContainingProject;
            bool changed = false;
            // First pass: any class attached when read but missing from the current list, compared
            // by FullName, loses its Category attribute.
            foreach (ElementInfo element in m_elements)
                foreach (CodeClass c in element.AttachedEventReceiverClassesInit)
                    if (!element.AttachedEventReceiverClasses.Exists(delegate(CodeClass n) { return n.FullName == c.FullName; }))
                    {
                        SetCategory(c, null);
                        changed = true;
                    }
            foreach (ElementInfo element in m_elements)
            {
                // Second pass: any newly attached class gets the element's category. Init is then
                // reset to the current list, so a repeated call finds no change and does not
                // rebuild.
                foreach (CodeClass c in element.AttachedEventReceiverClasses)
                    if (!element.AttachedEventReceiverClassesInit.Exists(delegate(CodeClass n) { return n.FullName == c.FullName; }))
                    {
                        SetCategory(c, EventReceiverCategory(element));
                        changed = true;
                    }
                element.AttachedEventReceiverClassesInit = new List<CodeClass>(element.AttachedEventReceiverClasses);
            }
            if (changed) Common.BuildProject(project, true, false);

            // The trailing comma makes starts-with match this assembly only. For example, "MyLib,"
            // matches "MyLib, Version=..." but not "MyLibExtra, Version=...".
            string assembly = project.Properties.Item("AssemblyName").Value + ",";
            foreach (XmlDocument manifest in m_manifests.Values)
            {
                // The work is done on a clone, so the manifest keeps its own element nodes, and
                // only receiver parts are copied back by MergeReceivers.
                XmlDocument input = (XmlDocument)manifest.Clone();
                XmlNamespaceManager ns = EventNamespaces(input);
                // Receivers are looked up in both the SharePoint and the events namespace. ToList
                // fixes the set before any node is removed.
                foreach (XmlNode receiver in input.SelectNodes("//ns:Receiver[starts-with(ns:Assembly, '" + assembly + "')] | //spe:Receiver[starts-with(spe:Assembly, '" + assembly + "')]", ns).Cast<XmlNode>().ToList())
                    receiver.ParentNode.RemoveChild(receiver);
                // The call gets Feature.xml, the cleaned manifest, the built assembly's path, the
                // folder name and the feature ID. Its second item is read as the refreshed
                // manifest XML.
                string[] result = Common.RefreshEventReceivers(m_feature_xml.OuterXml, input.OuterXml, Common.GetTargetPath(project), m_feature_folder.Name, FeatureID);
                // A null result ends the method at once, so manifests after this one are not
                // refreshed.
                if (result == null) return;
                input.LoadXml(result[1]);
                MergeReceivers(manifest, input);
            }
        }

        /// <summary>"FEATUREID_LISTNAME" (the feature ID without hyphens) for a list template, the ID for a content type.</summary>
        private string EventReceiverCategory(ElementInfo Element)
        {
            if (Element.ElementName == "ContentType") return Common.GetXmlAttribute(Element.XmlElementNode, "ID");
            // For example, feature ID "{ab-cd}" and list name "Tasks" give "{abcd}", then "abcd"
            // after trimming, and finally "ABCD_TASKS".
            return FeatureID.Replace("-", "").Trim('{', '}').ToUpper() + "_" + Common.GetXmlAttribute(Element.XmlElementNode, "Name").ToUpper();
        }

        /// <summary>Takes the class's Category attribute away and, unless Category is null, writes it anew.</summary>
        private static void SetCategory(CodeClass Class, string Category)
        {
            // The attribute may be written short or fully qualified. Only the first match is
            // deleted, and the break stops the loop over the collection that Delete has just
            // changed.
            foreach (CodeElement attribute in Class.Attributes)
                if (attribute.Name == "Category" || attribute.Name == "System.ComponentModel.Category")
                {
                    ((CodeAttribute)attribute).Delete();
                    break;
                }
            // The value is passed as C# source text, hence the added quotes. Position -1 places
            // the attribute after the existing ones.
            if (Category != null) Class.AddAttribute("System.ComponentModel.Category", "\"" + Category + "\"", -1);
        }

        /// <summary>
        /// The project's classes that carry the Category of one of the list templates or content types
        /// become their attached event receiver classes.
        /// </summary>
        private void ReadAttachedEventReceiverClasses(CodeElements Elements)
        {
            // Only namespace members are descended into; a class's own members are not walked.
            foreach (CodeElement e in Elements)
            {
                if (e is CodeNamespace) ReadAttachedEventReceiverClasses(((CodeNamespace)e).Members);
                if (!(e is CodeClass)) continue;
                foreach (CodeElement attribute in ((CodeClass)e).Attributes)
                {
                    if (attribute.Name != "Category" && attribute.Name != "System.ComponentModel.Category") continue;
                    // Value is the argument's source text, so the quotes are trimmed before the
                    // case-insensitive comparison with each element's category.
                    string category = ((CodeAttribute)attribute).Value.Trim('"');
                    foreach (ElementInfo element in m_elements)
                        if ((element.ElementName == "ListTemplate" || element.ElementName == "ContentType") && string.Compare(EventReceiverCategory(element), category, true) == 0)
                        {
                            // Each matching class goes into both lists, so GenerateEventReceivers
                            // sees no change for it until the user edits the current list.
                            element.AttachedEventReceiverClasses.Add((CodeClass)e);
                            element.AttachedEventReceiverClassesInit.Add((CodeClass)e);
                        }
                }
            }
        }

        /// <summary>
        /// A new manager is made per document because it is bound to that document's NameTable.
        /// </summary>
        private static XmlNamespaceManager EventNamespaces(XmlDocument Document)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(Document.NameTable);
            ns.AddNamespace("ns", Common.C_MS_SHAREPOINT_XMLNS);
            ns.AddNamespace("spe", Common.C_MS_SHAREPOINT_EVENTS_NS);
            return ns;
        }

        /// <summary>
        /// Puts the receivers of the worker's manifest into ours: the list receivers and each content
        /// type's XmlDocuments. Our element nodes stay, as the property sheets hold them.
        /// </summary>
        private static void MergeReceivers(XmlDocument Manifest, XmlDocument Result)
        {
            XmlNamespaceManager ns = EventNamespaces(Manifest);
            // All Receivers blocks under the root are replaced as a whole. Existing ones are fixed
            // by ToList and removed, then every block from the result is imported.
            foreach (XmlNode receivers in Manifest.SelectNodes("ns:Elements/ns:Receivers", ns).Cast<XmlNode>().ToList())
                Manifest.DocumentElement.RemoveChild(receivers);
            foreach (XmlNode receivers in Result.SelectNodes("ns:Elements/ns:Receivers", EventNamespaces(Result)))
                Manifest.DocumentElement.AppendChild(Manifest.ImportNode(receivers, true));
            // Each content type is matched by ID: its XmlDocuments is replaced when both sides
            // have one, removed when only ours has it, and added when only the result has it.
            foreach (XmlElement contentType in Manifest.SelectNodes("ns:Elements/ns:ContentType", ns))
            {
                XmlNode old = contentType.SelectSingleNode("ns:XmlDocuments", ns);
                XmlNode fresh = Result.SelectSingleNode("ns:Elements/ns:ContentType[@ID='" + contentType.GetAttribute("ID") + "']/ns:XmlDocuments", EventNamespaces(Result));
                if (fresh != null) fresh = Manifest.ImportNode(fresh, true);
                if (old != null && fresh != null) contentType.ReplaceChild(fresh, old);
                else if (old != null) contentType.RemoveChild(old);
                else if (fresh != null) contentType.AppendChild(fresh);
            }
        }

        /// <summary>
        /// Returns the live list, so callers add or remove dependencies directly, and WriteContent
        /// writes whatever it then holds.
        /// </summary>
        public ICollection<Guid> ActivationDependencies
        {
            get { return m_activation_dependencies; }
        }

        /// <summary>The project's built assembly name; empty before it is built.</summary>
        public string AssemblyStrongName
        {
            get
            {
                // Any exception, such as an unbuilt project, gives an empty string.
                try { return Common.GetTargetBuildAssemblyName(m_feature_folder.ContainingProject, true); }
                catch { return string.Empty; }
            }
        }

        private string GetAttribute(string Name)
        {
            return Common.GetXmlAttribute(m_feature_xml.DocumentElement, Name);
        }

        private void SetAttribute(string Name, string Value)
        {
            Common.SetXmlAttribute(m_feature_xml.DocumentElement, Name, Value, true);
        }

        /// <summary>
        /// Every Feature* string property reads and writes the attribute of the same name on the
        /// Feature root element.
        /// </summary>
        public string FeatureID { get { return GetAttribute("Id"); } set { SetAttribute("Id", value); } }
        public string FeatureTitle { get { return GetAttribute("Title"); } set { SetAttribute("Title", value); } }
        public string FeatureDescription { get { return GetAttribute("Description"); } set { SetAttribute("Description", value); } }
        public string FeatureScope { get { return GetAttribute("Scope"); } set { SetAttribute("Scope", value); } }
        public string FeatureVersion { get { return GetAttribute("Version"); } set { SetAttribute("Version", value); } }
        public string FeatureDefaultResourceFile { get { return GetAttribute("DefaultResourceFile"); } set { SetAttribute("DefaultResourceFile", value); } }
        public string FeatureEventReceiverAssembly { get { return GetAttribute("ReceiverAssembly"); } set { SetAttribute("ReceiverAssembly", value); } }
        public string FeatureEventReceiverClass { get { return GetAttribute("ReceiverClass"); } set { SetAttribute("ReceiverClass", value); } }

        /// <summary>Hidden="TRUE" in any case; False is written only over an existing attribute.</summary>
        public bool FeatureHidden
        {
            // The comparison ignores case, so "true", "TRUE" and "True" all read as hidden.
            get { return string.Compare(GetAttribute("Hidden"), "True", true) == 0; }
            set { SetAttribute("Hidden", value ? "TRUE" : (GetAttribute("Hidden") == "" ? "" : "FALSE")); }
        }

        /// <summary>
        /// Null means not yet loaded. The first getter call fills it from the user settings.
        /// </summary>
        private string m_default_code_folder;
        private string m_default_code_namespace;

        private string SettingsKey(string Name)
        {
            // For example, a folder named "My Feature" gives "FeatureDefaultCodeFolder_My_Feature"
            // when no characters are filtered out.
            return Name + "_" + Common.FilterIllegalCharsInFileName(m_feature_folder.Name).Replace(" ", "_");
        }

        public string FeatureDefaultCodeFolder
        {
            get
            {
                // The value is loaded once on first read. A non-null value set before that is kept
                // and never replaced by the stored one.
                if (m_default_code_folder == null && m_project != null) m_default_code_folder = m_project.GetUserSettingsValue(SettingsKey("FeatureDefaultCodeFolder"));
                return m_default_code_folder;
            }
            set { m_default_code_folder = value; }
        }

        public string FeatureDefaultCodeNamespace
        {
            get
            {
                if (m_default_code_namespace == null && m_project != null) m_default_code_namespace = m_project.GetUserSettingsValue(SettingsKey("FeatureDefaultCodeNamespace"));
                return m_default_code_namespace;
            }
            set { m_default_code_namespace = value; }
        }
    }

    /// <summary>Values of a feature's Scope attribute; ScopeInvalid marks a missing or unknown one.</summary>
    public enum FeatureScopeEnum { ScopeInvalid = -1, Farm, WebApplication, Site, Web }
}

namespace SPVisualDev
{
    /// <summary>One element of a feature's manifests, as FeatureManager holds it.</summary>
    public class ElementInfo
    {
        /// <summary>
        /// Unique within one manager, and larger for elements registered later.
        /// </summary>
        public int ID;
        public string ElementName;
        public string ElementFileName;
        /// <summary>
        /// The node inside the manager's manifest document. RemoveElement detaches it from its
        /// parent.
        /// </summary>
        public XmlElement XmlElementNode;
        /// <summary>
        /// Stays true until WriteContent saves the element, while its node exists only in memory.
        /// </summary>
        public bool New;
        public VSAddin.Dialogs.FeatureManager Manager;
        public List<CodeClass> AttachedEventReceiverClasses = new List<CodeClass>();
        /// <summary>
        /// Holds the classes as read or as last generated. GenerateEventReceivers compares it with
        /// AttachedEventReceiverClasses by FullName to find classes attached and detached since
        /// then.
        /// </summary>
        public List<CodeClass> AttachedEventReceiverClassesInit = new List<CodeClass>();
        public List<EventReceiverInfo> EventReceivers = new List<EventReceiverInfo>();
        public List<EventReceiverInfo> EventReceiversInit = new List<EventReceiverInfo>();
    }

    /// <summary>A receiver attached to an element; its members come with the event receivers.</summary>
    public class EventReceiverInfo
    {
    }
}

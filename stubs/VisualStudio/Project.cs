// Stand-in for Visual Studio: projects, their items, properties, globals and references (see
// Solution.cs). A project is a folder with a project file; the project file keeps its properties,
// references and persisted globals (ProjectExtensions\VisualStudio\UserProperties), as Visual Studio
// keeps them. Paths are handed out as Visual Studio does, with backslashes below the project folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.Web.Application;

namespace VisualStudio
{
    [Automation(typeof(EnvDTE.Project))]
    public class VsProject
    {
        const string WebApplicationFlavor = "{349c5851-65df-11da-9384-00065b846f21}";
        readonly Dictionary<string, VsProjectItem> m_items = new Dictionary<string, VsProjectItem>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, object> m_globals = new Dictionary<string, object>();
        readonly XDocument m_xml;
        VsCodeModel m_codeModel;

        public VsProject(VsSolution solution, string fileName)
        {
            Solution = solution;
            FileName = fileName;
            m_xml = XDocument.Load(fileName);
            foreach (XAttribute a in UserProperties.Attributes()) m_globals[a.Name.LocalName] = a.Value;
            Globals = new VsGlobals(this);
        }

        public VsSolution Solution { get; private set; }
        public VsDte DTE { get { return Solution.DTE; } }
        public string FileName { get; private set; }
        public string FullName { get { return FileName; } }
        public string Folder { get { return Path.GetDirectoryName(FileName); } }
        public string Name { get { return Path.GetFileNameWithoutExtension(FileName); } }
        public string UniqueName { get { return Path.GetFileName(Folder) + "\\" + Path.GetFileName(FileName); } }
        public string Kind { get { return "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"; } }
        public VsGlobals Globals { get; private set; }
        public VsProjectItems ProjectItems { get { return new VsProjectItems(this, null); } }
        public VsLangProject Object { get { return new VsLangProject(this); } }
        public VsCodeModel CodeModel { get { return m_codeModel ?? (m_codeModel = new VsCodeModel(this)); } }
        public VsConfigurationManager ConfigurationManager { get { return new VsConfigurationManager(this); } }
        internal string OutputPath { get { return Property("OutputPath") == "" ? "bin\\Debug\\" : Property("OutputPath"); } }

        public VsProperties Properties
        {
            get
            {
                return new VsProperties(name =>
                {
                    switch (name)
                    {
                        case "LocalPath": case "FullPath": return Folder + "\\";
                        case "FileName": return Path.GetFileName(FileName);
                        // Always AssemblyName plus .dll, whatever the OutputType; Visual Studio
                        // gives an .exe name for an executable project.
                        case "OutputFileName": return Property("AssemblyName") + ".dll";
                        // An unknown name gives the empty string, because Property finds no
                        // element; Visual Studio throws ArgumentException for a property that the
                        // project lacks.
                        default: return Property(name);
                    }
                }, SetProperty);
            }
        }

        /// <summary>The web application project's extender, null for other projects.</summary>
        public object get_Extender(string ExtenderName)
        {
            if (ExtenderName != "WebApplication" || !Property("ProjectTypeGuids").ToLowerInvariant().Contains(WebApplicationFlavor)) return null;
            Func<XElement> properties = () => Child(Child(Child(Child(m_xml.Root, "ProjectExtensions"), "VisualStudio"), "FlavorProperties"), "WebProjectProperties");
            return new WAProjectExtender(name => (string)properties().Element(m_xml.Root.Name.Namespace + name),
                (name, value) => { properties().SetElementValue(m_xml.Root.Name.Namespace + name, value); SaveXml(); });
        }

        /// <summary>
        /// FileName is ignored and the project file is rewritten in place; Visual Studio saves
        /// under that name when one is given.
        /// </summary>
        public void Save(string FileName) { SaveXml(); }

        internal XDocument Xml { get { return m_xml; } }
        internal Dictionary<string, object> GlobalValues { get { return m_globals; } }
        internal XElement UserProperties { get { return Child(Child(Child(m_xml.Root, "ProjectExtensions"), "VisualStudio"), "UserProperties"); } }

        internal string Property(string name)
        {
            XElement e = m_xml.Root.Elements().Where(g => g.Name.LocalName == "PropertyGroup").Elements().FirstOrDefault(p => p.Name.LocalName == name);
            return e == null ? "" : e.Value;
        }

        void SetProperty(string name, object value)
        {
            XElement group = m_xml.Root.Elements().First(g => g.Name.LocalName == "PropertyGroup");
            group.SetElementValue(m_xml.Root.Name.Namespace + name, value);
            SaveXml();
        }

        internal XElement Child(XElement parent, string name)
        {
            XElement e = parent.Element(m_xml.Root.Name.Namespace + name);
            if (e == null) parent.Add(e = new XElement(m_xml.Root.Name.Namespace + name));
            return e;
        }

        internal void SaveXml() { m_xml.Save(FileName); }

        /// <summary>The item at a path below the project folder ("12\TEMPLATE"), one object per path.</summary>
        internal VsProjectItem ItemAt(string relativePath)
        {
            VsProjectItem item;
            if (!m_items.TryGetValue(relativePath, out item)) m_items[relativePath] = item = new VsProjectItem(this, relativePath);
            return item;
        }

        internal void Forget(string relativePath) { m_items.Remove(relativePath); }

        internal string DiskPath(string relativePath)
        {
            return relativePath.Length == 0 ? Folder : Path.Combine(Folder, relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    [Automation(typeof(EnvDTE.ProjectItems))]
    public class VsProjectItems
    {
        readonly VsProject m_project;
        readonly VsProjectItem m_folder;

        public VsProjectItems(VsProject project, VsProjectItem folder)
        {
            m_project = project;
            m_folder = folder;
        }

        public VsProject ContainingProject { get { return m_project; } }
        public object Parent { get { return (object)m_folder ?? m_project; } }
        public string Kind { get { return EnvDTE.Constants.vsProjectItemKindPhysicalFolder; } }
        internal string RelativePath { get { return m_folder == null ? "" : m_folder.RelativePath; } }
        internal string DiskPath { get { return m_project.DiskPath(RelativePath); } }

        /// <summary>The folders and files here, but the project file, bin and obj.</summary>
        List<VsProjectItem> Items
        {
            get
            {
                if (m_folder != null && !m_folder.IsFolder) return new List<VsProjectItem>();
                // Items come from the folders and files on disk, not from the items listed in the
                // project file as in Visual Studio, so a file that the project does not include is
                // still listed.
                IEnumerable<string> names = Directory.GetDirectories(DiskPath).Select(Path.GetFileName)
                    .Where(n => m_folder != null || (n != "bin" && n != "obj"))
                    .Concat(Directory.GetFiles(DiskPath).Select(Path.GetFileName).Where(n => n != Path.GetFileName(m_project.FileName)));
                return names.Where(n => !n.StartsWith(".")).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).Select(ItemNamed).ToList();
            }
        }

        internal VsProjectItem ItemNamed(string name)
        {
            return m_project.ItemAt(RelativePath.Length == 0 ? name : RelativePath + "\\" + name);
        }

        public int Count { get { return Items.Count; } }

        /// <summary>By 1-based index, or by name whatever its case; a missing one throws.</summary>
        public VsProjectItem Item(object index)
        {
            VsProjectItem item = index is int ? Items.ElementAtOrDefault((int)index - 1)
                : Items.FirstOrDefault(i => string.Equals(i.Name, (string)index, StringComparison.OrdinalIgnoreCase));
            if (item == null) throw new ArgumentException("The parameter is incorrect: no item '" + index + "'.");
            return item;
        }

        public IEnumerator GetEnumerator() { return Dispatch.Each(Items).GetEnumerator(); }

        public VsProjectItem AddFolder(string Name, string Kind)
        {
            // Kind is ignored and a physical folder is always made.
            string path = Path.Combine(DiskPath, Name);
            if (Directory.Exists(path)) throw new ArgumentException("A folder named '" + Name + "' already exists.");
            Directory.CreateDirectory(path);
            return ItemNamed(Name);
        }

        /// <summary>Adds a file already in this folder.</summary>
        public VsProjectItem AddFromFile(string FileName)
        {
            return ItemNamed(Path.GetFileName(FileName));
        }

        public VsProjectItem AddFromFileCopy(string FilePath)
        {
            string name = Path.GetFileName(FilePath);
            File.Copy(FilePath, Path.Combine(DiskPath, name));
            return ItemNamed(name);
        }

        public VsProjectItem AddFromTemplate(string FileName, string Name)
        {
            return Templates.AddItem(this, FileName, Name);
        }
    }

    [Automation(typeof(EnvDTE.ProjectItem))]
    public class VsProjectItem
    {
        readonly VsProject m_project;
        VsFileCodeModel m_codeModel;

        public VsProjectItem(VsProject project, string relativePath)
        {
            m_project = project;
            RelativePath = relativePath;
        }

        internal string RelativePath { get; private set; }
        internal string DiskPath { get { return m_project.DiskPath(RelativePath); } }
        internal bool IsFolder { get { return Directory.Exists(DiskPath); } }
        internal bool IsOpen { get; set; }

        VsProjectItem Folder
        {
            get { int i = RelativePath.LastIndexOf('\\'); return i < 0 ? null : m_project.ItemAt(RelativePath.Substring(0, i)); }
        }

        public string Name
        {
            get { return RelativePath.Substring(RelativePath.LastIndexOf('\\') + 1); }
            set
            {
                string old = DiskPath;
                m_project.Forget(RelativePath);
                RelativePath = RelativePath.Substring(0, RelativePath.LastIndexOf('\\') + 1) + value;
                if (Directory.Exists(old)) Directory.Move(old, DiskPath); else File.Move(old, DiskPath);
            }
        }

        public string Kind { get { return IsFolder ? EnvDTE.Constants.vsProjectItemKindPhysicalFolder : EnvDTE.Constants.vsProjectItemKindPhysicalFile; } }
        public VsProject ContainingProject { get { return m_project; } }
        public VsDte DTE { get { return m_project.DTE; } }
        public VsProjectItems Collection { get { return new VsProjectItems(m_project, Folder); } }
        public VsProjectItems ProjectItems { get { return new VsProjectItems(m_project, this); } }
        public VsDocument Document { get { return IsOpen ? new VsDocument(this) : null; } }

        /// <summary>The code model of a C# file, null for other items.</summary>
        public VsFileCodeModel FileCodeModel
        {
            get { return Name.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ? m_codeModel ?? (m_codeModel = new VsFileCodeModel(this)) : null; }
        }
        public bool IsDirty { get { return false; } }
        /// <summary>
        /// ViewKind is ignored: an item that is open counts as open in every view.
        /// </summary>
        public bool get_IsOpen(string ViewKind) { return IsOpen; }
        /// <summary>Expanding a node only changes the view, which the stand-in does not have.</summary>
        public void ExpandView() { }
        /// <summary>
        /// Does nothing and ignores FileName; Visual Studio saves the item, under that name when
        /// given.
        /// </summary>
        public void Save(string FileName) { }

        public VsProperties Properties
        {
            get
            {
                return new VsProperties(name =>
                {
                    switch (name)
                    {
                        case "FullPath": return m_project.Folder + "\\" + RelativePath + (IsFolder ? "\\" : "");
                        case "FileName": return Name;
                        // Only FullPath and FileName are answered, and both are read-only because
                        // no setter is passed; Visual Studio offers more item properties and
                        // renames the item when FileName is set.
                        default: throw new ArgumentException("The parameter is incorrect: no property '" + name + "'.");
                    }
                }, null);
            }
        }

        public void Delete()
        {
            if (IsFolder) Directory.Delete(DiskPath, true); else File.Delete(DiskPath);
            m_project.Forget(RelativePath);
        }
    }

    /// <summary>An item opened in the editor: its text is changed on disk at once.</summary>
    [Automation(typeof(EnvDTE.Document))]
    public class VsDocument
    {
        public VsDocument(VsProjectItem item) { ProjectItem = item; }

        public VsProjectItem ProjectItem { get; private set; }
        public string FullName { get { return ProjectItem.DiskPath; } }

        public bool ReplaceText(string FindText, string ReplaceText, int Flags)
        {
            // Flags is ignored, so the match is a plain, case-sensitive replacement over the whole
            // file; Visual Studio honors the vsFindOptions flags.
            string text = File.ReadAllText(FullName);
            if (!text.Contains(FindText)) return false;
            File.WriteAllText(FullName, text.Replace(FindText, ReplaceText));
            return true;
        }

        /// <summary>
        /// Save is ignored, since the text is already on disk.
        /// </summary>
        public void Close(EnvDTE.vsSaveChanges Save) { ProjectItem.IsOpen = false; }

        /// <summary>The document's text ("TextDocument").</summary>
        public object Object(string ModelKind) { return new VsTextDocument(); }
    }

    /// <summary>The text of an open document; the add-in calls none of its members.</summary>
    [Automation(typeof(EnvDTE.TextDocument))]
    public class VsTextDocument { }

    [Automation(typeof(EnvDTE.Properties))]
    public class VsProperties
    {
        readonly Func<string, object> m_get;
        readonly Action<string, object> m_set;

        public VsProperties(Func<string, object> get, Action<string, object> set)
        {
            m_get = get;
            m_set = set;
        }

        public VsProperty Item(object index)
        {
            // The index is taken only as a name, so an int throws InvalidCastException here;
            // Visual Studio also accepts a 1-based index.
            string name = (string)index;
            object value = m_get(name);
            return new VsProperty { Name = name, m_value = value, Setter = m_set };
        }
    }

    [Automation(typeof(EnvDTE.Property))]
    public class VsProperty
    {
        internal object m_value;
        internal Action<string, object> Setter;

        public string Name { get; set; }

        public object Value
        {
            get { return m_value; }
            set
            {
                if (Setter == null) throw new InvalidOperationException("Property '" + Name + "' is read-only.");
                Setter(Name, value);
                m_value = value;
            }
        }
    }

    /// <summary>Project globals; the persisted ones are kept in the project file.</summary>
    [Automation(typeof(EnvDTE.Globals))]
    public class VsGlobals
    {
        readonly VsProject m_project;
        public VsGlobals(VsProject project) { m_project = project; }

        public bool get_VariableExists(string Name) { return m_project.GlobalValues.ContainsKey(Name); }

        public object get_VariableValue(string VariableName)
        {
            object value;
            if (!m_project.GlobalValues.TryGetValue(VariableName, out value)) throw new ArgumentException("The parameter is incorrect: no variable '" + VariableName + "'.");
            return value;
        }

        public void set_VariableValue(string VariableName, object pVal)
        {
            m_project.GlobalValues[VariableName] = pVal;
            if (get_VariablePersists(VariableName)) set_VariablePersists(VariableName, true);
        }

        public bool get_VariablePersists(string VariableName) { return m_project.UserProperties.Attribute(VariableName) != null; }

        public void set_VariablePersists(string VariableName, bool pVal)
        {
            m_project.UserProperties.SetAttributeValue(VariableName, pVal ? Convert.ToString(get_VariableValue(VariableName)) : null);
            m_project.SaveXml();
        }
    }

    [Automation(typeof(VSLangProj80.VSProject2), typeof(VSLangProj.VSProject))]
    public class VsLangProject
    {
        public VsLangProject(VsProject project) { Project = project; }

        public VsProject Project { get; private set; }
        public VsReferences References { get { return new VsReferences(Project); } }
    }

    /// <summary>The assembly references of the project file; one added by its file keeps its path (HintPath, relative below the project).</summary>
    [Automation(typeof(VSLangProj.References))]
    public class VsReferences
    {
        readonly VsProject m_project;
        public VsReferences(VsProject project) { m_project = project; }

        List<VsReference> List
        {
            get
            {
                return m_project.Xml.Root.Elements().SelectMany(g => g.Elements()).Where(r => r.Name.LocalName == "Reference")
                    .Select(r => new VsReference { Name = ((string)r.Attribute("Include")).Split(',')[0].Trim(), Path = VsSolutionBuild.ReferencePath(m_project, r) }).ToList();
            }
        }

        public int Count { get { return List.Count; } }

        public VsReference Item(object index)
        {
            VsReference reference = index is int ? List.ElementAtOrDefault((int)index - 1) : List.FirstOrDefault(r => r.Name == (string)index);
            if (reference == null) throw new ArgumentException("The parameter is incorrect: no reference '" + index + "'.");
            return reference;
        }

        public IEnumerator GetEnumerator() { return Dispatch.Each(List).GetEnumerator(); }

        public VsReference Add(string bstrPath)
        {
            string name = bstrPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(bstrPath) : bstrPath;
            VsReference existing = List.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null) return existing;
            XNamespace ns = m_project.Xml.Root.Name.Namespace;
            XElement reference = new XElement(ns + "Reference", new XAttribute("Include", name));
            if (Path.IsPathRooted(bstrPath))
                reference.Add(new XElement(ns + "HintPath", bstrPath.StartsWith(m_project.Folder + "\\") ? bstrPath.Substring(m_project.Folder.Length + 1) : bstrPath));
            m_project.Xml.Root.Add(new XElement(ns + "ItemGroup", reference));
            m_project.SaveXml();
            // The returned reference has no Path, unlike those that List builds; in Visual Studio,
            // Reference.Path gives the referenced file.
            return new VsReference { Name = name };
        }
    }

    [Automation(typeof(VSLangProj.Reference))]
    public class VsReference
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}

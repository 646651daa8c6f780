/*
 * Edits a module in a property grid: its name, path, resource-backed URL and root-web-only flag.
 * The constructor binds the sheet to its element file and, for an element loaded from XML, to that
 * element's node, and it gives Url an empty resource string. SubType is kept off the grid and set
 * only from code. ToString labels the module by Name, or by element name and ID when Name is
 * empty.
 */
using System;
using System.ComponentModel;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// Property sheet for a Module element. SubType ("WebPart", "MasterPage" or none) only tells
    /// the feature editor which files a new module gets; it is not written.
    /// </summary>
    class PropSheetModule : PropSheetBase
    {
        public PropSheetModule(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;
            // Url is this sheet's only resource string, and it is created here so it is never
            // null.
            Url = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            this.ElementInfo = Element;
            this.ElementFileName = Element.ElementFileName;
            // Only an element already loaded from XML has a node to keep.
            if (Element.XmlElementNode != null)
                PropXmlNode = Element.XmlElementNode;
        }

        private string name;
        [Category("Properties")]
        [Description("Name")]
        [RefreshProperties(RefreshProperties.None)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string path;
        [Category("Properties")]
        [Description("Path")]
        [RefreshProperties(RefreshProperties.None)]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        private ResourceStringContainer url;
        [Category("Properties")]
        [Description("Url")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Null leaves the flag unset, as distinct from false.
        /// </summary>
        private bool? rootWebOnly;
        [Category("Properties")]
        [Description("Root web only")]
        public bool? RootWebOnly
        {
            get { return rootWebOnly; }
            set { rootWebOnly = value; }
        }

        private string subType;
        /// <summary>
        /// Browsable(false) keeps SubType off the grid.
        /// </summary>
        [Browsable(false)]
        public string SubType
        {
            get { return subType; }
            set { subType = value; }
        }

        public override string ToString()
        {
            String s = Name;
            // For example, an unnamed module with ElementName "Module" and ID 2 shows as "<Module>
            // Module2".
            if (String.IsNullOrEmpty(s)) s = ElementInfo.ElementName + ElementInfo.ID.ToString();
            return "<Module> " + s;
        }
    }
}

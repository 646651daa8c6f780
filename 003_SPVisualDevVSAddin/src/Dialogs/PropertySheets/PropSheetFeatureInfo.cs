/*
 * Holds a feature's title, description, scope, version, hidden flag and receiver assembly and
 * class as plain properties for a property grid. Title and description are resource-backed strings
 * bound to the default resource file and the feature folder. The constructor stores the context
 * the base class works with and gives both resource strings an empty starting value.
 * ElementFileName passes straight through to the base but is kept off the grid, and ToString
 * labels the sheet with the title's value.
 */
using System;
using System.ComponentModel;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// Property sheet for the feature itself. It has no element node: the feature editor copies
    /// its values to and from FeatureManager.
    /// </summary>
    class PropSheetFeatureInfo : PropSheetBase
    {
        /// <summary>
        /// Unlike the element sheets, this constructor sets neither ElementFileName nor
        /// PropXmlNode; only ElementInfo ties it to an element.
        /// </summary>
        public PropSheetFeatureInfo(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;
            this.ElementInfo = Element;
            // Title and Description start non-null, so ToString and the grid can read them before
            // any value is loaded.
            Title = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Description = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
        }

        /// <summary>
        /// Overridden only to carry Browsable(false), so the grid shows no file name row for the
        /// feature.
        /// </summary>
        [Browsable(false)]
        public override string ElementFileName
        {
            get { return base.ElementFileName; }
            set { base.ElementFileName = value; }
        }

        private ResourceStringContainer title;
        /// <summary>
        /// The converter lets the grid expand the container, and RefreshProperties.None keeps an
        /// edit from making the grid requery every property.
        /// </summary>
        [Category("Main info")]
        [Description("Title")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Title
        {
            get { return title; }
            set { title = value; }
        }

        private ResourceStringContainer description;
        [Category("Main info")]
        [Description("Description")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Until set, Scope holds the enum's zero value.
        /// </summary>
        private FeatureScopeEnum scope;
        [Category("Main info")]
        [Description("Scope")]
        public FeatureScopeEnum Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        /// <summary>
        /// Free text; no version format is checked here.
        /// </summary>
        private string version;
        [Category("Main info")]
        [Description("Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private bool hidden;
        [Category("Main info")]
        [Description("Hidden")]
        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>
        /// ReceiverAssembly and ReceiverClass are separate strings, and nothing here checks that
        /// the class belongs to the assembly.
        /// </summary>
        private string receiverAssembly;
        [Category("Main info")]
        [Description("Receiver assembly")]
        public string ReceiverAssembly
        {
            get { return receiverAssembly; }
            set { receiverAssembly = value; }
        }

        private string receiverClass;
        [Category("Main info")]
        [Description("Receiver class")]
        public string ReceiverClass
        {
            get { return receiverClass; }
            set { receiverClass = value; }
        }

        public override string ToString()
        {
            // GetValue(null) asks the title for its value with a null culture.
            return "<Feature> " + Title.GetValue(null);
        }
    }
}

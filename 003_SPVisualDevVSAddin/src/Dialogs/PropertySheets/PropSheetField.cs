/*
 * Edits a site column for a property grid: ID, names, type and required flag, plus resource-backed
 * display name, group and description. The constructor binds the sheet to its element by copying
 * the element file name and, when the element was loaded from XML, keeping its node in
 * PropXmlNode. A new element therefore starts with empty resource strings and null fields.
 * ToString builds the sheet's label from Name, or from the element's name and ID when Name is
 * empty.
 */
using System;
using System.ComponentModel;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>Property sheet for a site column (Field element).</summary>
    class PropSheetField : PropSheetBase
    {
        public PropSheetField(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;
            // All three resource strings start empty and bound to the default resource file, so
            // none is null when the grid first reads them.
            DisplayName = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Group = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Description = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            this.ElementInfo = Element;
            // The sheet's values belong to the file the element came from.
            this.ElementFileName = Element.ElementFileName;
            // A new element has no node yet, and PropXmlNode is then left as the base class set
            // it.
            if (Element.XmlElementNode != null)
                PropXmlNode = Element.XmlElementNode;
        }

        /// <summary>
        /// Kept as plain text; this class enforces no identifier format.
        /// </summary>
        private string id;
        [Category("Properties")]
        [Description("ID")]
        [RefreshProperties(RefreshProperties.None)]
        public string ID
        {
            get { return id; }
            set { id = value; }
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

        private string staticName;
        [Category("Properties")]
        [Description("Static name")]
        public string StaticName
        {
            get { return staticName; }
            set { staticName = value; }
        }

        private string type;
        [Category("Properties")]
        [Description("Field type")]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        private ResourceStringContainer displayName;
        [Category("Properties")]
        [Description("Display name")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        private ResourceStringContainer group;
        [Category("Properties")]
        [Description("Group")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Group
        {
            get { return group; }
            set { group = value; }
        }

        private ResourceStringContainer description;
        [Category("Properties")]
        [Description("Description")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Nullable, so an unset value (null) stays distinct from an explicit false.
        /// </summary>
        private bool? required;
        [Category("Properties")]
        [Description("Required")]
        public bool? Required
        {
            get { return required; }
            set { required = value; }
        }

        public override string ToString()
        {
            String s = Name;
            // The fallback joins the element name and ID with no space; for example, ElementName
            // "Field" and ID 3 give "<Field> Field3".
            if (String.IsNullOrEmpty(s)) s = ElementInfo.ElementName + ElementInfo.ID.ToString();
            return "<Field> " + s;
        }
    }
}

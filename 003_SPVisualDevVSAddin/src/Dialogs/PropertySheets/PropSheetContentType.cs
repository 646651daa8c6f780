/*
 * Exposes a ContentType element's ID, name, group, description, version, hidden flag and attached
 * receiver classes to a property grid through Category, Description, TypeConverter and Editor
 * attributes. The constructor gives the three text properties resource containers tied to the
 * feature's default resource file and folder, and it stores the ElementInfo and file name in
 * members inherited from PropSheetBase. The receiver class list is the ElementInfo's own, which
 * FeatureManager.GenerateEventReceivers later compares with its initial copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// Property sheet for a ContentType element; its FieldRefs stay in the element node as they are.
    /// </summary>
    class PropSheetContentType : PropSheetBase
    {
        public PropSheetContentType(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element, SpecialProject Project)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;
            this.Project = Project;
            Name = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Group = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Description = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            this.ElementInfo = Element;
            this.ElementFileName = Element.ElementFileName;
            // PropXmlNode is set only when the element already has a node.
            if (Element.XmlElementNode != null)
                PropXmlNode = Element.XmlElementNode;
        }

        /// <summary>
        /// False by default, so a sheet for an existing element accepts only the first ID it is
        /// given.
        /// </summary>
        private bool m_new_sheet;

        /// <summary>Whether the element is new in the editor: only then can its ID be changed.</summary>
        public void SetNewSheetFlag(bool IsNew)
        {
            m_new_sheet = IsNew;
        }

        private string id;
        [Category("Properties")]
        [Description("Content type ID")]
        [RefreshProperties(RefreshProperties.None)]
        public string ID
        {
            get { return id; }
            // For example, on an existing sheet the first set is taken because id is still null,
            // and later sets are ignored. After SetNewSheetFlag(true), every set is taken.
            set { if (m_new_sheet || id == null) id = value; }
        }

        private ResourceStringContainer name;
        [Category("Properties")]
        [Description("Name")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Name
        {
            get { return name; }
            set { name = value; }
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

        private string version;
        [Category("Properties")]
        [Description("Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private bool? hidden;
        [Category("Properties")]
        [Description("Hidden")]
        public bool? Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>
        /// The classes attached as event receivers. The feature manager reads the ID from the element
        /// node, so the sheet's values are written to it first.
        /// </summary>
        [Category("Event receivers")]
        [Description("Classes receiving the events of items of this content type")]
        [Editor(typeof(EventClassCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<CodeClass> EventReceiverClasses
        {
            // Returns the ElementInfo's own list, so changes made to it in place reach the element
            // even without the setter.
            get { return ElementInfo.AttachedEventReceiverClasses; }
            set
            {
                ElementInfo.XmlElementNode = PropXmlNode;
                ElementInfo.AttachedEventReceiverClasses = value;
            }
        }

        public override string ToString()
        {
            // For example, when Name gives an empty or null value for element 3, the sheet shows
            // "<ContentType> ContentType3".
            String s = Name.GetValue(null);
            if (String.IsNullOrEmpty(s)) s = ElementInfo.ElementName + ElementInfo.ID.ToString();
            return "<ContentType> " + s;
        }
    }
}

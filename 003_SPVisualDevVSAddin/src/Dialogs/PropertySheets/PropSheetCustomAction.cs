/*
 * Holds the editable properties of a custom action element for a property grid. The constructor
 * binds Title, Sequence and Description to the given default resource file and feature folder,
 * each starting from an empty string, and keeps the element's XML node when it has one. ToString
 * labels the entry from the title, or from the element's name and ID when the title is empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using EnvDTE;


namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    class PropSheetCustomAction : PropSheetBase
    {
        public PropSheetCustomAction(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;

            // All three resource containers are created here so ToString and the grid never meet a
            // null container, even before any value is loaded.
            Title = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Sequence = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Description = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);

            this.ElementInfo = Element;
            this.ElementFileName = Element.ElementFileName;
            // PropXmlNode keeps whatever value it already had when the element has no XML node.
            if (Element.XmlElementNode != null)
                PropXmlNode = Element.XmlElementNode;
        }

        private ResourceStringContainer title;
        /// <summary>
        /// ResourceExpandableObjectConverter lets the grid expand the container into its own
        /// sub-properties instead of showing one flat string.
        /// </summary>
        [Description("Title")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [Category("Properties")]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Title
        {
            get { return title; }
            set { title = value; }
        }

        private string id;
        /// <summary>
        /// Id, Location and GroupId are plain strings with no resource binding, so the grid edits
        /// them as text directly.
        /// </summary>
        [Category("Properties")]
        [RefreshProperties(RefreshProperties.None)]
        [Description("ID")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private ResourceStringContainer sequence;
        [Category("Properties")]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [Description("Sequence")]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        private string location;
        [Description("Location")]
        [Category("Properties")]
        [RefreshProperties(RefreshProperties.None)]
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private ResourceStringContainer description;
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [Category("Properties")]
        [Description("Description")]
        [RefreshProperties(RefreshProperties.None)]
        public ResourceStringContainer Description
        {
            get { return description; }
            set { description = value; }
        }

        private string groupId;
        [Category("Properties")]
        [RefreshProperties(RefreshProperties.None)]
        [Description("Group ID")]
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// If Title.GetValue(null) yields null or empty, the label falls back to ElementName
        /// followed by ID. For example, name "CustomAction" and ID 3 give "&lt;CustomAction&gt;
        /// CustomAction3".
        /// </summary>
        public override string ToString()
        {
            String name = Title.GetValue(null);

            if (String.IsNullOrEmpty(name)) name = ElementInfo.ElementName + ElementInfo.ID.ToString();

            return "<CustomAction> " + name;
        }
    }
}

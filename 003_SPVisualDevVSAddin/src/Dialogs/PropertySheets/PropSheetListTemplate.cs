/*
 * Edits a list template in a property grid: name, type, base type, resource strings, flags and
 * event receiver classes. For a new element it also lets the user pick a built-in template to copy
 * from. BuiltInTemplates is a fixed table; its converter offers the table as a closed dropdown and
 * maps the chosen name back to the table entry. Assigning OriginalType also sets BaseType from
 * that entry, but only after SetNewSheetFlag(true); otherwise the setter drops the value. The
 * event receiver classes live on ElementInfo rather than in a field of the sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// Property sheet for a ListTemplate element. A new list template names in OriginalType the
    /// built-in template whose files the feature editor copies from the 12 hive.
    /// </summary>
    class PropSheetListTemplate : PropSheetBase
    {
        /// <summary>A built-in list template: its files lie under TEMPLATE\FEATURES + TemplateFilesPath.</summary>
        [TypeConverter(typeof(BuiltInListTemplateConverter))]
        public class BuiltInListTemplate
        {
            /// <summary>
            /// TemplateName is both the text the grid shows and the key the converter looks entries
            /// up by.
            /// </summary>
            public string TemplateName;
            public string TemplateFilesPath;
            public int BaseType;

            public BuiltInListTemplate(string TemplateName, string TemplateFilesPath, int BaseType)
            {
                this.TemplateName = TemplateName;
                this.TemplateFilesPath = TemplateFilesPath;
                this.BaseType = BaseType;
            }

            public override string ToString()
            {
                // An entry with a null name shows as blank text, which is how the empty
                // placeholder entry appears.
                return TemplateName ?? string.Empty;
            }
        }

        /// <summary>
        /// Array order is the dropdown order, and each TemplateFilesPath starts with a backslash so
        /// it can be appended to the features folder path.
        /// </summary>
        public static readonly BuiltInListTemplate[] BuiltInTemplates = new BuiltInListTemplate[] {
            new BuiltInListTemplate("GenericList", "\\CustomList\\CustList", 0),
            new BuiltInListTemplate("DocumentLibrary", "\\DocumentLibrary\\DocLib", 1),
            new BuiltInListTemplate("Links", "\\LinksList\\Links", 0),
            new BuiltInListTemplate("Announcements", "\\AnnouncementsList\\Announce", 0),
            new BuiltInListTemplate("Contacts", "\\ContactsList\\Contacts", 0),
            new BuiltInListTemplate("Events", "\\EventsList\\Events", 0),
            new BuiltInListTemplate("Tasks", "\\TasksList\\Tasks", 0) };

        /// <summary>
        /// Turns the grid's dropdown text back into the table entry of that name.
        /// </summary>
        public class BuiltInListTemplateConverter : TypeConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            /// <summary>
            /// Exclusive values mean the grid offers a list only and accepts no typed value outside
            /// it.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The dropdown holds the table's own instances, so a chosen value is the same
                // object as the table entry.
                return new StandardValuesCollection(BuiltInTemplates);
            }
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // Lookup is by exact, case-sensitive name: "Tasks" returns the Tasks entry, while
                // "tasks" or a non-string value (which as turns into null) returns a new empty
                // entry with BaseType 0 instead of throwing.
                return Array.Find(BuiltInTemplates, delegate(BuiltInListTemplate t) { return t.TemplateName == value as string; })
                    ?? new BuiltInListTemplate(null, null, 0);
            }
        }

        /// <summary>
        /// m_new_sheet starts false, so OriginalType stays fixed until the editor calls
        /// SetNewSheetFlag(true).
        /// </summary>
        public PropSheetListTemplate(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;
            DisplayName = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            Description = new ResourceStringContainer(String.Empty, DefaultResourceFile, ParentFeatureFolder);
            this.ElementInfo = Element;
            this.ElementFileName = Element.ElementFileName;
            if (Element.XmlElementNode != null)
                PropXmlNode = Element.XmlElementNode;
        }

        /// <summary>
        /// Gates the OriginalType setter; it is set only through SetNewSheetFlag.
        /// </summary>
        private bool m_new_sheet;

        /// <summary>Whether the element is new in the editor: only then is a template to copy chosen.</summary>
        public void SetNewSheetFlag(bool IsNew)
        {
            m_new_sheet = IsNew;
        }

        /// <summary>
        /// Starts as an empty entry rather than null, so the grid shows a blank value.
        /// </summary>
        private BuiltInListTemplate originalType = new BuiltInListTemplate(null, null, 0);
        [Category("Template")]
        [Description("Built-in list template whose files a new list template copies")]
        public BuiltInListTemplate OriginalType
        {
            get { return originalType; }
            set
            {
                // On an existing element the assignment is dropped silently, and the grid keeps
                // showing the old value.
                if (!m_new_sheet) return;
                originalType = value;
                // BaseType follows the entry as text: picking DocumentLibrary sets "1", and an
                // unmatched name, which yields the empty entry, sets "0".
                BaseType = value.BaseType.ToString();
            }
        }

        private string name;
        [Category("Properties")]
        [Description("Name, also the name of the folder of its files")]
        [RefreshProperties(RefreshProperties.None)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Type is an int, while BaseType is kept as a string.
        /// </summary>
        private int type;
        [Category("Properties")]
        [Description("List template type")]
        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        private string baseType;
        [Category("Properties")]
        [Description("Base type")]
        public string BaseType
        {
            get { return baseType; }
            set { baseType = value; }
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

        private int securityBits;
        [Category("Properties")]
        [Description("Security bits")]
        public int SecurityBits
        {
            get { return securityBits; }
            set { securityBits = value; }
        }

        private string sequence;
        [Category("Properties")]
        [Description("Sequence")]
        public string Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// Null leaves Hidden unset, as distinct from false.
        /// </summary>
        private bool? hidden;
        [Category("Properties")]
        [Description("Hidden")]
        public bool? Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>
        /// The classes attached as event receivers. The feature manager reads the name from the element
        /// node, so the sheet's values are written to it first.
        /// </summary>
        [Category("Event receivers")]
        [Description("Classes receiving the events of lists made from this template")]
        [Editor(typeof(EventClassCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<CodeClass> EventReceiverClasses
        {
            // The getter reads straight from ElementInfo, so the list always matches the element.
            get { return ElementInfo.AttachedEventReceiverClasses; }
            set
            {
                // PropXmlNode is pushed onto ElementInfo before the classes are assigned, so that
                // assignment sees the sheet's current node rather than the element's earlier one.
                ElementInfo.XmlElementNode = PropXmlNode;
                ElementInfo.AttachedEventReceiverClasses = value;
            }
        }

        public override string ToString()
        {
            String s = Name;
            // Falls back to element name and ID when Name is empty, as the other element sheets
            // do.
            if (String.IsNullOrEmpty(s)) s = ElementInfo.ElementName + ElementInfo.ID.ToString();
            return "<ListTemplate> " + s;
        }
    }
}

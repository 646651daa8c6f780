/*
 * Binds the editable properties of an XML element to a property grid and writes the edited values
 * back into that element. PropSheetBase finds its managed properties by reflection, using their
 * Category attribute. Its PropXmlNode setter reads XML attributes into those properties, and its
 * getter writes the property values back into the same node. ResourceStringContainer properties
 * hold resource-backed text, and SaveChanges writes their per-culture values into .resx files.
 * PropSheetListInstance adds list-instance fields and converts TemplateType between enum names and
 * numbers in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualStudio.CommandBars;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections;
using System.Resources;


namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// Base for property sheets: subclasses declare properties tagged with Category "Properties" or
    /// "Main info", and every reflective loop below works on just those properties.
    /// </summary>
    class PropSheetBase : IPropertySheet
    {
        // Converter offering the element files of the parent feature folder
        public class ElementFileTypeExpandableConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Returning false lets the user type a file name that is not in the offered list;
            /// ConvertFrom then normalizes whatever was typed.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return true;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return true;
            }
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {

                // The list holds each physical file in the parent feature folder that has an .xml
                // extension and whose root element's local name is "Elements". ParentFeatureFolder
                // must already be set on the sheet being edited.
                PropSheetBase p = context.Instance as PropSheetBase;
                List<string> list = new List<string>();

                foreach (ProjectItem pi in p.ParentFeatureFolder.ProjectItems)
                {
                    if (pi.Kind != Constants.vsProjectItemKindPhysicalFile) continue;
                    // The name is lowercased first, so "Elements.XML" matches as well as
                    // "elements.xml".
                    if (Path.GetExtension(pi.Name.ToLower()) != ".xml") continue;
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, DTDs and external entities are not fetched while each
                    // candidate file is loaded.
                    doc.XmlResolver = null;
                    // Each candidate is fully parsed, so a malformed .xml file in the folder makes
                    // the load throw and no list is returned.
                    doc.Load(Common.GetProjectItemPath(pi));
                    if (doc.DocumentElement.LocalName == "Elements")
                    {
                        list.Add(pi.Name);
                    }
                }

                return new TypeConverter.StandardValuesCollection(list);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                PropSheetBase p = context.Instance as PropSheetBase;
                string stringvalue = value as string;

                // Non-empty input is cut at its last dot, filtered and given ".xml". For example,
                // "Fields.v2.xml" becomes "Fields.v2" and then gets ".xml" again, and "Fields"
                // simply gains ".xml". Empty or non-string input returns the current ElementInfo
                // file name and leaves the change flag alone.
                if (!string.IsNullOrEmpty(stringvalue))
                {
                    string s = stringvalue;
                    if (s.LastIndexOf(".") != -1) s = s.Substring(0, s.LastIndexOf("."));

                    s = Common.FilterIllegalCharsInFileName(s) + ".xml";

                    // Only this path sets the flag; nothing in this file clears it again.
                    p.ElementFileNameHasChanged = true;
                    return s;
                }
                else
                {
                    return p.ElementInfo.ElementFileName;
                }
            }


            /// <summary>
            /// Although the base class is ExpandableObjectConverter, returning false keeps the grid
            /// from showing sub-properties under the file name.
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the element file.
        /// </summary>
        /// <value>The element file.</value>
        [DisplayName("Element file name")]
        [TypeConverter(typeof(ElementFileTypeExpandableConverter))]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        [Browsable(true)]
        public virtual string ElementFileName
        {
            get { return m_element_file; }
            set { m_element_file = value; }
        }


        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [Browsable(false)]
        public SpecialProject Project
        {
            get { return m_project; }
            set { m_project = value; }
        }

        /// <summary>
        /// Gets or sets the element info.
        /// </summary>
        /// <value>The element info.</value>
        [Browsable(false)]
        public ElementInfo ElementInfo
        {
            get { return m_element_info; }
            set { m_element_info = value; }
        }

        /// <summary>
        /// Gets or sets the default resource file.
        /// </summary>
        /// <value>The default resource file.</value>
        [Browsable(false)]
        public string DefaultResourceFile
        {
            get { return m_default_resource_file; }
            set { m_default_resource_file = value; }
        }

        /// <summary>
        /// Gets or sets the parent feature folder.
        /// </summary>
        /// <value>The parent feature folder.</value>
        [Browsable(false)]
        public ProjectItem ParentFeatureFolder
        {
            get { return m_parent_feature_folder; }
            set { m_parent_feature_folder = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has unsaved resource changes.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has unsaved resource changes; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool HasUnsavedResourceChanges
        {
            // Reports true as soon as any managed resource container has unsaved changes and is
            // not read-only. Every managed ResourceStringContainer property must be non-null here,
            // because each one is dereferenced.
            get
            {
                // Find all resourcestringcontainer properties
                List<PropertyInfo> propertyList = GetAllManagedProperties();
                foreach (PropertyInfo p in propertyList)
                {
                    if (p.PropertyType == typeof(ResourceStringContainer))
                    {
                        ResourceStringContainer r_string = p.GetValue(this, null) as ResourceStringContainer;
                        if (r_string.HasUnsavedChanges && !r_string.IsResourceReadOnly) return true;
                    }
                }
                return false;
            }
            // Pushes the same flag to every managed resource container, read-only ones included.
            set
            {
                // Find all resourcestringcontainer properties
                List<PropertyInfo> propertyList = GetAllManagedProperties();
                foreach (PropertyInfo p in propertyList)
                {
                    if (p.PropertyType == typeof(ResourceStringContainer))
                    {
                        ResourceStringContainer r_string = p.GetValue(this, null) as ResourceStringContainer;
                        r_string.HasUnsavedChanges = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the prop XML node.
        /// </summary>
        /// <value>The prop XML node.</value>
        [Browsable(false)]
        public virtual XmlElement PropXmlNode
        {
            // Serializes the current property values into the stored element in place, then
            // returns that same element. With no element assigned, it returns null and writes
            // nothing.
            get
            {
                if (m_xml_element == null) return null;

                List<PropertyInfo> propertyList = GetAllManagedProperties();
                foreach (PropertyInfo p in propertyList)
                {
                    bool is_blank_ok = false;
                    // An attribute that is missing from an existing (not new) element may stay
                    // missing. For example, an existing element without Url and with an empty Url
                    // value is left without a Url attribute, while a new element gets Url="".
                    if (m_xml_element.GetAttributeNode(p.Name) == null && !this.ElementInfo.New)
                    {
                        is_blank_ok = true;
                    }
                    if (p.PropertyType == typeof(ResourceStringContainer))
                    {
                        ResourceStringContainer r_string = p.GetValue(this, null) as ResourceStringContainer;
                        string resource_definition;
                        // A null raw string is treated as empty, so for new elements or
                        // already-present attributes the attribute is still written, as an empty
                        // value.
                        if (r_string.RawString == null) resource_definition = string.Empty;
                        else resource_definition = r_string.RawString;

                        if (!is_blank_ok || !string.IsNullOrEmpty(resource_definition))
                        {
                            Common.SetXmlAttribute(m_xml_element, p.Name, resource_definition);
                        }
                    }
                    else
                    {
                        object o = p.GetValue(this, null);
                        // A property whose value is null is skipped entirely, so its attribute is
                        // neither written nor cleared.
                        if (o != null)
                        {
                            string s = p.GetValue(this, null).ToString();
                            if (!is_blank_ok || !string.IsNullOrEmpty(s))
                            {
                                // Boolean attributes are left out when their value matches
                                if (p.PropertyType == typeof(bool) || p.PropertyType.Name == "Nullable`1")
                                    Common.SetXmlAttributeIgnoreIfValueMatches(m_xml_element, p.Name, s);
                                else
                                    Common.SetXmlAttribute(m_xml_element, p.Name, s);
                            }
                        }
                    }
                }
                return m_xml_element;
            }
            // Assigning an element loads it: each managed property is set from the attribute of
            // the same name. DefaultResourceFile and ParentFeatureFolder must be set first,
            // because fresh resource containers are built from them.
            set
            {
                m_xml_element = value;

                if (value == null)
                    return;

                List<PropertyInfo> propertyList = this.GetAllManagedProperties();
                foreach (PropertyInfo p in propertyList)
                {
                    string s = Common.GetXmlAttribute(m_xml_element, p.Name);
                    // Nullable properties are parsed as bool and set only when the attribute has
                    // text. A value such as "1" is not accepted by bool.Parse and throws.
                    if (p.PropertyType.Name == "Nullable`1")
                    {
                        if (!string.IsNullOrEmpty(s))
                            p.SetValue(this, bool.Parse(s), null);
                    }
                    else if (p.PropertyType == typeof(ResourceStringContainer))
                    {
                        // Each load replaces the resource containers with new ones built from the
                        // raw attribute text, and so drops any earlier edits held in them.
                        ResourceStringContainer r_string = new ResourceStringContainer(s, this.DefaultResourceFile, this.ParentFeatureFolder);
                        if (p.PropertyType == typeof(ResourceStringContainer))
                        {
                            p.SetValue(this, r_string, null);
                        }
                    }
                    else
                    {
                        // Strings are set even when empty. Ints and bools are set only from
                        // non-empty text, and int.Parse throws on a non-numeric value. Properties
                        // of any other type are left unchanged.
                        if (p.PropertyType == typeof(string))
                            p.SetValue(this, s, null);
                        else if (p.PropertyType == typeof(int) && !string.IsNullOrEmpty(s))
                            p.SetValue(this, int.Parse(s), null);
                        else if (p.PropertyType == typeof(bool) && !string.IsNullOrEmpty(s))
                            p.SetValue(this, bool.Parse(s), null);
                    }
                }
                // Freshly loaded containers are marked clean so that the loaded text does not
                // count as an unsaved edit.
                this.HasUnsavedResourceChanges = false;

            }
        }

        #region Setup of property-related info
        /// <summary>
        /// Lists the public instance properties whose first Category attribute is "Properties" or
        /// "Main info". Attributes are read with inherit set to false. PropXmlNode and
        /// HasUnsavedResourceChanges carry no Category, so the loops that call this never reach
        /// them.
        /// </summary>
        private List<PropertyInfo> GetAllManagedProperties()
        {
            List<PropertyInfo> propertyList = new List<PropertyInfo>();
            PropertyInfo[] AllProperties = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo p in AllProperties)
            {
                object[] Attributes = p.GetCustomAttributes(typeof(CategoryAttribute), false);
                if (Attributes.Length > 0)
                {
                    string category = (Attributes[0] as CategoryAttribute).Category;
                    if (category == "Properties" || category == "Main info")
                    {
                        propertyList.Add(p);
                    }
                }
            }
            return propertyList;
        }
        #endregion
        #region overrides

        public override string ToString()
        {
            return base.ToString();
        }
        #endregion

        /// <summary>
        /// Invalidates the resource chache.
        /// </summary>
        public void InvalidateResourceChache()
        {
            // Find all resourcestringcontainer properties
            List<PropertyInfo> propertyList = GetAllManagedProperties();
            // Calls InvalidateCahe on every managed resource container; each must be non-null.
            foreach (PropertyInfo p in propertyList)
            {
                if (p.PropertyType == typeof(ResourceStringContainer))
                {
                    ResourceStringContainer r_string = p.GetValue(this, null) as ResourceStringContainer;
                    r_string.InvalidateCahe();
                }
            }
        }

        /// <summary>
        /// Initializes with new default resource file.
        /// </summary>
        public void SetNewDefaultResourceFile(string ResourceFile)
        {
            // Updates the sheet's own default first, so that containers created later through
            // CreateResourceStringContainer use the new file, and then retargets every existing
            // container.
            DefaultResourceFile = ResourceFile;

            // Find all resourcestringcontainer properties
            List<PropertyInfo> propertyList = GetAllManagedProperties();
            foreach (PropertyInfo p in propertyList)
            {
                if (p.PropertyType == typeof(ResourceStringContainer))
                {
                    ResourceStringContainer r_string = p.GetValue(this, null) as ResourceStringContainer;
                    r_string.DefaultResourceFile = ResourceFile;
                }
            }
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public void SaveChanges()
        {

            // For every managed resource container whose raw text is a resource reference, writes
            // each culture value into the matching .resx file. Containers holding plain text are
            // skipped, and so is any culture whose file cannot be found or checked out.
            List<PropertyInfo> propertyList = GetAllManagedProperties();
            foreach (PropertyInfo pi in propertyList)
            {
                if (pi.PropertyType == typeof(ResourceStringContainer))
                {
                    ResourceStringContainer rsc = pi.GetValue(this, null) as ResourceStringContainer;
                    string raw_name = rsc.RawString;

                    if (!ResourceHelper.IsResourceString(raw_name))
                    {
                        continue;
                    }

                    ResourceKeyInfo rki = ResourceHelper.ResolveRawStringDefinition(raw_name, DefaultResourceFile, this.ParentFeatureFolder);
                    // Keys are culture names, and the empty key stands for the neutral culture.
                    IDictionary<string, string> values = rsc.GetAllCultureValues(true);

                    foreach (KeyValuePair<string, string> kvp in values)
                    {
                        string rel_path_for_path;
                        // When the first resolution yields no path, the definition is resolved
                        // again for this culture. rki is overwritten, so the cultures that follow
                        // take the else branch whenever that second attempt found a path.
                        if (rki.Path == null)
                        {
                            rki = ResourceHelper.ResolveRawStringDefinition(raw_name, DefaultResourceFile, this.ParentFeatureFolder, kvp.Key);
                            if (rki.Path == null)
                            {
                                continue;
                            }
                            rel_path_for_path = rki.Path;
                        }
                        else
                        {
                            if (kvp.Key != string.Empty)
                                rel_path_for_path = Path.GetDirectoryName(rki.Path) + @"\" + rki.ResourceFile + "." + kvp.Key + ".resx";
                            else
                                rel_path_for_path = rki.Path;

                        }
                        ProjectItem pi_resource = null;

                        // We don't want an exception!
                        try
                        {
                            // The culture file is looked up by file name in the same project
                            // collection as the resolved resource item. Any failure leaves
                            // pi_resource null, so a file that is not in the project is skipped.
                            pi_resource = rki.ProjectItem.Collection.Item(Path.GetFileName(rel_path_for_path));
                        }
                        catch { }

                        if (pi_resource != null)
                        {
                            // Make sure the file is checked out
                            if (!Common.CheckOutItemFromSCC(pi_resource))
                            {
                                continue;
                            }


                            // The .resx is read as a DataSet, and each row of its "data" table is
                            // rebuilt as a name/value node, with a comment when that column
                            // exists.
                            XmlDataDocument Document = new XmlDataDocument();
                            Document.PreserveWhitespace = true;
                            Document.DataSet.ReadXml(rel_path_for_path);

                            // Convert Rows to nodes

                            List<System.Resources.ResXDataNode> rowList = new List<ResXDataNode>();
                            DataTable tableData = Document.DataSet.Tables["data"];

                            foreach (DataRow r in tableData.Rows)
                            {
                                ResXDataNode node = new ResXDataNode(r["name"] as string, r["value"] as string);
                                if (tableData.Columns.Contains("comments"))
                                    node.Comment = r["comments"] as string;
                                rowList.Add(node);
                            }

                            bool key_match = false;

                            // The whole file is rewritten: each existing entry is copied, and the
                            // entry named by the resolved key receives the new culture value. If
                            // no entry matched, the key is appended at the end.
                            using (System.Resources.ResXResourceWriter writerDomainRes = new System.Resources.ResXResourceWriter(rel_path_for_path))
                            {
                                foreach (ResXDataNode row in rowList)
                                {
                                    ResXDataNode node1 = row;
                                    if (node1.Name == rki.ResourceKey)
                                    {
                                        writerDomainRes.AddResource(rki.ResourceKey, kvp.Value);
                                        key_match = true;
                                    }
                                    else
                                    {
                                        writerDomainRes.AddResource(node1);
                                    }
                                }
                                if (!key_match)// No key match
                                {
                                    writerDomainRes.AddResource(rki.ResourceKey, kvp.Value);
                                }
                                writerDomainRes.Generate();
                                writerDomainRes.Close();
                            }

                        }
                    }
                }
            }

            // Cleared after the loop even when some cultures were skipped because they were not
            // found or could not be checked out.
            this.HasUnsavedResourceChanges = false;
        }

        /// <summary>
        /// Creates the resource string container.
        /// </summary>
        /// <param name="RawString">The raw string.</param>
        /// <returns></returns>
        public ResourceStringContainer CreateResourceStringContainer(string RawString)
        {
            // The container captures the current DefaultResourceFile and ParentFeatureFolder, so
            // set those before calling this.
            return new ResourceStringContainer(RawString, this.DefaultResourceFile, this.ParentFeatureFolder);
        }

        /// <summary>
        /// Sets the runtime attribute argument.
        /// </summary>
        /// <param name="Property">The property.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="Field">The field.</param>
        /// <param name="Value">The value.</param>
        public void SetRuntimeAttributeArgument(string Property, Type attribute, string Field, object Value)
        {
            // Changes, through reflection, a non-public instance field of the attribute instance
            // that TypeDescriptor returns for the named property, instead of replacing the
            // attribute. An unknown property name, attribute type or field name leaves a null and
            // causes a NullReferenceException.
            var prop = TypeDescriptor.GetProperties(this.GetType())[Property];
            var att = (Attribute)prop.Attributes[attribute];
            var field = att.GetType().GetField(Field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            field.SetValue(att, Value);
        }

        /// <summary>
        /// Element shared by both PropXmlNode accessors: the setter reads from it and the getter
        /// writes into it in place.
        /// </summary>
        private XmlElement m_xml_element;
        private string m_element_file;
        private SpecialProject m_project;
        private ElementInfo m_element_info;
        private string m_default_resource_file;
        private ProjectItem m_parent_feature_folder;

        /// <summary>
        /// Set by ElementFileTypeExpandableConverter.ConvertFrom when a non-empty name is entered;
        /// this class never resets it.
        /// </summary>
        [Browsable(false)]
        public bool ElementFileNameHasChanged { get; set; }

    }

    /// <summary>
    /// Property sheet for a list-instance element. It adds Id, Title, Url, TemplateType and
    /// FeatureId to the managed properties and converts TemplateType numbers in both directions.
    /// </summary>
    class PropSheetListInstance : PropSheetBase
    {
        /// <summary>
        /// Offers the enum names as choices. Because the list is not exclusive, a numeric or custom
        /// value can still be typed in.
        /// </summary>
        public class TemplateTypeExpandableConverter : StringConverter
        {

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                TypeConverter.StandardValuesCollection p = new TypeConverter.StandardValuesCollection(Enum.GetNames(typeof(ListTemplateTypeEnum)));
                return p;
            }
        }

        /// <summary>
        /// Default template type; after construction the XML load can overwrite it.
        /// </summary>
        private string m_TemplateType = "0";

        public PropSheetListInstance(string DefaultResourceFile, ProjectItem ParentFeatureFolder, ElementInfo Element)
        {
            // These two are assigned first, because the containers below and the PropXmlNode
            // setter build resource containers from them.
            this.DefaultResourceFile = DefaultResourceFile;
            this.ParentFeatureFolder = ParentFeatureFolder;

            // Title and Url start as empty containers, so that the reflective loops do not meet
            // nulls when no XML node is loaded.
            this.Title = new ResourceStringContainer(string.Empty, DefaultResourceFile, ParentFeatureFolder);
            this.Url = new ResourceStringContainer(string.Empty, DefaultResourceFile, ParentFeatureFolder);

            this.ElementInfo = Element;
            this.ElementFileName = Element.ElementFileName;

            // Without an XML node the defaults stay in place and the PropXmlNode getter returns
            // null.
            if (Element.XmlElementNode != null) PropXmlNode = Element.XmlElementNode;

        }

        private string m_Id;

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The instance ID.</value>
        [Description("Instance ID"), Category("Properties")]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        public string Id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        private ResourceStringContainer m_Title;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [Description("Title"), Category("Properties")]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        public ResourceStringContainer Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }

        private ResourceStringContainer m_URL;

        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        /// <value>The url.</value>
        [Category("Properties")]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        [TypeConverter(typeof(ResourceExpandableObjectConverter))]
        [Description("Url")]
        public ResourceStringContainer Url
        {
            get
            {
                return m_URL;
            }
            set
            {
                m_URL = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the template.
        /// </summary>
        /// <value>The type of the template.</value>
        [Category("Properties")]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        [TypeConverter(typeof(TemplateTypeExpandableConverter))]
        [Description("Custom list template type")]
        public string TemplateType
        {
            get
            {
                return m_TemplateType;
            }
            // A numeric value is replaced by its enum name when one is defined, for example "100"
            // becomes that member's name, and an undefined number such as "999" is kept as typed.
            // A non-numeric value makes int.Parse throw and falls into the catch.
            set
            {

                try
                {
                    int listTemplateType = int.Parse(value);
                    string listCode = Enum.GetName(typeof(ListTemplateTypeEnum), listTemplateType);
                    if (listCode != null)
                    {
                        m_TemplateType = listCode;
                    }
                    else
                    {
                        m_TemplateType = value;
                    }
                }
                catch
                {
                    try
                    {
                        // Name matching is case-sensitive. A recognized name also sets FeatureId
                        // from the built-in list type's feature id, in upper case, and the numeric
                        // path above leaves FeatureId untouched.
                        ListTemplateTypeEnum e = (ListTemplateTypeEnum)Enum.Parse(typeof(ListTemplateTypeEnum), value, false);
                        FeatureId = Common.GetFeatureIdForBuiltInListType((int)e).ToString().ToUpper();
                    }
                    catch
                    {
                    }
                    // The value is kept as given whether or not it was a known name, and a null
                    // value is stored as null.
                    m_TemplateType = value;
                }
            }
        }

        private string m_Ft;

        /// <summary>
        /// Gets or sets the feature ID.
        /// </summary>
        /// <value>The feature ID.</value>
        [Description("Feature ID"), Category("Properties")]
        [RefreshPropertiesAttribute(RefreshProperties.None)]
        public string FeatureId
        {
            get
            {
                return m_Ft;
            }
            set
            {
                m_Ft = value;
            }
        }

        /// <summary>
        /// Gets or sets the prop XML node.
        /// </summary>
        /// <value>The prop XML node.</value>
        [Browsable(false)]
        public override XmlElement PropXmlNode
        {
            get
            {
                // The base getter has written TemplateType as the stored enum name, and this step
                // converts that name back to its number in the attribute.
                XmlElement xe = base.PropXmlNode;
                if (xe == null) return null;
                try
                {
                    // A missing attribute reads as "", which fails both parses and leaves the
                    // attribute as it is. Only FormatException is caught here, so a number too
                    // large for int throws OverflowException.
                    int.Parse(xe.GetAttribute("TemplateType"));
                }
                catch (FormatException)
                {
                    try
                    {
                        ListTemplateTypeEnum e = (ListTemplateTypeEnum)Enum.Parse(typeof(ListTemplateTypeEnum), xe.GetAttribute("TemplateType"), false);
                        xe.SetAttribute("TemplateType", ((int)e).ToString());
                    }
                    catch
                    {
                    }
                }

                return xe;
            }
            set
            {
                // The base setter loads every property first, Id among them. The value must be
                // non-null, since it is dereferenced right after.
                base.PropXmlNode = value;

                // Generate id if nessecary
                XmlElement el = value;
                string s = el.GetAttribute("Id");
                if (string.IsNullOrEmpty(s))
                {
                    // A missing or empty Id gets a random number from 0 to 65534; nothing here
                    // checks it against other instances.
                    Id = new Random().Next(65535).ToString();
                }
                else
                {
                    try
                    {
                        Id = s;
                    }
                    catch
                    {
                    }
                }
            }
        }

        #region overrides

        public override string ToString()
        {
            // Url, or element name and ID when no url is set
            string sFileUrl = this.Url.GetValue(null);
            // For example, ElementName "Tasks" with ID 3 and no Url gives "<ListInstance> Tasks3",
            // with no separator between name and number.
            if (string.IsNullOrEmpty(sFileUrl)) sFileUrl = this.ElementInfo.ElementName + this.ElementInfo.ID.ToString();


            return "<ListInstance> " + sFileUrl;
        }
        #endregion
    }
}

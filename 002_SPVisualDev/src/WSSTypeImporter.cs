/*
 * Turns SharePoint feature XML into C# entity classes inside a Visual Studio code file, through
 * the EnvDTE code model. MakeEntityClassesFromFeatureDef reads Feature.xml, then each element
 * manifest it lists, and adds one class per Field, ListInstance, ContentType or ListTemplate
 * element. For list and content-type classes it collects the field references from list schemas
 * and content types on the local farm, including the parent content types. It then renders each
 * referenced field as a property of a nested FieldValuesStruct and as a class inside a nested
 * FieldDefinitions class. Classes are tagged with attributes that hold feature, field and
 * content-type IDs, so a rerun finds the class it made before and reuses it. CodeFile must be set
 * before generation, and WSSFieldsInAssembly before any FieldDefinitions class is rendered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.TemplateWizard;
using EnvDTE80;
using EnvDTE;
using System.Xml;
using System.IO;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using System.Globalization;
using System.Linq;

namespace SPVisualDev
{
    /// <summary>
    /// Holds the target code file and known field classes between calls; every generation step
    /// writes into the same CodeFile.
    /// </summary>
    public class WSSTypeImporter
    {
        /// <summary>
        /// Maps a field ID to the class name that a generated field definition inherits from in
        /// place of the generic WSSField base. ProcessFieldXml reads it without a null check.
        /// </summary>
        private Dictionary<Guid, string> _wssFieldsInAssembly;
        public Dictionary<Guid, string> WSSFieldsInAssembly
        {
            get { return _wssFieldsInAssembly; }
            set { _wssFieldsInAssembly = value; }
        }
        /// <summary>
        /// The code model of the file that receives the generated code. All imports, namespaces and
        /// classes are added through it.
        /// </summary>
        private FileCodeModel2 _codeFile;
        public FileCodeModel2 CodeFile
        {
            get { return _codeFile; }
            set { _codeFile = value; }
        }

        /// <summary>
        /// Entry point: requires CodeFile, ensures the imports the generated code needs, picks or
        /// creates the target namespace, fills it from the feature folder and saves the file. When
        /// isNewFile is true, the first namespace found is renamed to Namespace and emptied before
        /// generation; otherwise existing classes stay and are matched by their attributes.
        /// </summary>
        public void MakeEntityClassesFromFeatureDef(string FeatureFolderPath, string Namespace, bool isNewFile)
        {
            if (CodeFile == null)
                throw new Exception("No code file specified.");

            // AddCodeImport skips any namespace that the file already imports, so calling this on
            // every run adds no duplicate using directives.
            this.AddCodeImport("System");
            this.AddCodeImport("System.Collections.Generic");
            this.AddCodeImport("System.Text");
            this.AddCodeImport("SPDevExtensions.WSSTES");
            this.AddCodeImport("Microsoft.SharePoint");

            // Only the first namespace element at file level is used; any later namespaces in the
            // file are left alone.
            CodeNamespace cdNameSpace = null;
            foreach (CodeElement ce in CodeFile.CodeElements)
            {
                if (ce.Kind == vsCMElement.vsCMElementNamespace)
                {
                    // Renaming happens only for new files, so an existing file keeps its namespace
                    // even if Namespace differs.
                    if (isNewFile)
                        ce.Name = Namespace;
                    cdNameSpace = ce as CodeNamespace;
                    break;
                }
            }

            // A file with no namespace gets one named Namespace. The null second argument lets the
            // code model choose its position.
            if (cdNameSpace == null)
                cdNameSpace = CodeFile.AddNamespace(Namespace, null);
            if (isNewFile)
            {
                // Clears the namespace of a new file before generating. The children are listed
                // first, since the collection is modified while they are removed.
                foreach (CodeElement element in cdNameSpace.Children.Cast<CodeElement>().ToList())
                    cdNameSpace.Remove(element);
            }

            // Generation must finish before the save below, because all changes go through the
            // code model of the open file.
            ProcessFeatureDefinitionFile(FeatureFolderPath, cdNameSpace);
            // Saves the project item that owns the code file to its own path, so the generated
            // text is written to disk.
            CodeFile.Parent.Save(Common.GetProjectItemPath(CodeFile.Parent));
        }

        /// <summary>
        /// Loads Feature.xml from the folder, accepting a path with or without a trailing
        /// backslash. It then processes each ElementManifest it lists, passing on the feature's Id
        /// taken from the root element.
        /// </summary>
        private void ProcessFeatureDefinitionFile(string FeatureFolderPath, CodeNamespace cdNameSpace)
        {
            XmlDocument xmlFeatureDefFile = new XmlDocument();
            if (FeatureFolderPath.EndsWith(@"\"))
                xmlFeatureDefFile.Load(FeatureFolderPath + @"Feature.xml");
            else
                xmlFeatureDefFile.Load(FeatureFolderPath + @"\Feature.xml");

            XmlNamespaceManager xmlFeatureDefFileNamespaceManager = new XmlNamespaceManager(xmlFeatureDefFile.NameTable);
            xmlFeatureDefFileNamespaceManager.AddNamespace("ns", "http://schemas.microsoft.com/sharepoint/");

            // The manifests are in the SharePoint XML namespace, so the query needs the "ns"
            // prefix registered above; without it no nodes would match.
            XmlNodeList News = xmlFeatureDefFile.SelectNodes("//ns:ElementManifest", xmlFeatureDefFileNamespaceManager);
            foreach (XmlNode node in News)
            {
                XmlDocument xmlElementDefFile = new XmlDocument();
                // Location is taken as relative to the feature folder; a manifest without a
                // Location attribute throws here.
                xmlElementDefFile.Load(FeatureFolderPath + "\\" + node.Attributes["Location"].Value);
                ProcessElementFile(xmlElementDefFile, FeatureFolderPath, xmlFeatureDefFile.DocumentElement.Attributes["Id"].Value, cdNameSpace);
            }
        }

        /// <summary>
        /// Dispatches each child element of an element manifest by name. Field, ListInstance,
        /// ContentType and ListTemplate each produce a class; any other element is ignored.
        /// </summary>
        private void ProcessElementFile(XmlDocument elementFile, string FeatureFolderPath, string FeatureId, CodeNamespace cdNameSpace)
        {
            foreach (XmlNode element in elementFile.DocumentElement.ChildNodes)
            {
                // Skips whitespace, comments and other non-element nodes, which have no attributes
                // to read.
                if (element.NodeType != XmlNodeType.Element)
                    continue;
                XmlAttributeCollection attribs = element.Attributes;
                if (element.Name == "Field")
                {
                    // It's a WSS field definition

                    // parse the "ID" and "Name" attributes from the Field element
                    string fieldID = GetElementDefinitionAttribute(attribs, "ID");
                    // Field IDs appear under either casing of the attribute name; "ID" wins when
                    // both exist.
                    if (string.IsNullOrEmpty(fieldID))
                        fieldID = GetElementDefinitionAttribute(attribs, "Id");
                    string fieldName = GetElementDefinitionAttribute(attribs, "Name");
                    string sharePointDataType = GetElementDefinitionAttribute(attribs, "Type");
                    // LookupMulti is folded into Lookup before both the CLR type mapping and the
                    // SPFieldType parse, so it ends up as a string-valued Lookup.
                    if (sharePointDataType == "LookupMulti")
                        sharePointDataType = "Lookup";
                    string dataType;
                    // Maps SharePoint types to the generic value type: Counter and Integer become
                    // int?, Number becomes double?, Boolean becomes bool?, DateTime stays
                    // non-nullable DateTime, and everything else, including Text, Choice and
                    // Lookup, becomes string.
                    if (sharePointDataType == "Counter" || sharePointDataType == "Integer")
                        dataType = "int?";
                    else if (sharePointDataType == "Number")
                        dataType = "double?";
                    else if (sharePointDataType == "Boolean")
                        dataType = "bool?";
                    else if (sharePointDataType == "DateTime")
                        dataType = "DateTime";
                    else
                        dataType = "string";

                    string fieldTypeCode;
                    try
                    {
                        // Enum parsing is case-sensitive and throws for names that SPFieldType
                        // does not define. For example, "Text" yields "FieldType =
                        // SPFieldType.Text", while a custom type name falls to the catch below.
                        SPFieldType fieldType = (SPFieldType)SPFieldType.Parse(typeof(SPFieldType), sharePointDataType);
                        fieldTypeCode = "FieldType = SPFieldType." + fieldType.ToString();
                    }
                    catch
                    {
                        // Any parse failure is treated as a custom field type whose name is quoted
                        // as a string literal.
                        fieldTypeCode = "CustomFieldType = \"" + sharePointDataType.ToString() + "\"";
                    }
                    // The field's Name attribute serves as both the class name and the first type
                    // argument of the WSSField base, e.g. Name "Priority" with Type "Number" gives
                    // class Priority : WSSField<Priority, double?>.
                    string labelOrFormulaOrURL = GetElementDefinitionAttribute(attribs, "Name");
                    string codeReference = "WSSField<" + labelOrFormulaOrURL + ", " + dataType + ">";

                    CodeClass cdFieldClass = AddFieldClass(cdNameSpace as CodeElement, new Guid(FeatureId), new Guid(fieldID), labelOrFormulaOrURL, codeReference);
                }
                else if (element.Name == "ListInstance")
                {
                    // get the URl, title of the list
                    string listTitle = GetElementDefinitionAttribute(attribs, "Title");
                    // Url identifies the list instance, and a class with the same feature and URL
                    // (compared case-insensitively) is reused.
                    string listUrl = GetElementDefinitionAttribute(attribs, "Url");

                    // TemplateType is matched against the Type attribute of ListTemplate elements
                    // to locate the template's Schema.xml.
                    string templateId = GetElementDefinitionAttribute(attribs, "TemplateType");
                    // parse out the class name from the URL.
                    string labelOrFormulaOrURL = listUrl.Replace(" ", "");
                    // The class name is the last URL segment, without its spaces.
                    if (listUrl.LastIndexOf("/") == -1)
                        labelOrFormulaOrURL = listUrl.Replace(" ", "");
                    else
                        labelOrFormulaOrURL = listUrl.Substring(listUrl.LastIndexOf("/") + 1).Replace(" ", "");
                    // Example: Url "Lists/My Tasks" gives the class name MyTasks, which derives
                    // from WSSListInstance<MyTasks>.
                    CodeClass cdListPropertiesClass = AddListInstanceClass(cdNameSpace as CodeElement, new Guid(FeatureId), listUrl, labelOrFormulaOrURL, "WSSListInstance<" + labelOrFormulaOrURL + ">");

                    // The schema lookup uses the ListInstance's own FeatureId attribute, which
                    // names the feature that installs the template, not the feature being
                    // processed. That feature must be installed on the local farm.
                    this.ProcessListSchemaXML(cdListPropertiesClass, GetElementDefinitionAttribute(attribs, "FeatureId"), templateId);
                }
                else if (element.Name == "ContentType")
                {
                    // Name becomes the class name, and ID is parsed as an SPContentTypeId to tag
                    // and later match the class.
                    string cTypeName = GetElementDefinitionAttribute(attribs, "Name");
                    string cTypeId = GetElementDefinitionAttribute(attribs, "ID");
                    // Example: Name "$Resources:Project Item" gives class ProjectItem. Only the
                    // prefix and spaces are removed; any resource file part stays in the name.
                    string labelOrFormulaOrURL = cTypeName.Replace("$Resources:", "").Replace(" ", "");
                    CodeClass cdContentTypeClass = AddContentTypeClass(cdNameSpace as CodeElement, new Guid(FeatureId), new SPContentTypeId(cTypeId), labelOrFormulaOrURL, "WSSContentType<" + labelOrFormulaOrURL + ">");

                    // Fills the class with members for the fields this content type and its
                    // ancestors reference.
                    this.ProcessContentTypeSchema(cdContentTypeClass, element);
                }
                else if (element.Name == "ListTemplate")
                {
                    // The template's internal Name serves as both the class name and the key that
                    // identifies an existing class.
                    string templateInternalName = GetElementDefinitionAttribute(attribs, "Name");
                    string templateType = GetElementDefinitionAttribute(attribs, "Type");
                    CodeClass cdListTemplateProperties = AddListTemplateClass(cdNameSpace as CodeElement, new Guid(FeatureId), templateInternalName, templateInternalName, "WSSListTemplate<" + templateInternalName + ">");

                    // Unlike the ListInstance case, the schema is looked up in the current
                    // feature, because the template is defined here.
                    this.ProcessListSchemaXML(cdListTemplateProperties, FeatureId, templateType);
                }
            }
        }

        /// <summary>
        /// Adds a using directive only when no import statement in the file already names the
        /// namespace exactly.
        /// </summary>
        void AddCodeImport(string ImportNamespace)
        {
            foreach (CodeElement el in CodeFile.CodeElements)
            {
                if (el.Kind == vsCMElement.vsCMElementImportStmt)
                {
                    CodeImport import = el as CodeImport;
                    if (import.Namespace == ImportNamespace)
                        return;
                }
            }
            // The null position and empty alias let the code model place a plain using directive
            // where it chooses.
            CodeFile.AddImport(ImportNamespace, null, "");
        }

        /// <summary>
        /// Returns the class for a content type, in three steps. It first looks for a class whose
        /// WSSFeatureAssociation and WSSContentTypeAttributes IDs match. Failing that, it takes any
        /// class already named ClassName. Otherwise it creates one.
        /// </summary>
        private CodeClass AddContentTypeClass(CodeElement Parent, Guid FeatureId, SPContentTypeId ContentTypeID, string ClassName, string BaseString)
        {
            CodeClass cdContentTypeClass;

            // See if there is an existing class
            foreach (CodeElement el in Parent.Children)
            {
                if (el.Kind == vsCMElement.vsCMElementClass)
                {
                    try
                    {
                        // Attribute values come back as source text with quotes, which are
                        // stripped before parsing. A class lacking either attribute throws inside
                        // the try and is simply skipped.
                        Guid featureID = new Guid(((((el as CodeClass).Attributes.Item("WSSFeatureAssociation") as CodeAttribute)
                            .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        SPContentTypeId listContentTypeID = new SPContentTypeId(((((el as CodeClass).Attributes.Item("WSSContentTypeAttributes") as CodeAttribute)
                            .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        // Both the feature ID and the content type ID must match, so the same
                        // content type from two features yields two classes.
                        if (FeatureId == featureID && ContentTypeID == listContentTypeID)
                            return (CodeClass)el;
                    }
                    catch { }
                }
            }

            // No existing class, find the class name if necessary, then create.
            try
            {
                // Item throws when no child has this name, and the catch uses that to decide on
                // creation. A class found by name here is returned as it is, without the tagging
                // attributes.
                cdContentTypeClass = (Parent.Children.Item(ClassName) as CodeClass);
            }
            catch
            {
                // Parent may be a namespace or a class, since generated classes can be nested;
                // position -1 appends at the end.
                if (Parent is CodeNamespace)
                    cdContentTypeClass = (Parent as CodeNamespace).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                else
                    cdContentTypeClass = (Parent as CodeClass).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                // Position 0 puts the feature attribute first and -1 appends the content type
                // attribute after it. The ID formats match what the search loop above parses.
                cdContentTypeClass.AddAttribute("WSSFeatureAssociation", "ID = \"" + FeatureId.ToString() + "\"", 0);
                cdContentTypeClass.AddAttribute("WSSContentTypeAttributes", "ID = \"" + ContentTypeID.ToString() + "\"", -1);
            }
            return cdContentTypeClass;
        }

        /// <summary>
        /// Same find-or-create pattern as AddContentTypeClass, keyed by feature ID plus the
        /// template's InternalName.
        /// </summary>
        private CodeClass AddListTemplateClass(CodeElement Parent, Guid FeatureId, string InternalName, string ClassName, string BaseString)
        {
            CodeClass cdListTemplateClass;

            // See if there is an existing class
            foreach (CodeElement el in Parent.Children)
            {
                if (el.Kind == vsCMElement.vsCMElementClass)
                {
                    try
                    {
                        Guid featureID = new Guid(((((el as CodeClass).Attributes.Item("WSSFeatureAssociation") as CodeAttribute)
                            .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        // InternalName is compared as exact, case-sensitive text after the quotes
                        // are stripped.
                        string internalName = ((((el as CodeClass).Attributes.Item("WSSListTemplateAttributes") as CodeAttribute)
                            .Children.Item("InternalName")) as CodeAttributeArgument).Value.Replace("\"", "");
                        if (FeatureId == featureID && InternalName == internalName)
                            return (CodeClass)el;
                    }
                    catch { }
                }
            }

            // No existing class, find the class name if necessary, then create.
            try
            {
                // A class that already has ClassName but lacks the tags is reused as it stands;
                // only new classes receive the attributes.
                cdListTemplateClass = (Parent.Children.Item(ClassName) as CodeClass);
            }
            catch
            {
                if (Parent is CodeNamespace)
                    cdListTemplateClass = (Parent as CodeNamespace).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                else
                    cdListTemplateClass = (Parent as CodeClass).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                cdListTemplateClass.AddAttribute("WSSFeatureAssociation", "ID = \"" + FeatureId.ToString() + "\"", 0);
                cdListTemplateClass.AddAttribute("WSSListTemplateAttributes", "InternalName = \"" + InternalName + "\"", -1);
            }
            return cdListTemplateClass;
        }

        /// <summary>
        /// Same find-or-create pattern, keyed by feature ID plus the web-relative list URL.
        /// </summary>
        private CodeClass AddListInstanceClass(CodeElement Parent, Guid FeatureId, string WebRelURL, string ClassName, string BaseString)
        {
            CodeClass cdFieldClass;

            // See if there is an existing class
            foreach (CodeElement el in Parent.Children)
            {
                if (el.Kind == vsCMElement.vsCMElementClass)
                {
                    try
                    {
                        Guid featureID = new Guid(((((el as CodeClass).Attributes.Item("WSSFeatureAssociation") as CodeAttribute)
                            .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        string webRelURL = ((((el as CodeClass).Attributes.Item("WSSListInstanceAttributes") as CodeAttribute)
                            .Children.Item("WebRelURL")) as CodeAttributeArgument).Value.Replace("\"", "");
                        // URLs are compared after lower-casing, so "Lists/Tasks" and "lists/tasks"
                        // refer to the same class.
                        if (FeatureId == featureID && WebRelURL.ToLower() == webRelURL.ToLower())
                            return (CodeClass)el;
                    }
                    catch { }
                }
            }

            // No existing class, find the class name if necessary, then create.
            try
            {
                // Lookup by name throws when absent; the catch then creates and tags a new class.
                cdFieldClass = (Parent.Children.Item(ClassName) as CodeClass);
            }
            catch
            {
                if (Parent is CodeNamespace)
                    cdFieldClass = (Parent as CodeNamespace).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                else
                    cdFieldClass = (Parent as CodeClass).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                cdFieldClass.AddAttribute("WSSFeatureAssociation", "ID = \"" + FeatureId.ToString() + "\"", 0);
                cdFieldClass.AddAttribute("WSSListInstanceAttributes", "WebRelURL = \"" + WebRelURL + "\"", -1);
            }
            return cdFieldClass;
        }

        /// <summary>
        /// Find-or-create for a field class. When FeatureId is Guid.Empty, as for classes nested in
        /// FieldDefinitions, only the WSSFieldAttributes ID is matched and no feature attribute is
        /// written.
        /// </summary>
        private CodeClass AddFieldClass(CodeElement Parent, Guid FeatureId, Guid FieldID, string ClassName, string BaseString)
        {
            CodeClass cdFieldClass;

            // See if there is an existing class
            foreach (CodeElement el in Parent.Children)
            {
                if (el.Kind == vsCMElement.vsCMElementClass)
                {
                    try
                    {
                        Guid featureID;
                        // With an empty FeatureId the feature attribute is not read at all, so
                        // untagged nested classes can still match on field ID alone.
                        if (FeatureId == Guid.Empty)
                            featureID = Guid.Empty;
                        else
                            featureID = new Guid(((((el as CodeClass).Attributes.Item("WSSFeatureAssociation") as CodeAttribute)
                                .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        Guid fieldID = new Guid(((((el as CodeClass).Attributes.Item("WSSFieldAttributes") as CodeAttribute)
                            .Children.Item("ID")) as CodeAttributeArgument).Value.Replace("\"", ""));
                        if (FeatureId == featureID && FieldID == fieldID)
                            return (CodeClass)el;
                    }
                    catch { }
                }
            }

            // No existing class, find the class name if necessary, then create.
            try
            {
                // A class already named ClassName is reused even if it holds a different field ID.
                cdFieldClass = (Parent.Children.Item(ClassName) as CodeClass);
            }
            catch
            {
                CodeElement position = FindLastPosition(Parent, vsCMElement.vsCMElementClass, "WSSFeatureAssociation");
                if (Parent is CodeNamespace)
                    cdFieldClass = (Parent as CodeNamespace).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                else
                    cdFieldClass = (Parent as CodeClass).AddClass(ClassName, -1, BaseString, null, vsCMAccess.vsCMAccessPublic);
                // The feature attribute is written only for top-level field classes; nested
                // definitions carry just the field ID.
                if (FeatureId != Guid.Empty)
                    cdFieldClass.AddAttribute("WSSFeatureAssociation", "ID = \"" + FeatureId.ToString() + "\"", 0);
                cdFieldClass.AddAttribute("WSSFieldAttributes", "ID = \"" + FieldID.ToString() + "\"", -1);
            }
            return cdFieldClass;
        }

        /// <summary>
        /// Returns the property for a field in a struct or class. It looks up a member named
        /// "Field" plus FieldName, then any property whose WSSFieldValueProperty FieldID matches.
        /// Failing both, it creates an auto-property named FieldName of the given type.
        /// </summary>
        private CodeProperty AddFieldProperty(CodeElement cdElement, string FieldName, Guid FieldID, object type)
        {
            CodeProperty cdProperty = null;
            try
            {
                // Item throws when the name is absent; the exception is swallowed so the search
                // falls through to the attribute match.
                cdProperty = cdElement.Children.Item("Field" + FieldName) as CodeProperty;
            }
            catch { }

            if (cdProperty == null)
            {
                // Look for a property that has a "WSSFieldValueAttribute" with "FieldID" set to the FieldID we're looking for.
                foreach (CodeElement el in cdElement.Children)
                {
                    if (el.Kind == vsCMElement.vsCMElementProperty)
                    {
                        CodeProperty fieldProperty = el as CodeProperty;

                        try
                        {
                            // Properties without the attribute or its FieldID argument throw here
                            // and are skipped.
                            Guid fieldIDOnAttribute = new Guid(((((fieldProperty.Attributes.Item("WSSFieldValueProperty") as CodeAttribute)
                                .Children.Item("FieldID")) as CodeAttributeArgument).Value.Replace("\"", "")));
                            if (fieldIDOnAttribute == FieldID)
                            {
                                return fieldProperty;
                            }
                        }
                        catch { }
                    }
                }


                // If the property doesn't exist by name or by the WSSFieldValueAttribute, create it.
                CodeElement position = FindLastPosition(cdElement, vsCMElement.vsCMElementProperty, "WSSFieldValueProperty");
                // The new property is positioned relative to the last property that already
                // carries WSSFieldValueProperty, as FindLastPosition returns it, which keeps
                // generated properties grouped.
                if (cdElement is CodeClass)
                    cdProperty = (cdElement as CodeClass).AddProperty(FieldName, FieldName, type, position, vsCMAccess.vsCMAccessPublic, null);
                else
                    cdProperty = (cdElement as CodeStruct).AddProperty(FieldName, FieldName, type, position, vsCMAccess.vsCMAccessPublic, null);

                // The attribute records both the field ID and the internal name, so later runs can
                // find the property by ID even if it is renamed.
                cdProperty.AddAttribute("WSSFieldValueProperty", "FieldID = \"" + FieldID.ToString() + "\", InternalName = \"" + FieldName + "\"", -1);

                // Remove the auto-generation comment
                EditPoint ep = cdProperty.Getter.StartPoint.CreateEditPoint();
                // The code model generates accessor bodies. Replacing each accessor's whole span
                // with "get;" and "set;" turns the property into an auto-implemented one.
                ep.Delete(cdProperty.Getter.EndPoint);
                ep.Insert("get;");
                ep = cdProperty.Setter.StartPoint.CreateEditPoint();
                ep.Delete(cdProperty.Setter.EndPoint);
                ep.Insert("set;");
            }
            return cdProperty;
        }

        /// <summary>
        /// Returns the named attribute of a class if present, or adds it with Value when Item
        /// throws because it is missing. An existing attribute keeps its old value.
        /// </summary>
        private CodeAttribute AddCodeAttribute(CodeClass cdClass, string AttributeName, string Value)
        {
            CodeAttribute cdAttribute;
            try
            {
                cdAttribute = cdClass.Attributes.Item(AttributeName) as CodeAttribute;
            }
            catch
            {
                cdAttribute = cdClass.AddAttribute(AttributeName, Value, -1);
            }
            return cdAttribute;
        }

        /// <summary>
        /// Returns the named argument of an attribute, or null when the lookup throws because it is
        /// absent.
        /// </summary>
        private CodeAttributeArgument GetCodeAttributeArgument(CodeAttribute cdAttribute, string Name)
        {
            CodeAttributeArgument cdAArg = null;
            try
            {
                cdAArg = cdAttribute.Children.Item(Name) as CodeAttributeArgument;
            }
            catch { }
            return cdAArg;
        }

        /// <summary>
        /// Reads an XML attribute by name and returns string.Empty instead of null when it is
        /// missing, so callers can test with IsNullOrEmpty or equality.
        /// </summary>
        private static string GetElementDefinitionAttribute(XmlAttributeCollection Attributes, string Attribute)
        {
            if (Attributes.GetNamedItem(Attribute) != null)
                return Attributes[Attribute].Value;
            else
                return string.Empty;
        }

        #region Process COntentType Schema (Field CodeClasses only)
        /// <summary>
        /// Collects the fields a content-type element references, including those of its ancestors,
        /// and renders them into the class. The two passes fill the value struct and the
        /// FieldDefinitions class.
        /// </summary>
        private void ProcessContentTypeSchema(CodeClass ParentClass, XmlNode ContentTypeXmlNode)
        {
            List<AddedFieldsStruct> AddedFields = new List<AddedFieldsStruct>();
            // AddedFields keeps the order of discovery: the content type's own references come
            // first, then those of each parent in turn. RenderFieldContent depends on that order
            // to apply removals.
            ParseFieldRefsInContentType(ContentTypeXmlNode, AddedFields);

            // Create the FieldValueStruct if it doesn't exist
            // No server reload exception will be thrown since we're creating this struct on the fly via the class name.
            try
            {
                // Declares a public FieldValues member of type FieldValuesStruct, initialized with
                // new. Any exception from adding it is swallowed, so generation goes on either
                // way.
                CodeVariable cdField = ParentClass.AddVariable("FieldValues", "FieldValuesStruct", -1, vsCMAccess.vsCMAccessPublic, null);
                cdField.InitExpression = "new FieldValuesStruct()";
            }
            catch { }

            // Generate the appropriate Field CodeClasses
            RenderFieldContent(ParentClass, AddedFields, 0);
            // Pass 0 must run as well as pass 1: each pass creates or reuses only its own
            // container, the struct or the FieldDefinitions class.
            RenderFieldContent(ParentClass, AddedFields, 1);
        }
        #endregion
        #region Process List Schema (List Instance File)
        /// <summary>
        /// Gathers every field a list template defines or references and renders them into the
        /// class. The template is found through the feature on the local farm, and its folder name
        /// comes from the matching ListTemplate element's Name.
        /// </summary>
        private void ProcessListSchemaXML(CodeClass ParentClass, string FeatureId, string ListType)
        {
            // Find the folder that corresponds to this list type
            string templateName = null;
            // Looks up the installed feature definition by ID; an ID that is not a valid GUID
            // throws before the lookup.
            SPFeatureDefinition listFeatureDefinition = SPFarm.Local.FeatureDefinitions[new Guid(FeatureId)];
            if (listFeatureDefinition == null)
                throw new Exception("Feature '" + FeatureId + "' of list type '" + ListType + "' is not installed on the local farm.");

            // Element definitions are read for the invariant culture. The first ListTemplate whose
            // Type equals ListType supplies the folder name.
            foreach (SPElementDefinition element in listFeatureDefinition.GetElementDefinitions(CultureInfo.InvariantCulture))
            {
                if (element.ElementType == "ListTemplate")
                {
                    if (GetElementDefinitionAttribute(element.XmlDefinition.Attributes, "Type") == ListType)
                    {
                        templateName = GetElementDefinitionAttribute(element.XmlDefinition.Attributes, "Name");
                        break;
                    }
                }
            }

            // GetElementDefinitionAttribute never returns null, so templateName stays null only
            // when no ListTemplate element has a matching Type.
            if (templateName == null)
                throw new Exception("List type '" + ListType + "' not found.");

            // Now go and parse the field information that is in the schema.xml for the list template
            string schemaFilePath = listFeatureDefinition.RootDirectory + "\\" + templateName + "\\Schema.xml";
            // The check runs before loading so that a missing file gives a message with the full
            // expected path.
            if (!File.Exists(schemaFilePath))
                throw new Exception("Schema.xml file not found at " + schemaFilePath);

            // Load the list definition
            XmlDocument xmlListDef = new XmlDocument();
            // Whitespace nodes are dropped on load, so the child nodes walked below are mostly
            // elements.
            xmlListDef.PreserveWhitespace = false;
            xmlListDef.Load(listFeatureDefinition.RootDirectory + "\\" + templateName + "\\Schema.xml");
            // Used to track all the fields added
            List<AddedFieldsStruct> AddedFields = new List<AddedFieldsStruct>();

            // Schema.xml files may or may not declare the SharePoint namespace. Each branch uses
            // XPath with or without a prefix to match, since unprefixed XPath never matches
            // namespaced nodes.
            if (xmlListDef.DocumentElement.NamespaceURI == "http://schemas.microsoft.com/sharepoint/")
            {
                // This list def has a namespace... Create a namespace manager
                XmlNamespaceManager ns = new XmlNamespaceManager(xmlListDef.NameTable);
                ns.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/");

                // Every field the schema declares directly is recorded as an addition before any
                // content type entries, so these entries sit earliest in AddedFields.
                foreach (XmlNode aFieldNode in xmlListDef.SelectNodes("/sp:List/sp:MetaData/sp:Fields/sp:Field", ns))
                {
                    // Get list fields
                    AddedFields.Add(new AddedFieldsStruct(true, GetFieldIdFromXml(aFieldNode), aFieldNode));
                }
            }
            else
            {
                // No NS
                foreach (XmlNode aFieldNode in xmlListDef.SelectNodes("/List/MetaData/Fields/Field"))
                {
                    // Get list fields
                    AddedFields.Add(new AddedFieldsStruct(true, GetFieldIdFromXml(aFieldNode), aFieldNode));
                }
            }


            // The namespace test is repeated here with a separate manager, using the same rule as
            // the field query above.
            XmlNode contentTypes;
            if (xmlListDef.DocumentElement.NamespaceURI == "http://schemas.microsoft.com/sharepoint/")
            {
                XmlNamespaceManager nameSpaceManager = new XmlNamespaceManager(xmlListDef.NameTable);
                nameSpaceManager.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/");
                contentTypes = xmlListDef.SelectSingleNode("/sp:List/sp:MetaData/sp:ContentTypes", nameSpaceManager);
            }
            else
            {
                // No NS.
                contentTypes = xmlListDef.SelectSingleNode("/List/MetaData/ContentTypes");
            }

            // A schema with no ContentTypes section contributes only its own fields.
            if (contentTypes != null)
            {
                foreach (XmlNode aContentTypeNode in contentTypes.ChildNodes)
                {
                    // Inline content types and references to content types are handled alike;
                    // other child nodes are skipped.
                    if (aContentTypeNode.Name == "ContentType" || aContentTypeNode.Name == "ContentTypeRef")
                    {
                        foreach (XmlNode aFieldRefNode in aContentTypeNode.SelectNodes("FieldRefs/FieldRef"))
                        {
                            // A referenced field is resolved to its farm-wide Field element
                            // definition; references to fields not found on the farm produce
                            // nothing.
                            XmlNode fieldInfo = FindField(GetFieldIdFromXml(aFieldRefNode));
                            if (fieldInfo == null)
                            {
                                // can't display anything for child properties who don't exist
                                // so just ignore them
                            }
                            else if (aFieldRefNode.Name == "FieldRef")
                            {
                                AddedFields.Add(new AddedFieldsStruct(true, GetFieldIdFromXml(fieldInfo), fieldInfo));
                            }
                            else if (aFieldRefNode.Name == "RemoveFieldRef")
                            {
                                AddedFields.Add(new AddedFieldsStruct(false, GetFieldIdFromXml(fieldInfo), fieldInfo));
                            }
                        }
                        // Also pulls in the fields of the content type with this node's ID and its
                        // ancestors, as found among the farm's feature definitions.
                        ParseFieldRefsInContentType(aContentTypeNode, AddedFields);
                    }
                }
            }

            // Create the FieldValueStruct if it doesn't exist
            // No server reload exception will be thrown since we're creating this struct on the fly via the class name.
            try
            {
                // Same FieldValues member declaration as for content types; a failure to add it is
                // swallowed.
                CodeVariable cdField = ParentClass.AddVariable("FieldValues", "FieldValuesStruct", -1, vsCMAccess.vsCMAccessPublic, null);
                cdField.InitExpression = "new FieldValuesStruct()";
            }
            catch { }

            // Generate the appropriate Field CodeClasses
            // MemberType == 0 == field value struct, others == FieldDefinitions.
            RenderFieldContent(ParentClass, AddedFields, 0);
            // Both passes read the same AddedFields, so struct properties and definition classes
            // cover the same set of fields.
            RenderFieldContent(ParentClass, AddedFields, 1);
        }


        /// <summary>
        /// Takes the schema.xml for a list, and appends all the field definitions from the Content Type
        /// referenced in the xml, walking up through its parent content types.
        /// </summary>
        private void ParseFieldRefsInContentType(XmlNode ContentTypeXmlNode, IList<AddedFieldsStruct> AddedFields)
        {
            // Get the reference content type Id, so we find the SPContentType
            // Then get all the fields which are described in this SPContentType
            XmlElement ctypeSetRef = ContentTypeXmlNode as XmlElement;
            // Find the actual content type referenced by the list. The base content type on the SPContentType will be the ContentId
            XmlNode elementManifest = FindContentType(ctypeSetRef.GetAttribute("ID"), false);
            // A content type ID not found among the farm's features contributes nothing, and its
            // parents are not walked either.
            if (elementManifest != null)
            {
                XmlNamespaceManager nsManager = new XmlNamespaceManager(elementManifest.OwnerDocument.NameTable);
                nsManager.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/");
                // The wildcard takes FieldRef and RemoveFieldRef children alike; the node name
                // then decides between adding and removing.
                foreach (XmlNode node in elementManifest.SelectNodes("sp:FieldRefs/*", nsManager))
                {
                    XmlNode fieldInfo = FindField(GetFieldIdFromXml(node));
                    if (fieldInfo == null)
                    {
                        // can't display anything for child properties who don't exist
                        // so just ignore them
                    }
                    else if (node.Name == "FieldRef")
                    {
                        AddedFields.Add(new AddedFieldsStruct(true, GetFieldIdFromXml(fieldInfo), fieldInfo));
                    }
                    else if (node.Name == "RemoveFieldRef")
                    {
                        AddedFields.Add(new AddedFieldsStruct(false, GetFieldIdFromXml(fieldInfo), fieldInfo));
                    }
                }
                // Content types can inherit definitions from their parent.
                elementManifest = FindContentType(ctypeSetRef.GetAttribute("ID"), true);
                // Walks up the parent chain: each step finds the element whose ID equals the
                // parent of the previous one. The walk ends when no such element exists or the ID
                // reaches "0x", for which FindContentType returns null.
                while (elementManifest != null)
                {
                    nsManager = new XmlNamespaceManager(elementManifest.OwnerDocument.NameTable);
                    nsManager.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/");
                    // Parent entries are appended after the child's, which lets a child's
                    // RemoveFieldRef suppress a parent's FieldRef when RenderFieldContent replays
                    // the list.
                    foreach (XmlNode node in elementManifest.SelectNodes("sp:FieldRefs/sp:FieldRef", nsManager))
                    {
                        XmlNode fieldInfo = FindField(GetFieldIdFromXml(node));
                        if (fieldInfo == null)
                        {
                            // can't display anything for child properties who don't exist
                            // so just ignore them
                        }
                        else if (node.Name == "FieldRef")
                        {
                            AddedFields.Add(new AddedFieldsStruct(true, GetFieldIdFromXml(fieldInfo), fieldInfo));
                        }
                        else if (node.Name == "RemoveFieldRef")
                        {
                            AddedFields.Add(new AddedFieldsStruct(false, GetFieldIdFromXml(fieldInfo), fieldInfo));
                        }
                    }

                    // Continues from the ID of the element just found, so "0x010100" leads to the
                    // element with ID "0x0101", and from there to "0x01".
                    elementManifest = FindContentType(GetElementDefinitionAttribute(elementManifest.Attributes, "ID"), true);
                }
            }
        }
        #endregion


        // There is data that is shared between both XML types that's pretty expensive to collect - consolidated it here with parameters for what is different
        private void RenderFieldContent(CodeClass ParentClass, IList<AddedFieldsStruct> AddedFields, int MemberType)
        {
            // Reduces AddedFields to a set of field ID to XML, then writes each field either as a
            // struct property (MemberType 0) or as a nested class (any other value).
            Dictionary<Guid, XmlNode> FieldsToRender = new Dictionary<Guid, XmlNode>();
            // Replays the list from last to first. A removal therefore cancels only additions that
            // appear after it. Example: [Remove A, Add A] is read as Add A and then Remove A,
            // leaving nothing, while [Add A, Remove A] keeps A.
            for (int i = AddedFields.Count - 1; i >= 0; i--)
            {
                AddedFieldsStruct fieldNode = AddedFields[i];
                // The first addition met wins, so a later duplicate entry for the same ID is
                // ignored.
                if (fieldNode.AddField)
                {
                    if (!FieldsToRender.ContainsKey(fieldNode.FieldID))
                        FieldsToRender.Add(fieldNode.FieldID, fieldNode.FieldXml);
                }
                else
                {
                    // Removing an ID not yet present does nothing, and an earlier addition of that
                    // ID can then re-add it.
                    if (FieldsToRender.ContainsKey(fieldNode.FieldID))
                        FieldsToRender.Remove(fieldNode.FieldID);
                }
            }

            // A single FieldValuesStruct per parent class is looked up by name among its members
            // and created only if missing.
            if (MemberType == 0) // Field Values Struct
            {
                // Check if the struct exists... If not, create it
                // Issue - the struct shows up in the class view if the bottom-most content type for a list is deployed to the server with child members
                // but it doesn't exist and you don't see it if it has no children (problem).
                CodeStruct cdFieldValuesStruct = null;
                foreach (CodeElement childElement in ParentClass.Members)
                {
                    if (childElement.Kind == vsCMElement.vsCMElementStruct)
                    {
                        if (childElement.Name == "FieldValuesStruct")
                        {
                            cdFieldValuesStruct = childElement as CodeStruct;
                            break;
                        }
                    }
                }
                // The struct is created with no base types and public access; its properties are
                // added below.
                if (cdFieldValuesStruct == null)
                    cdFieldValuesStruct = ParentClass.AddStruct("FieldValuesStruct", -1, null, null, vsCMAccess.vsCMAccessPublic);

                // Each distinct field becomes one property; AddFieldProperty reuses any property
                // that already exists for the ID.
                foreach (KeyValuePair<Guid, XmlNode> fieldKVP in FieldsToRender)
                {
                    this.ProcessFieldXml(cdFieldValuesStruct as CodeElement, fieldKVP.Value as XmlElement, MemberType);
                }
            }
            else // Field Definitions class.
            {
                // Check if the class exists... If not, create it
                CodeClass cdFieldDefinitionsClass = null;
                foreach (CodeElement childElement in ParentClass.Members)
                {
                    if (childElement.Kind == vsCMElement.vsCMElementClass)
                    {
                        if (childElement.Name == "FieldDefinitions")
                        {
                            cdFieldDefinitionsClass = childElement as CodeClass;
                            break;
                        }
                    }
                }
                // FieldDefinitions is found by name and kind, or added as a public nested class
                // with no base.
                if (cdFieldDefinitionsClass == null)
                    cdFieldDefinitionsClass = ParentClass.AddClass("FieldDefinitions", -1, null, null, vsCMAccess.vsCMAccessPublic);

                foreach (KeyValuePair<Guid, XmlNode> fieldKVP in FieldsToRender)
                {
                    this.ProcessFieldXml(cdFieldDefinitionsClass as CodeElement, fieldKVP.Value as XmlElement, MemberType);
                }
            }
        }

        #region Common Helpers
        /// <summary>
        /// One entry in the ordered list of field changes: AddField true means include the field,
        /// false means a RemoveFieldRef. FieldXml is the farm-wide Field definition.
        /// </summary>
        private struct AddedFieldsStruct
        {
            public AddedFieldsStruct(bool addField, Guid fieldId, XmlNode fieldXml)
            {
                AddField = addField;
                FieldID = fieldId;
                FieldXml = fieldXml;
            }

            public bool AddField;
            public Guid FieldID;
            public XmlNode FieldXml;
        }
        // Process element XML no matter what kind of XMLnode it was.
        private void ProcessFieldXml(CodeElement ParentElement, XmlElement FieldXml, int MemberType)
        {
            // Works out the field's ID (with "ID" preferred over "Id"), CLR type and name. It then
            // adds a value property for MemberType 0 or a definition class otherwise; the type
            // mapping matches the one in ProcessElementFile.
            string fieldID;
            if (!string.IsNullOrEmpty(FieldXml.GetAttribute("ID")))
                fieldID = FieldXml.GetAttribute("ID");
            else
                fieldID = FieldXml.GetAttribute("Id");

            string sharePointDataType = FieldXml.GetAttribute("Type");
            if (sharePointDataType == "LookupMulti")
                sharePointDataType = "Lookup";
            string dataType;
            if (sharePointDataType == "Counter" || sharePointDataType == "Integer")
                dataType = "int?";
            else if (sharePointDataType == "Number")
                dataType = "double?";
            else if (sharePointDataType == "Boolean")
                dataType = "bool?";
            else if (sharePointDataType == "DateTime")
                dataType = "DateTime";
            else
                dataType = "string";

            string fieldName = FieldXml.GetAttribute("Name");

            // Check the current assembly if we already have a field of this type - if we do, use it instead of a field class.
            if (MemberType == 0)
            {
                // The property's type is the mapped CLR type name, e.g. "int?" for an Integer
                // field.
                CodeProperty cdProperty = this.AddFieldProperty(ParentElement, fieldName, new Guid(fieldID), dataType);
            }
            else // FieldDefinition class
            {
                // WSSFieldsInAssembly must be non-null here. A field with a known class inherits
                // from that class; any other field gets the generic WSSField<Name, type> base.
                if (!this.WSSFieldsInAssembly.ContainsKey(new Guid(fieldID)))
                {
                    // Add the class - inheriting from a base field type
                    CodeClass cdFieldClass = this.AddFieldClass(ParentElement, Guid.Empty, new Guid(fieldID), fieldName, "WSSField<" + fieldName + ", " + dataType + ">");
                }
                else
                {
                    // Add the class - inheriting from the existing class
                    CodeClass cdFieldClass = this.AddFieldClass(ParentElement, Guid.Empty, new Guid(fieldID), fieldName, this.WSSFieldsInAssembly[new Guid(fieldID)]);
                }
            }
        }
        #endregion
        #region Code Model Helpers
        /// <summary>
        /// Searches the whole document, from the start, for the pattern and returns the end point
        /// that FindPattern sets. It stays null if FindPattern does not set it.
        /// </summary>
        private EditPoint FindRegion(EditPoint StartPoint, string RegionName)
        {
            EditPoint epFound = null;
            TextRanges replaceTextRanges = null;
            bool foundPattern = StartPoint.CreateEditPoint().FindPattern(RegionName, (int)vsFindOptions.vsFindOptionsFromStart, ref epFound, ref replaceTextRanges);
            return epFound;
        }

        /// <summary>
        /// Scans the children of Parent from last to first and returns the last element of the
        /// given kind that carries the named attribute, or null if none does.
        /// </summary>
        private CodeElement FindLastPosition(CodeElement Parent, vsCMElement ElementKind, string AttributeName)
        {
            // Code model collections are 1-based, so the index runs from Count down to 1.
            for (int i = Parent.Children.Count; i > 0; i--)
            {
                CodeElement el = Parent.Children.Item(i);
                if (el.Kind == ElementKind)
                {
                    CodeElements cdElements;
                    if (el is CodeClass)
                        cdElements = (el as CodeClass).Attributes;
                    else if (el is CodeProperty)
                        cdElements = (el as CodeProperty).Attributes;
                    else
                        throw new Exception();
                    // Only attribute names are compared, not their arguments. A child of the right
                    // kind that is neither a class nor a property throws above.
                    foreach (CodeElement field in cdElements)
                    {
                        if ((field as CodeAttribute).Name == AttributeName)
                            return el;
                    }
                }
            }
            return null;
        }
        #endregion

        #region XML Helpers
        /// <summary>
        /// Finds a ContentType element definition on the local farm, either with exactly
        /// ContentTypeId or, when FindParentContentType is set, with the parent of that ID. The
        /// first match found across all features is returned.
        /// </summary>
        private static XmlNode FindContentType(string ContentTypeId, bool FindParentContentType)
        {
            // "0x" is the root content type ID and has no parent, which ends the parent walk in
            // ParseFieldRefsInContentType.
            if (ContentTypeId == "0x")
                return null;

            SPContentTypeId ctypeId = new SPContentTypeId(ContentTypeId);

            // Every installed feature and each of its element definitions is scanned on each call,
            // so every lookup costs a full pass over the farm's definitions.
            foreach (SPFeatureDefinition featureDefinition in SPFarm.Local.FeatureDefinitions)
            {
                foreach (SPElementDefinition element in featureDefinition.GetElementDefinitions(CultureInfo.InvariantCulture))
                {
                    if (element.ElementType == "ContentType")
                    {
                        // A ContentType element without an ID gives an empty string to the
                        // SPContentTypeId constructor.
                        SPContentTypeId refContentTypeId = new SPContentTypeId(GetElementDefinitionAttribute(element.XmlDefinition.Attributes, "ID"));
                        // For the parent search, the parent ID is computed from ctypeId, e.g.
                        // "0x0101" has parent "0x01".
                        if (FindParentContentType)
                        {
                            // The root of the element definition file is the parent, so look at the whole thing
                            if (refContentTypeId == ctypeId.Parent)
                                return element.XmlDefinition;
                        }
                        else
                        {
                            if (refContentTypeId == ctypeId)
                                return element.XmlDefinition;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first Field element definition on the farm whose ID matches, or null if none
        /// does.
        /// </summary>
        private static XmlNode FindField(Guid FieldId)
        {
            foreach (SPFeatureDefinition featureDefinition in SPFarm.Local.FeatureDefinitions)
            {
                foreach (SPElementDefinition element in featureDefinition.GetElementDefinitions(CultureInfo.InvariantCulture))
                {
                    if (element.ElementType == "Field")
                    {
                        // GetFieldIdFromXml throws when neither ID attribute holds a valid GUID,
                        // and that exception is not caught here.
                        Guid elementFieldID = GetFieldIdFromXml(element.XmlDefinition);
                        if (elementFieldID == FieldId)
                            return element.XmlDefinition;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a field's GUID from "ID", falling back to "Id" when "ID" is missing or empty.
        /// </summary>
        private static Guid GetFieldIdFromXml(XmlNode FieldXml)
        {
            string fieldID = GetElementDefinitionAttribute(FieldXml.Attributes, "ID");
            if (string.IsNullOrEmpty(fieldID))
                fieldID = GetElementDefinitionAttribute(FieldXml.Attributes, "Id");
            // If neither attribute holds a valid GUID, the Guid constructor throws a
            // FormatException.
            return new Guid(fieldID);
        }

        #endregion
    }
}

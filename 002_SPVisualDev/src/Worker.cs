/*
 * Inspects compiled SharePoint assemblies without running their code and turns what it finds into
 * manifest XML. Each public method loads the target assembly into the reflection-only context and
 * hooks a resolve handler that loads dependencies the same way by name. Reflection-only types
 * cannot be instantiated and are distinct from runtime types, so attributes are read through
 * CustomAttributeData and base classes are matched by full name. As a MarshalByRefObject, the
 * worker can be created in another AppDomain and called through a proxy. GenerateEventReceiverXML
 * is the main path: it finds receiver classes tagged for a list template or content type and
 * rewrites their Receiver declarations in the element manifest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Linq;


namespace SPVisualDev
{
    public class Worker : MarshalByRefObject
    {

        /// <summary>
        /// Loads each missing dependency by its display name into the reflection-only context. The
        /// reflection-only context does not resolve referenced assemblies by itself, so type
        /// inspection needs this handler.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return System.Reflection.Assembly.ReflectionOnlyLoad(args.Name);
        }

        /// <summary>
        /// Returns the full display name (name, version, culture, public key token), or an empty
        /// string when no file exists at the path.
        /// </summary>
        public string GetTargetAssemblyName(string AssemblyPath)
        {
            if (File.Exists(AssemblyPath))
            {
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
                Assembly CompiledAssembly = Assembly.ReflectionOnlyLoadFrom(AssemblyPath);
                return CompiledAssembly.GetName().FullName;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Walks the base-type chain comparing full names rather than Type identity, because a
        /// reflection-only type and the runtime type of the same class are different objects. Only
        /// proper base classes count: a type is not its own subclass, and interfaces are not
        /// checked.
        /// </summary>
        private bool IsSubClassOf(Type type, Type baseType)
        {
            if (type.BaseType == null)
                return false;

            for (Type btype = type.BaseType; btype != null; btype = btype.BaseType)
            {
                if (btype.FullName == baseType.FullName)
                    return true;
            }

            return false;

        }

        /// <summary>
        /// Reports whether the named type's direct base class is WSSFeatureReceiverBase, compared
        /// case-insensitively; a deeper ancestry does not count. An assembly that is not found, or
        /// a type missing from it, gives false.
        /// </summary>
        public bool HasValidFeatureReceiverBase(string AssemblyPath, string FullTypeName)
        {
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

            Assembly CompiledAssembly;
            try
            {
                CompiledAssembly = Assembly.ReflectionOnlyLoad(AssemblyPath);
            }
            catch (FileNotFoundException)
            {
                return false;
            }

            Type type = CompiledAssembly.GetType(FullTypeName);

            if (type != null)
            {
                
                if (String.Compare(type.BaseType.FullName, "SPDevExtensions.WSSTES.WSSFeatureReceiverBase", true) == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the ID of each type that carries a WSSFieldAttributes attribute to that type's full
        /// name; with IgnoreNestedTypes set, nested types are left out.
        /// </summary>
        public Dictionary<Guid, string> GetWSSFieldsInAssembly(string AssemblyPath, bool IgnoreNestedTypes)
        {

            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

            Assembly CompiledAssembly = Assembly.ReflectionOnlyLoadFrom(AssemblyPath);

            // GetTypes throws ReflectionTypeLoadException if any type cannot be loaded, so every
            // referenced assembly must be resolvable by name.
            Type[] AssembleyTypes = CompiledAssembly.GetTypes();

            Dictionary<Guid, string> _ret_dict = new Dictionary<Guid, string>();

            for (int i = 0; i < AssembleyTypes.Length; i++)
            {
                if (IgnoreNestedTypes)
                {
                    if (AssembleyTypes[i].IsNested)
                        continue;
                }


                IList<CustomAttributeData> CustAttributes = CustomAttributeData.GetCustomAttributes(AssembleyTypes[i]);

                // The attribute is matched by its simple type name, and ID must be supplied as a
                // named argument; a positional constructor argument is not seen.
                object attr_id = GetNamedAttributeParameter(CustAttributes, "WSSFieldAttributes", "ID");

                // ID must parse as a GUID or the Guid constructor throws. Two types with the same
                // ID make Add throw, which ends the whole call.
                if (attr_id != null)
                    _ret_dict.Add(new Guid(attr_id.ToString()), AssembleyTypes[i].FullName);
            }

            return _ret_dict;
        }

        /// <summary>
        /// Returns the value of the named argument on an attribute whose type has the given simple
        /// name, or null if none matches. The break leaves only the inner loop, so when several
        /// attributes match, the last one carrying the argument wins.
        /// </summary>
        private object GetNamedAttributeParameter(IList<CustomAttributeData> attributes, string AttributeTypeName, string ParameterName)
        {
            object _ret_value = null;

            foreach (CustomAttributeData attr in attributes)
            {
                if (attr.Constructor.DeclaringType.Name == AttributeTypeName)
                {
                    foreach (CustomAttributeNamedArgument namedArg in attr.NamedArguments)
                    {
                        if (ParameterName == namedArg.MemberInfo.Name)
                        {
                            _ret_value = namedArg.TypedValue.Value;
                            break;
                        }
                    }
                }
            }

            return _ret_value;
        }

        /// <summary>
        /// Returns two strings: the feature XML, re-serialized but unchanged, and the updated
        /// manifest XML. It returns null instead when a qualifying receiver method is found in an
        /// unsigned assembly.
        /// </summary>
        public string[] GenerateEventReceiverXML(string FeatureXml, string ManifestXml, string AssemblyPath, string FeatureName, string FeatureId)
        {
            string _FeatureName = FeatureName.Replace(".", "_");

            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

            Assembly CompiledAssembly = Assembly.ReflectionOnlyLoadFrom(AssemblyPath);

            // Check if the assembly is signed
            // ==========================================================================================
            bool AssemblyIsSigned = false;
            // An unsigned assembly yields an empty token; that later makes the method return null
            // instead of writing receivers.
            byte[] assemblyPublicKey = CompiledAssembly.GetName().GetPublicKeyToken();
            if (assemblyPublicKey.Length > 0) AssemblyIsSigned = true;
            // ==========================================================================================

            Type[] AssembleyTypes = CompiledAssembly.GetTypes();

            XmlDocument XmlElements;

            XmlElements = new XmlDocument();

            XmlElements.LoadXml(FeatureXml);
            int OldXmlHash = XmlElements.OuterXml.GetHashCode();

            // Only process event receivers if the feature XML comes
            // with a manifest file.

            if (String.IsNullOrEmpty(ManifestXml))
            {
                // With no manifest there is nothing to register, so the feature XML goes back as
                // loaded and the manifest goes back exactly as given.
                string[] _ret = new string[2];
                _ret[0] = XmlElements.InnerXml;
                _ret[1] = ManifestXml;

                return _ret;
            }


            // Start parsing/modifying the XML
            // ==========================================================================================

            XmlDocument manifest_xml = new XmlDocument();
            manifest_xml.LoadXml(ManifestXml);

            int OldManifestXmlHash = manifest_xml.OuterXml.GetHashCode();

            XmlNamespaceManager nsmngr = new XmlNamespaceManager(manifest_xml.NameTable);

            // Manifest elements live in the SharePoint namespace and content type receivers in the
            // events namespace. Every XPath below therefore needs these prefixes, because an
            // unprefixed name matches only elements with no namespace.
            nsmngr.AddNamespace("ns", "http://schemas.microsoft.com/sharepoint/");
            nsmngr.AddNamespace("spe", "http://schemas.microsoft.com/sharepoint/events");

            ArrayList ResourcesContainingEventReceivers = new ArrayList();

            foreach (XmlNode node in manifest_xml.DocumentElement.ChildNodes)
            {
                // Only direct children of the root are collected, so a ListTemplate or ContentType
                // nested any deeper is not processed.
                if (node.Name == "ListTemplate" || node.Name == "ContentType")
                    ResourcesContainingEventReceivers.Add(node);
            }

            foreach (XmlNode node in ResourcesContainingEventReceivers)
            {
                XmlNode _target_event_receiver = (XmlNode)node;
                
                foreach (Type type in AssembleyTypes)
                {
                    if (type.BaseType == null)
                        continue;

                    // Only classes that derive, at any depth, from the item or list receiver base
                    // classes qualify.
                    if (!IsSubClassOf(type, typeof(Microsoft.SharePoint.SPItemEventReceiver)) && ! IsSubClassOf(type, typeof(Microsoft.SharePoint.SPListEventReceiver)))
                        continue;

                    bool _has_lisid_category_attribute = false;

                    IList<CustomAttributeData> CustAttributes = CustomAttributeData.GetCustomAttributes(type);

                    foreach (CustomAttributeData cad in CustAttributes)
                    {
                        // Any attribute whose text form contains "categoryattribute(" counts as
                        // the tag, whatever its namespace. Its first constructor argument says
                        // which list template or content type the class belongs to.
                        if (cad.ToString().ToLower().IndexOf("categoryattribute(") == -1)
                            continue;

                        if (_target_event_receiver.Name == "ListTemplate")
                        {
                            // For a list template the tag must equal FeatureId in "N" format, an
                            // underscore, then the template's Name, ignoring case. For example,
                            // feature 0f8fad5b-d9cb-469f-a165-70867728950e with template Tasks
                            // gives 0F8FAD5BD9CB469FA16570867728950E_TASKS.
                            string _listname_category_name = new System.Guid(FeatureId).ToString("N").ToUpper() + "_" + Common.GetXmlAttribute(_target_event_receiver as XmlElement, "Name").ToUpper();
                            if (cad.ConstructorArguments.Count > 0 && cad.ConstructorArguments[0].Value.ToString().ToUpper() == _listname_category_name.ToUpper())
                            {
                                _has_lisid_category_attribute = true;
                                break;
                            }
                        }
                        else if (_target_event_receiver.Name == "ContentType")
                        {
                            if (cad.ConstructorArguments.Count > 0)
                            {
                                // A content type matches when the tag equals its ID attribute,
                                // ignoring case.
                                if (cad.ConstructorArguments[0].Value.ToString().ToUpper() == Common.GetXmlAttribute(_target_event_receiver as XmlElement, "ID").ToUpper())
                                {
                                    _has_lisid_category_attribute = true;
                                    break;
                                }
                            }
                        }

                    }

                    if (!_has_lisid_category_attribute)
                        continue;

                    // DeclaredOnly limits the scan to methods written in this class itself, so
                    // overrides inherited from an intermediate base class produce no entries.
                    MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                    // Cleanup stale Event receiver definitions
                    // ==========================================================================================
                    if (_target_event_receiver.Name == "ListTemplate")
                    {
                        // Earlier entries for this class and assembly are removed before
                        // re-adding, so repeated runs do not duplicate them. The match uses the
                        // assembly's full name, so entries written for another version or key
                        // remain. The matches are listed before any is removed, since removing
                        // ends the enumeration of a lazy XPath result.
                        XmlNodeList _target_xml_nodes = manifest_xml.DocumentElement.SelectNodes("ns:Receivers[@ListTemplateId='" + _target_event_receiver.Attributes["Type"].Value + "']/ns:Receiver[ns:Class='" + type.FullName + "' and ns:Assembly='" + CompiledAssembly.FullName + "']",nsmngr);

                        foreach (XmlNode _target_xml_node in _target_xml_nodes.Cast<XmlNode>().ToList())
                        {
                            _target_xml_node.ParentNode.RemoveChild(_target_xml_node);
                        }
                    }
                    else if (_target_event_receiver.Name == "ContentType")
                    {

                        // For a content type the stale search stays inside that content type's own
                        // receiver block and matches on the events-namespace Class and Assembly
                        // elements.
                        XmlNodeList _target_xml_nodes = _target_event_receiver.SelectNodes("ns:XmlDocuments/ns:XmlDocument/spe:Receivers/spe:Receiver[spe:Class='" + type.FullName + "' and spe:Assembly='" + CompiledAssembly.FullName + "']", nsmngr);

                        foreach (XmlNode _target_xml_node in _target_xml_nodes.Cast<XmlNode>().ToList())
                        {
                            _target_xml_node.ParentNode.RemoveChild(_target_xml_node);
                        }
                    }

                    // ==========================================================================================


                    // Actual import of eventreceiver declrtions
                    // ==========================================================================================

                    foreach (MethodInfo method in methods)
                    {
                        // Only overridable, non-private methods count, which covers overrides such
                        // as ItemAdded and leaves out non-virtual helpers; each such method
                        // becomes one Receiver whose Type is the method name.
                        if (! method.IsVirtual || method.IsPrivate )
                            continue;

                        if ( ! AssemblyIsSigned )
                        {
                            // The first qualifying method in an unsigned assembly aborts the whole
                            // call and returns null, discarding the edits made so far. Classes
                            // with no qualifying methods never reach this check.
                            return null;
                        }

                        XmlNode _parent_node_for_xml_fragment = null;

                        if (_target_event_receiver.Name == "ListTemplate")
                        {
                            // One Receivers block per ListTemplateId, taken from the template's
                            // Type attribute, is reused or else appended to the root, so several
                            // classes for the same template share it.
                            _parent_node_for_xml_fragment = manifest_xml.SelectSingleNode("ns:Elements/ns:Receivers[@ListTemplateId='" + _target_event_receiver.Attributes["Type"].Value + "']",nsmngr);

                            if (_parent_node_for_xml_fragment == null)
                            {
                                XmlElement receiver_element = manifest_xml.CreateElement("Receivers","http://schemas.microsoft.com/sharepoint/");
                                receiver_element.SetAttribute("ListTemplateId", _target_event_receiver.Attributes["Type"].Value);
                                _parent_node_for_xml_fragment = manifest_xml.DocumentElement.AppendChild(receiver_element);
                            }
                        }
                        else if (_target_event_receiver.Name == "ContentType")
                        {
                            // The lookup uses the content type's ID from the whole document. When
                            // it finds nothing, only the absent XmlDocuments, XmlDocument and
                            // spe:Receivers levels are created under the content type being
                            // processed.
                            _parent_node_for_xml_fragment = manifest_xml.SelectSingleNode("ns:Elements/ns:ContentType[@ID='" + Common.GetXmlAttribute(_target_event_receiver as XmlElement, "ID") + "']/ns:XmlDocuments/ns:XmlDocument/spe:Receivers", nsmngr);

                            if (_parent_node_for_xml_fragment == null)
                            {
                                // Do we need to create the <XmlDocuments> node?
                                XmlNode _node = _target_event_receiver.SelectSingleNode("ns:XmlDocuments", nsmngr);
                                if ( _node == null )
                                    _node = _target_event_receiver.AppendChild(manifest_xml.CreateElement("XmlDocuments", "http://schemas.microsoft.com/sharepoint/"));

                                // Do we need to create the <XmlDocument NamespaceURI="http://schemas.microsoft.com/sharepoint/events"> node?
                                XmlNode _node2 = _node.SelectSingleNode("ns:XmlDocument", nsmngr);
                                if (_node2 == null)
                                {
                                    _node2 = _node.AppendChild(manifest_xml.CreateElement("XmlDocument", "http://schemas.microsoft.com/sharepoint/"));
                                    (_node2 as XmlElement).SetAttribute("NamespaceURI", "http://schemas.microsoft.com/sharepoint/events");
                                }

                                // Created with the spe prefix in the events namespace, so the
                                // serialized manifest writes spe:Receivers inside the
                                // SharePoint-namespace XmlDocument.
                                XmlElement _receiver_element = manifest_xml.CreateElement("spe", "Receivers", "http://schemas.microsoft.com/sharepoint/events");
                                _parent_node_for_xml_fragment = _node2.AppendChild(_receiver_element);
                            }
                        }


                        if (_parent_node_for_xml_fragment != null)
                        {

                            // Child elements take their block's namespace: list template receivers
                            // use the SharePoint namespace and content type receivers the events
                            // namespace.
                            string FeatureLocationDefinedNamespacePrefix = String.Empty;
                            if ( _target_event_receiver.Name == "ListTemplate" )
                                FeatureLocationDefinedNamespacePrefix = "http://schemas.microsoft.com/sharepoint/";
                            else
                                FeatureLocationDefinedNamespacePrefix = "http://schemas.microsoft.com/sharepoint/events";

                            XmlElement receiver_element = manifest_xml.CreateElement("Receiver", FeatureLocationDefinedNamespacePrefix);
                            XmlElement receiver_name_element = manifest_xml.CreateElement("Name", FeatureLocationDefinedNamespacePrefix);
                            XmlElement receiver_type_element = manifest_xml.CreateElement("Type", FeatureLocationDefinedNamespacePrefix);
                            XmlElement assembly_element = manifest_xml.CreateElement("Assembly", FeatureLocationDefinedNamespacePrefix);
                            XmlElement class_element = manifest_xml.CreateElement("Class", FeatureLocationDefinedNamespacePrefix);

                            // The receiver name joins the owner's Name attribute and the method
                            // name; template Tasks with method ItemAdded gives Tasks_ItemAdded,
                            // with Type ItemAdded.
                            receiver_name_element.InnerText = _target_event_receiver.Attributes["Name"].Value + "_"  + method.Name;
                            receiver_type_element.InnerText = method.Name;
                            // This is the same full display name the stale cleanup matches on, so
                            // the next run finds and replaces these entries.
                            assembly_element.InnerText = CompiledAssembly.FullName;
                            class_element.InnerText = type.FullName;

                            _parent_node_for_xml_fragment.AppendChild(receiver_element);

                            receiver_element.AppendChild(receiver_name_element);
                            receiver_element.AppendChild(receiver_type_element);
                            receiver_element.AppendChild(assembly_element);
                            receiver_element.AppendChild(class_element);
                        }
                    }

                }

            }

            // Cleanup empty <Receivers> nodes, listed before any is removed
            foreach ( XmlNode node in manifest_xml.SelectNodes("ns:Elements/ns:Receivers",nsmngr).Cast<XmlNode>().ToList() )
                if ( node.ChildNodes.Count == 0 )
                    node.ParentNode.RemoveChild(node);

            // Only the manifest carries changes; the feature XML is returned as it was loaded.
            string[] ret = new string[2];
            ret[0] = XmlElements.InnerXml;
            ret[1] = manifest_xml.InnerXml;

            // ==========================================================================================

            return ret;

        }

    }
}

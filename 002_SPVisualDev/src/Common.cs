using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using EnvDTE;
using Microsoft.Win32;
using System.Collections;
using Microsoft.SharePoint;
using System.Resources;
using System.Runtime.InteropServices;
using EnvDTE80;
using VSLangProj80;
using Microsoft.SharePoint.Administration;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Text;
using SPVisualDev.Services;
using SPVisualDev.VSAddin;
using SPVisualDev.VSAddin.Dialogs;

namespace SPVisualDev
{
    class Common
    {

        #region Constants

        public const string C_MS_SHAREPOINT_XMLNS = "http://schemas.microsoft.com/sharepoint/";
        public const string C_MS_SHAREPOINT_EVENTS_NS = "http://schemas.microsoft.com/sharepoint/events";

        /// <summary>
        /// Location where event receivers code will be searched.
        /// </summary>
        public const string C_PROJECT_EVENT_RECEIVER_CODE_PATH = "EventReceivers";
        public const string C_PROJECT_WEB_PART_CODE_PATH = "UI\\WebParts";
        public const string C_GLOBAL_CONFIG_KEY_PREFIX = "SPVisualDev_";

        public const string C_PROJECT_ID_VAR_NAME = C_GLOBAL_CONFIG_KEY_PREFIX + "ProjID";
        public const string C_SHAREPOINT_ARTIFACTS_PROJECT_ID = "SharePointArtifactsProject";
        public const string C_PROJECT_BUILD_ACTION = C_GLOBAL_CONFIG_KEY_PREFIX + "ProjBuildAction";
        public const string C_SETTINGS_FILE = "projsettings.xml";

        public const string C_DEFAULT_TARGET_URL = "http://localhost";
        public const string C_DEFAULT_SP_MANAGED_PATH = "SPVisualDev";
        public const string C_IGNORE_FILE_TYPE_ON_PUSH_DOWN = ".cs;.vb";

        public const string C_SPDEVEXTENSIONS_ASSEMBLY_NAME = "SPDevExtensions, Version=1.0.0.1, Culture=neutral, PublicKeyToken=383c1a4a7bd8f1f3";
        public const string C_SPDEVEXTENSIONS_WSSTES_FEATURE_RECEIVER_CLASS = "SPDevExtensions.WSSTES.WSSFeatureReceiverBase";
        public const string C_SPDEVEXTENSIONS_FEATURE_PROPERTY_NAME = "WSSTES_AssemblyToLoad";

        public const string C_LOCAL_RESOURCE_IDENTIFIER = "_Res";

        #endregion

        #region Feature.xml management for event handlers

        /// <summary>
        /// Refreshes the feature definition file in the Feature.xml project item passed based on the attributes applied over event receiver implementation.
        /// </summary>
        /// <param name="FeatureFolder">Feature folder project item that has Feature.xml file.</param>
        /// <returns></returns>
        public static bool RefreshFeatureFile(ProjectItem FeatureFolder)
        {
            // Any exception while reading or writing the feature is swallowed and reported only as
            // false.
            try
            {
                //make an instance of FeatureManager and call the necessary methods.
                FeatureManager manager = new FeatureManager(FeatureFolder);

                // The content must be read before it is written; WriteContent works on what
                // ReadContent loaded.
                manager.ReadContent();
                manager.WriteContent(false);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Calls another application domain (to allow unloading of current assemblies) to do reading of assembly.
        /// </summary>
        /// <param name="FeatureXml">Feature (xml) content.</param>
        /// <param name="ManifestXml">Manifest (xml) content.</param>
        /// <param name="TargetAssemblyPath">Full path of the target assembly.</param>
        /// <param name="FeatureName">Name of the feature.</param>
        /// <param name="FeatureId">Id of the feature.</param>
        /// <returns>An array of strings with 0th item containing Feature.xml updated content and 1st array item containing Manifest.xml updated updated content.</returns>
        public static string[] RefreshEventReceivers(string FeatureXml, string ManifestXml, string TargetAssemblyPath, string FeatureName, string FeatureId)
        {
            // A missing assembly is not an error: both XML strings come back unchanged so callers
            // can still write them.
            if (!File.Exists(TargetAssemblyPath)) return new string[]{FeatureXml, ManifestXml};

            AppDomainSetup domaininfo = new AppDomainSetup();
            AppDomain domain = null;

            try{

                // ApplicationBase is the assembly's own folder so that its dependencies resolve
                // from the build output.
                domaininfo.ApplicationBase = Path.GetDirectoryName(TargetAssemblyPath);
                domaininfo.ApplicationName = "SPVisualDev_appl_" + Guid.NewGuid().ToString("N");

                //Load the assembly in a new domain,
                //  so that the assembly files are unloaded from memory afterwards.
                domain = AppDomain.CreateDomain("SPVisualDev_appdomain_" + Guid.NewGuid().ToString("N"), null, domaininfo);
                // Worker is created inside the new domain and used through a proxy, so everything
                // it loads stays in that domain.
                Worker worker = (Worker)domain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().Location, "SPVisualDev.Worker");
                string[] result = worker.GenerateEventReceiverXML(FeatureXml, ManifestXml, TargetAssemblyPath, FeatureName, FeatureId);
                // A null result from the worker is treated as an unsigned assembly that has
                // receivers; the caller then gets its input back unchanged.
                if (result == null)
                {
                    MessageBox.Show("The assembly contains event receivers but is not signed with a strong key.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return new string[] { FeatureXml, ManifestXml };
                }
                else return result;
            }
            catch (ReflectionTypeLoadException e)
            {
                string ExceptionString = string.Empty;
                foreach (Exception ex in e.LoaderExceptions)
                    ExceptionString += ex.Message + "\n";

                MessageBox.Show("Error occured while loading types. \n\n" + ExceptionString + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Unlike the other failure paths, a type load failure returns null, so callers
                // must handle a null array.
                return null;
            }
            finally 
            {
                // Unload runs on every path, including the early returns above, so no domain is
                // left behind.
                if (domain != null)
                    AppDomain.Unload(domain);
            }
        }

        #endregion

        #region Generic utility methods

        /// <summary>
        ///     Method that checks for a file extension in ignore file types list.
        ///     This method is used in pushdown and pull operations to check if the file should be deployed or not.
        /// </summary>        
        /// <param name="FileName">File name that has to be checked for ignorance.</param>
        /// <param name="IgnoreFileExtensionsString">Semicolon (';') seperated file extensions to not process during push down or pull operation.</param>
        public static bool ShouldIgnoreFile(string FileName, string IgnoreFileExtensionsString)
        {
            // Null means use the default list (.cs;.vb); an empty string means ignore nothing.
            if (IgnoreFileExtensionsString == null) IgnoreFileExtensionsString = C_IGNORE_FILE_TYPE_ON_PUSH_DOWN;
            // A file with no extension is never ignored, even if the list has an empty entry.
            if (IgnoreFileExtensionsString == string.Empty || Path.GetExtension(FileName) == string.Empty) return false;
            string[] IgArray = IgnoreFileExtensionsString.Split(';');

            string result = Array.Find<string>(IgArray,
                delegate(string extension)
                {
                    // Empty entries come from doubled or trailing semicolons, e.g. ".cs;;.vb;",
                    // and must not match.
                    if (string.IsNullOrEmpty(extension)) return false;
                    else if (extension.ToLower().Trim() == Path.GetExtension(FileName).ToLower().Trim()) return true;
                    else return false;
                }
            );

            return (result != null);
        }

        /// <summary>
        /// Escapes only &amp;, &lt; and &gt;. Quotes are left as they are, so the result is fit for
        /// element text but not for attribute values. The &amp; is replaced first; otherwise the
        /// &amp;lt; and &amp;gt; it produces would be escaped again.
        /// </summary>
        public static string FilterXmlString(string Xml)
        {
            return Xml.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        ///     Sets value of Xml Attribute based on case insensitive name match. If it does not exists, then it creates it.
        /// </summary>
        /// <param name="element">Element to set attribute into.</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <param name="Value">The Value to set for specified attribute.</param>        
        public static void SetXmlAttribute(XmlElement element, string AttributeName, string Value)
        {
            SetXmlAttribute(element, AttributeName, Value, false);
        }

        /// <summary>
        ///     Sets value of Xml Attribute based on case insensitive name match. If it does not exists, then it creates it.
        /// </summary>
        /// <param name="element">Element to set attribute into.</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <param name="Value">The Value to set for specified attribute in <paramref name="element"/>.</param>
        /// <param name="IgnoreIfEmptyAndNotExists">Boolean value indicating that if value is empty or null and no attribute is present in Xml, then ignore it.</param>
        public static void SetXmlAttribute(XmlElement element, string AttributeName, string Value, bool IgnoreIfEmptyAndNotExists)
        {
            XmlAttribute xatt = null;
            foreach (XmlAttribute att in element.Attributes)
            {
                // Names are compared case-insensitively, so "id" updates an existing "Id" and
                // keeps the existing spelling.
                if (string.Compare(att.Name, AttributeName, true) == 0)
                {
                    xatt = att;
                    break;
                }
            }
            if (xatt == null)
            {
                // With IgnoreIfEmptyAndNotExists, an empty or null value adds no attribute; an
                // existing attribute is still overwritten, even with an empty value.
                if (!(IgnoreIfEmptyAndNotExists && string.IsNullOrEmpty(Value)))
                    element.SetAttribute(AttributeName, Value);
            }
            else
            {
                xatt.Value = Value;
            }
        }

        /// <summary>
        ///     Sets value of Xml Attribute.
        ///     First it checks the existing value and if it matches, then do nothing. It must be used for Collaborative Editing of feature.xml.
        /// </summary>
        /// <param name="element">Element to set attribute into.</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <param name="Value">The Value to set for specified attribute in <paramref name="element"/>.</param>        
        public static void SetXmlAttributeIgnoreIfValueMatches(XmlElement element, string AttributeName, string Value)
        {
            SetXmlAttributeIgnoreIfValueMatches(element, AttributeName, Value, false);
        }

        /// <summary>
        ///     Sets value of Xml Attribute based on case insensitive name match. If it does not exists, then it creates it.
        ///     First it checks the existing value and if it matches, then do nothing. It must be used for Collaborative Editing of feature.xml.
        /// </summary>
        /// <param name="element">Element to set attribute into.</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <param name="Value">The Value to set for specified attribute in <paramref name="element"/>.</param>
        /// <param name="IgnoreIfEmptyAndNotExists">Boolean value indicating that if value is empty or null and no attribute is present in Xml, then ignore it.</param>
        public static void SetXmlAttributeIgnoreIfValueMatches(XmlElement element, string AttributeName, string Value, bool IgnoreIfEmptyAndNotExists)
        {
            XmlAttribute xatt = null;
            foreach (XmlAttribute att in element.Attributes)
            {
                if (string.Compare(att.Name, AttributeName, true) == 0)
                {
                    xatt = att;
                    break;
                }
            }
            if (xatt == null)
            {
                if (!(IgnoreIfEmptyAndNotExists && string.IsNullOrEmpty(Value)))
                    element.SetAttribute(AttributeName, Value);
            }
            else
            {
                // A value that differs only in letter case is left untouched, so the file does not
                // change when only the case differs.
                if (string.Compare(Value, xatt.Value, true) != 0)
                    xatt.Value = Value;
            }
        }

        /// <summary>
        ///     Gets value of Xml Attribute.
        ///     If it does not exists, then it returns string.Empty;
        /// </summary>
        /// <param name="element">Element to get attribute into.</param>
        /// <param name="AttributeName">Attribute name.</param>
        /// <returns>Value of attribute is case insensitive manner.</returns>
        public static string GetXmlAttribute(XmlElement element, string AttributeName)
        {
            string returnValue = string.Empty;
            foreach (XmlAttribute att in element.Attributes)
            {
                if (string.Compare(att.Name, AttributeName, true) == 0)
                {
                    returnValue = att.Value;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a list template type number to a fixed feature id. Numbers not listed, such as 111
        /// to 114, 116 and 117, return Guid.Empty, and callers must check for it.
        /// </summary>
        public static Guid GetFeatureIdForBuiltInListType(int ListType)
        {
            Guid retVal;

            switch (ListType)
            {
                case 100:
                    retVal = new Guid("00BFEA71-DE22-43B2-A848-C05709900100");
                    break;
                case 101:
                    retVal = new Guid("00BFEA71-E717-4E80-AA17-D0C71B360101");
                    break;
                case 102:
                    retVal = new Guid("00BFEA71-EB8A-40B1-80C7-506BE7590102");
                    break;
                case 103:
                    retVal = new Guid("00BFEA71-2062-426C-90BF-714C59600103");
                    break;
                case 104:
                    retVal = new Guid("00BFEA71-D1CE-42DE-9C63-A44004CE0104");
                    break;
                case 105:
                    retVal = new Guid("00BFEA71-7E6D-4186-9BA8-C047AC750105");
                    break;
                case 106:
                    retVal = new Guid("00BFEA71-EC85-4903-972D-EBE475780106");
                    break;
                case 107:
                    retVal = new Guid("00BFEA71-A83E-497E-9BA0-7A5C597D0107");
                    break;
                case 108:
                    retVal = new Guid("00BFEA71-6A49-43FA-B535-D15C05500108");
                    break;
                case 109:
                    retVal = new Guid("00BFEA71-52D4-45B3-B544-B1C71B620109");
                    break;
                case 110:
                    retVal = new Guid("00BFEA71-F381-423D-B9D1-DA7A54C50110");
                    break;
                case 115:
                    retVal = new Guid("00BFEA71-1E1D-4562-B56A-F05371BB0115");
                    break;
                case 118:
                    retVal = new Guid("00BFEA71-2D77-4A75-9FCA-76516689E21A");
                    break;
                case 119:
                    retVal = new Guid("00BFEA71-C796-4402-9F2F-0EB9A6E71B18");
                    break;
                case 120:
                    retVal = new Guid("00BFEA71-3A1D-41D3-A0EE-651D11570120");
                    break;
                default:
                    retVal = Guid.Empty;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Sets value in HKEY_CURRENT_USER\Software\SPVisualDev root directory.
        /// </summary>
        /// <param name="Parameter"></param>
        /// <param name="Value"></param>
        public static void SetUserRegistryParam(string Parameter, string Value)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\SPVisualDev", Parameter, Value);
        }

        /// <summary>
        /// Gets value of parameter from key under HKEY_CURRENT_USER\Software\SPVisualDev root directory.
        /// If does not exists, returns string.Empty value.
        /// </summary>
        /// <param name="Parameter">Parameter name under root directory.</param>
        /// <returns></returns>
        public static string GetUserRegistryParam(string Parameter, bool bReturnNullIfNotExists)
        {
            // Any value that is not a string, such as a DWORD, reads as missing.
            string paramValue = Registry.GetValue(@"HKEY_CURRENT_USER\Software\SPVisualDev", Parameter, null) as string;
            if (paramValue == null && !bReturnNullIfNotExists) paramValue = string.Empty;

            return paramValue;
        }

        /// <summary>
        /// Checks if the OS version is x64 as well as the WSS 3.0 is 32-bit.
        /// </summary>
        /// <returns></returns>
        public static bool CheckIf32bitOn64()
        {
            return SPVisualDev.Services.SharePointLibrary.CheckIf32bitOn64();
        }

        /// <summary>
        /// Checks if current user has administrator privileges on local farm, also is valid if the operating
        /// system is 64-bit and the SharePoint is 32-bit.
        /// </summary>
        /// <returns></returns>
        public static bool CheckIfUserHasSuffAdminPrivOnFarm(bool bShowMessage)
        {
            try
            {
                SPFarm oLocalFarm = SPFarm.Local;
                // ArgumentNullException marks "no local farm" so the first catch can tell it apart
                // from missing admin rights.
                if (oLocalFarm == null) throw new ArgumentNullException();

                if (!oLocalFarm.CurrentUserIsAdministrator()) throw new Exception();
                return true;
            }
            catch (ArgumentNullException)
            {
                if (bShowMessage)
                {
                    MessageBox.Show("This feature is not supported on 64 bit SharePoint installation.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                    throw;
            }
            catch
            {
                if (bShowMessage)
                {
                    // Major version above 5 means Vista or later, where UAC may hide admin rights,
                    // hence the longer hint.
                    if (System.Environment.OSVersion.Version.Major > 5)
                        MessageBox.Show("Current user doesn't have administrator privileges on the local sharepoint farm and / or no access to the configuration database. If the system has UAC turned on, please turn it off or try run this application as administrator.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        MessageBox.Show("Current user doesn't have administrator privileges on the local sharepoint farm and / or no access to the configuration database.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;                
            }
        }

        /// <summary>
        /// Returns target build assembly name in fully qualified name, with all parameters except its codebase path.
        /// </summary>
        /// <param name="project">Project object</param>
        /// <returns></returns>
        public static string GetTargetBuildAssemblyName(Project project, bool suppressErrorMsg)
        {
            AppDomainSetup domaininfo = new AppDomainSetup();
            AppDomain domain = null;

            try
            {
                // The current directory is the base here, unlike RefreshEventReceivers; Worker is
                // loaded from the add-in's own file, as there.
                domaininfo.ApplicationBase = Environment.CurrentDirectory;
                domaininfo.ApplicationName = "SPVisualDev_appl_" + Guid.NewGuid().ToString("N");                
                domain = AppDomain.CreateDomain( "SPVisualDev_appdomain_" + Guid.NewGuid().ToString("N") , null, domaininfo);

                Worker worker = (Worker) domain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().Location, "SPVisualDev.Worker");                
                string assemblyName = worker.GetTargetAssemblyName(Common.GetTargetPath(project));

                return assemblyName;
            }
            catch(Exception e)
            {
                if(!suppressErrorMsg) MessageBox.Show("Unable to fetch assembly name information. " + e.ToString(), "Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The exception is always rethrown, so suppressErrorMsg only silences the dialog.
                throw;
            }
            finally
            {
                if (domain != null)
                    AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// With isEntityFile, project_item is the entity code file and its parent folder holds
        /// Feature.xml. Otherwise project_item is the feature folder, and a class file named after
        /// it is found or created from the C# class template.
        /// </summary>
        public static void MakeEntityClasses(ProjectItem project_item, bool isEntityFile)
        {
            string projectItemName;
            ProjectItem templateRoot;
            if (isEntityFile)
            {
                projectItemName = project_item.Name;
                templateRoot = project_item.Collection.Parent as ProjectItem;
            }
            else
            {
                // The folder name is also used as a namespace segment and a file name; for example
                // "My Feature.1" becomes "My_Feature_1".
                projectItemName = FilterIllegalCharsInFileName(project_item.Name);
                templateRoot = project_item;
            }
            string namespaceName = project_item.ContainingProject.Properties.Item("RootNamespace").Value.ToString() + "." + projectItemName;
            bool blnNewClassFileAdded = false;
            ProjectItem docFileProjectItem = null;
            TextDocument tDoc = null;

            if (!isEntityFile)
            {
                try
                {
                    // Item throws when the file is missing; the catch is how a missing class file
                    // is detected and added.
                    docFileProjectItem = project_item.ProjectItems.Item(projectItemName + ".cs");
                }
                catch
                {
                    DTE dte = project_item.DTE;
                    string templatePath = ((Solution2)dte.Solution).GetProjectItemTemplate("Class.zip", "CSharp");
                    templateRoot.ProjectItems.AddFromTemplate(templatePath, projectItemName + ".cs");
                    docFileProjectItem = templateRoot.ProjectItems.Item(projectItemName + ".cs");
                    tDoc = (TextDocument)docFileProjectItem.Document.Object("TextDocument");
                    blnNewClassFileAdded = true;
                }
            }
            else
            {
                docFileProjectItem = project_item;
            }

            AppDomainSetup domaininfo = new AppDomainSetup();
            AppDomain domain = null;

            ProjectItem FeatureXmlProj = templateRoot.ProjectItems.Item("Feature.xml");
            // The file is first looked up as "Feature.xml"; if Item returns null, "feature.xml" is
            // tried as well.
            if (FeatureXmlProj == null) FeatureXmlProj = templateRoot.ProjectItems.Item("feature.xml");
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(GetProjectItemPath(FeatureXmlProj));
            // The hash of the original XML is compared at the end so Feature.xml is checked out
            // and rewritten only when something changed.
            int hash = xdoc.OuterXml.GetHashCode();

            bool HasValidReceiverBase = false;
            Dictionary<Guid, string> FieldsInAssembly;

            try 
            {
                domaininfo.ApplicationBase = Path.GetDirectoryName(GetTargetPath(templateRoot.ContainingProject));
                domaininfo.ApplicationName = "SPVisualDev_appl_" + Guid.NewGuid().ToString("N");
                domain = AppDomain.CreateDomain("SPVisualDev_appdomain_" + Guid.NewGuid().ToString("N"), null, domaininfo);
                Worker worker = (Worker)domain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().Location, "SPVisualDev.Worker");

                // Nested FieldDefinitions classes repeat the IDs of the field classes, so they are
                // left out.
                FieldsInAssembly = worker.GetWSSFieldsInAssembly(GetTargetPath(project_item.ContainingProject), true);

                if (!string.IsNullOrEmpty(xdoc.DocumentElement.GetAttribute("ReceiverAssembly")))
                {
                    // Spaces and case are ignored so that formatting differences in the assembly
                    // name still count as SPDevExtensions.
                    if (xdoc.DocumentElement.GetAttribute("ReceiverAssembly").Replace( " ","").ToLower() != Common.C_SPDEVEXTENSIONS_ASSEMBLY_NAME.Replace(" ","").ToLower())
                    {
                        if (xdoc.DocumentElement.GetAttribute("ReceiverClass") != string.Empty)
                        {
                            // Another receiver is accepted only when the worker confirms it
                            // derives from the special base; without a ReceiverClass it stays
                            // invalid.
                            HasValidReceiverBase = worker.HasValidFeatureReceiverBase(xdoc.DocumentElement.GetAttribute("ReceiverAssembly"), xdoc.DocumentElement.GetAttribute("ReceiverClass"));
                        }        
                    }
                    else
                    {
                        HasValidReceiverBase = true;
                    }

                    if (!HasValidReceiverBase)
                    {
                        if (MessageBox.Show("The feature definition already contains an event receiver. To add special features provided by SPDevExtensions, you must either replace the event receiver with the one provided by SPDevExtensions, or you can inherit from a special receiver base. Do you want to replace the event receiver?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            xdoc.DocumentElement.SetAttribute("ReceiverAssembly", C_SPDEVEXTENSIONS_ASSEMBLY_NAME);
                            xdoc.DocumentElement.SetAttribute("ReceiverClass", C_SPDEVEXTENSIONS_WSSTES_FEATURE_RECEIVER_CLASS);
                        }
                    }
                }
                else
                {
                    if (MessageBox.Show("The feature definition has no event receiver. To add special features provided by SPDevExtensions, you must add one provided by SPDevExtensions, or you can inherit from a special receiver base class. Do you want to add it now?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        xdoc.DocumentElement.SetAttribute("ReceiverAssembly", C_SPDEVEXTENSIONS_ASSEMBLY_NAME );
                        xdoc.DocumentElement.SetAttribute("ReceiverClass", C_SPDEVEXTENSIONS_WSSTES_FEATURE_RECEIVER_CLASS);
                    }
                }
            } 
            catch(ReflectionTypeLoadException e) 
            {
                string ExceptionString = string.Empty;
                foreach (Exception ex in e.LoaderExceptions)
                    ExceptionString += ex.Message + "\n";

                MessageBox.Show("Error occured while loading types. \n\n" + ExceptionString + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A type load failure aborts before any file or reference change, but a newly
                // added class file stays in the project.
                return;
            }
            finally
            {
                // The domain is unloaded before the code model is edited, so the target assembly
                // is released by then.
                if (domain != null)
                    AppDomain.Unload(domain);
            }

            // Begin the process of creating the class files and adding the classes with WSSTypeImporter
            WSSTypeImporter WSSTypeImporter = new WSSTypeImporter();
            WSSTypeImporter.WSSFieldsInAssembly = FieldsInAssembly;
            WSSTypeImporter.CodeFile = (FileCodeModel2)docFileProjectItem.FileCodeModel;
            WSSTypeImporter.MakeEntityClassesFromFeatureDef(GetProjectItemPath(templateRoot), namespaceName, blnNewClassFileAdded);

            // References and IncludedAssemblies are touched only when the class file was created
            // in this call.
            if (docFileProjectItem != null && blnNewClassFileAdded)
            {
                try 
                {
                    VSProject2 proj = (VSProject2)docFileProjectItem.ContainingProject.Object;
                    proj.References.Add("SPDevExtensions.dll");

                    string existingAssemblies = Common.GetProjectGlobalConfigKey(project_item.ContainingProject, "IncludedAssemblies");
                    if (existingAssemblies != null)
                    {
                        // IndexOf is a plain substring test, so an existing entry that merely
                        // contains "SPDevExtensions" prevents the append.
                        if (existingAssemblies == "")
                            existingAssemblies = "SPDevExtensions";
                        else
                            if (existingAssemblies.IndexOf("SPDevExtensions") == -1)
                                existingAssemblies = existingAssemblies + ";SPDevExtensions";
                    }
                    else
                    {
                        if (existingAssemblies == "")
                            existingAssemblies = existingAssemblies + "SPDevExtensions";
                        else
                            existingAssemblies = existingAssemblies + ";SPDevExtensions";
                    }

                    // Persisted so the setting is saved in the project file across sessions.
                    Common.SetProjectGlobalConfigKey(project_item.ContainingProject, "IncludedAssemblies", existingAssemblies, true);
                }
                catch (Exception x)
                {
                    MessageBox.Show("Failed to add reference to SPDevExtensions assembly. " + x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                docFileProjectItem.Save( docFileProjectItem.Name);
            }

            //All went well, now save to feature.xml
            XmlNodeList properties = xdoc.DocumentElement.GetElementsByTagName( "Properties" , C_MS_SHAREPOINT_XMLNS);
            XmlElement XmlProperties;
            if( properties.Count == 0)
            {
                XmlProperties = xdoc.CreateElement("Properties", C_MS_SHAREPOINT_XMLNS);
                xdoc.DocumentElement.AppendChild(XmlProperties);
            }
            else
            {
                XmlProperties = properties[0] as XmlElement;
            }

            //Try to find whether a property with C_SPDEVEXTENSIONS_FEATURE_PROPERTY_NAME exists
            XmlElement boolXmlProperty = null;
            foreach (XmlNode childnode in XmlProperties.ChildNodes)
            {
                if (childnode.NodeType == XmlNodeType.Element)
                {
                    if (childnode.Name == "Property")
                    {
                        // The key is matched exactly, with case, so a differently cased key gets a
                        // second Property added.
                        if (((XmlElement)childnode).GetAttribute("Key") == C_SPDEVEXTENSIONS_FEATURE_PROPERTY_NAME)
                        {
                            boolXmlProperty = childnode as XmlElement;
                            break;
                        }
                    }
                }
            }
            if (boolXmlProperty == null)
            {
                boolXmlProperty = xdoc.CreateElement("Property", C_MS_SHAREPOINT_XMLNS);
                boolXmlProperty.SetAttribute("Key", C_SPDEVEXTENSIONS_FEATURE_PROPERTY_NAME);
                // Passing true suppresses only the dialog; a failure to read the name still throws
                // out of this method after the class file has been saved.
                boolXmlProperty.SetAttribute("Value", Common.GetTargetBuildAssemblyName( project_item.ContainingProject, true));

                // The whitespace nodes keep the new Property on its own indented line in the saved
                // file.
                XmlProperties.AppendChild(xdoc.CreateWhitespace("\r\n\t\t\t"));
                XmlProperties.AppendChild(boolXmlProperty);
                XmlProperties.AppendChild(xdoc.CreateWhitespace("\r\n"));
            }
            if (xdoc.OuterXml.GetHashCode() == hash) return;

            // Nothing is written if the user declines the checkout.
            if (CheckOutItemFromSCC(FeatureXmlProj))
                SaveXmlIndented(ref xdoc, GetProjectItemPath(FeatureXmlProj));
        }

        public static bool CheckIfSpecialProject(Project Proj)
        {
            try
            {
                string ProjectID = Common.GetProjectGlobalConfigKey(Proj, Common.C_PROJECT_ID_VAR_NAME);
                // A project counts as special when its ProjID global is set and not empty.
                return !String.IsNullOrEmpty(ProjectID);
            }
            catch 
            { 
                return false;
            }
        }

        public static bool HasUnsavedOpenedDocuments(EnvDTE80.DTE2 dte)
        {
            bool returnVal = false;
            foreach (Document doc in dte.Documents)
            {
                ProjectItem projItem = doc.ProjectItem;

                if (projItem != null)
                {
                    if (projItem.get_IsOpen(Constants.vsViewKindAny))
                    {
                        if (projItem.IsDirty)
                        {
                            returnVal = true;
                            break;
                        }
                    }
                }
            }
            return returnVal;
        }

        private void ReplaceTextInItems(string SearchText, string ReplaceText, ProjectItem StartFolder, bool Recursive)
        {
            foreach (ProjectItem pi in StartFolder.ProjectItems)
            {                

            }
        }

        public static void ReplaceParametersInFile(string path, Hashtable replacementParameters)
        {
            string fileContent;
            using (StreamReader sr = new StreamReader(path))
            {
                fileContent = sr.ReadToEnd();
            }

            foreach (DictionaryEntry de in replacementParameters)
            {
                // Keys are replaced in Hashtable order, which is unspecified; overlapping keys can
                // give results that depend on that order.
                fileContent = fileContent.Replace(de.Key.ToString(), de.Value.ToString());
            }

            using (StreamWriter sw = new StreamWriter(path, false))
            {
                sw.Write(fileContent);
            }
        }

        public static string GetProjectItemPath(ProjectItem Item)
        {
            return GetProjectItemPath(Item, false);
        }

        public static string GetProjectItemPath(ProjectItem Item, bool RelativeToProject)
        {
            // For folders FullPath ends with a backslash; it is stripped on return so files and
            // folders look alike.
            string Path = Item.Properties.Item("FullPath").Value.ToString();
            if (RelativeToProject)
            {
                string oPath = Item.ContainingProject.Properties.Item("LocalPath").Value.ToString();
                // If LocalPath has no trailing backslash, the cut skips one more character, so
                // both branches return the path below the project folder, such as "12\TEMPLATE".
                if (oPath.EndsWith(@"\"))
                    Path = Path.Substring(oPath.Length);
                else
                    Path = Path.Substring(oPath.Length + 1);
            }
            return Path.EndsWith(@"\") ? Path.Substring(0, Path.Length - 1) : Path;
        }

        public static Project GetProjectByName(EnvDTE.Projects projects, string name)
        {
            foreach (EnvDTE.Project proj in projects)
                if (proj.Name == name) 
                    return proj;
            return null;
        }

        /// <summary>
        ///     Returns Suggested name with an index appended to none existing item. It appends the index to both file names and directory names.
        /// </summary>
        /// <param name="Folder">The folder where the item will be physically stored.</param>
        /// <param name="SuggestedName">The suggested name for containing folder or physical file.</param>
        /// <returns></returns>
        public static string GetSafeName(string Folder, string SuggestedName)
        {
            int index = 0;
            string filename = Path.GetFileNameWithoutExtension(SuggestedName);
            string fileextension = Path.GetExtension(SuggestedName);

            SuggestedName = filename + fileextension;
            // Checks files and folders alike. For example, with "a.xml" and "a1.xml" present,
            // "a2.xml" is returned; the index goes before the extension.
            while (File.Exists(Folder + "\\" + SuggestedName) || Directory.Exists(Folder + "\\" + SuggestedName))
            {
                index++;
                SuggestedName = filename + index.ToString() + fileextension ;
            }

            return SuggestedName;
        }

        public static string FilterIllegalCharsInFileName(string FileName)
        {
            // Everything except ASCII letters, digits and '-' becomes '_', including dots and
            // spaces.
            Regex ItemValidator = new Regex("[^a-zA-Z0-9\\-]");
            return ItemValidator.Replace(FileName, "_");
        }

        /// <summary>
        /// Checks for an item whether it is under source control or not. Checks out the file if it is under source control
        ///     and readonly attribute is present on it.
        /// </summary>
        /// <param name="item">The item to check for SCC.</param>
        /// <returns>Returns true if file [was] / [is] checked out.</returns>
        public static bool CheckOutItemFromSCC(ProjectItem item)
        {
            try
            {
                DTE2 oDte = (DTE2)item.DTE;
                bool IsUnderSCC = oDte.SourceControl.IsItemUnderSCC(Common.GetProjectItemPath(item));

                // Items not under source control count as writable and return true.
                if (IsUnderSCC)
                {
                    if (!oDte.SourceControl.IsItemCheckedOut(Common.GetProjectItemPath(item)))
                    {
                        if (MessageBox.Show("Item '" + Common.GetProjectItemPath(item, true) + "' will be checked out. Do you want to continue?", "Prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            oDte.SourceControl.CheckOutItem(Common.GetProjectItemPath(item));
                        }
                        else
                        {
                            MessageBox.Show("Operation cancelled!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error checking out item " + item.Name + ". Info: " + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Gets the Target path string of the project using Project's properties, project's Path, OutputPath and OutputFilename properties are calculated and build path is returned.
        /// </summary>        
        /// <param name="proj">Project object</param>
        public static string GetTargetPath(Project proj)
        {
            string ProjectPath = proj.Properties.Item("LocalPath").Value.ToString();
            string assemblyName = proj.Properties.Item("OutputFileName").Value.ToString();
            string outputPath = proj.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString();
            // LocalPath is expected to end with a backslash and OutputPath such as "bin\Debug\"
            // likewise; no separator is added.
            return ProjectPath + outputPath + assemblyName;
        }

        /// <summary>
        ///     Gets the event receivers project folder of the project.
        /// </summary>
        /// <param name="project">Project object</param>
        /// <returns>Project item object.</returns>
        public static ProjectItem GetEventReceiversFolder(Project project)
        {
            ProjectItem returnedFolder = null;
            string[] directorynames = C_PROJECT_EVENT_RECEIVER_CODE_PATH.Split(new char[] { '\\' });
            for (int i = 0; i < directorynames.Length; i++)
            {
                // The first segment is looked up on the project and the rest on the previous
                // folder. Item throws on a missing segment instead of returning null.
                if (returnedFolder == null) returnedFolder = project.ProjectItems.Item(directorynames[0]);
                else returnedFolder = returnedFolder.ProjectItems.Item(directorynames[i]);
            }
            return returnedFolder;
        }

        public static ProjectItem CreateProjectItemPath(Project project, string path)
        {
            string[] paths = path.Split(new char[] { '\\' });
            ProjectItem innerDir;
            try
            {
                // Item throws for a missing folder, so each catch creates that segment. Existing
                // folders are reused, and the call is repeatable.
                innerDir = project.ProjectItems.Item(paths[0]);
            }
            catch
            {
                innerDir = project.ProjectItems.AddFolder(paths[0], Constants.vsProjectItemKindPhysicalFolder);
            }
            int i = 1;
            while (i < paths.Length)
            {
                try
                {
                    innerDir = innerDir.ProjectItems.Item(paths[i]);
                }
                catch
                {
                    innerDir = innerDir.ProjectItems.AddFolder(paths[i], Constants.vsProjectItemKindPhysicalFolder);
                }
                i++;
            }
            return innerDir;
        }

        /// <summary>
        /// Gets the installation key in registry at "LOCAL_MACHINE\Software\SPVisualDev" or "CURRENT USER\Software\SPVisualDev".
        /// If key not exists, returns null if specified in paramter.
        /// This function does not use WSS OM.
        /// </summary>
        /// <param name="key">The name of key to retrieve value from.</param>
        /// <returns>Value of the key specified.</returns>
        public static string GetInstallationKey(string key, bool bThrowExceptionIfNotExists)
        {
            string retVal = null;
            try
            {
                // HKLM is tried first and HKCU only if the key is missing there.
                RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"Software\SPVisualDev");
                if (hklm == null) hklm = Registry.CurrentUser.OpenSubKey(@"Software\SPVisualDev");
                if (hklm == null)
                {
                    throw new Exception("Required registry key is not present.");
                }

                // A missing value throws NullReferenceException here, which
                // bThrowExceptionIfNotExists turns into null or a rethrow. The key is closed
                // either way.
                using (hklm) retVal = hklm.GetValue(key).ToString();
            }
            catch
            {
                if (bThrowExceptionIfNotExists) throw;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the installed sharepoint installation path from registry. The value not neccesarily belongs
        /// to WSS (Windows SharePoint Services) installation. This function does not use WSS OM.
        /// </summary>
        /// <returns></returns>
        public static string GetSharePointInstallPath()
        {
            return SPVisualDev.Services.SharePointLibrary.GetSharePointInstallPath();
        }

        /// <summary>
        /// Checks for project item (file or directory) being present in 12 hive.
        /// </summary>
        /// <param name="project">Project object.</param>
        /// <param name="ItemFilePath">Full file path of the item.</param>
        /// <returns></returns>
        /// <remarks>The function does not use WSS object model.</remarks>
        public static bool CheckIfFileExistsIn12Hive(Project project, string ItemFilePath)
        {
            string OurHiveDir = Path.GetDirectoryName( project.FullName) + "\\12";
            string SPHiveDir = Common.GetSharePointInstallPath();
            // ItemFilePath must lie under the project's 12 folder; the +1 skips the backslash
            // after "12".
            string ItemSubPath = ItemFilePath.Substring(OurHiveDir.Length + 1);

            string File12HivePath = SPHiveDir + "\\" + ItemSubPath;
            if (System.IO.File.Exists(File12HivePath)) return true;
            else if (System.IO.Directory.Exists(File12HivePath)) return true;
            else return false;
        }

        /// <summary>
        /// Checks for project item (file or directory) being present in 12 hive.
        /// </summary>
        /// <param name="Item">Project item to check for pushdown.</param>
        /// <returns></returns>
        /// <remarks>The function does not use WSS object model.</remarks>
        public static bool CheckIfFileExistsIn12Hive(ProjectItem Item)
        {
            string ItemFilePath = Common.GetProjectItemPath(Item);
            string OurHiveDir = Path.GetDirectoryName(Item.ContainingProject.FullName) + "\\12";
            string SPHiveDir = Common.GetSharePointInstallPath();
            string ItemSubPath = ItemFilePath.Substring(OurHiveDir.Length + 1);

            string File12HivePath = SPHiveDir + "\\" + ItemSubPath;
            // Only physical files and folders are checked; other item kinds return false.
            if (Item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile) return System.IO.File.Exists(File12HivePath);
            else if (Item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder) return System.IO.Directory.Exists(File12HivePath);
            else return false;
        }
        /// <summary>
        /// Checks a name not yet present as an item by combining it with the parent's path;
        /// NewItem's kind decides between file and folder.
        /// </summary>
        public static bool CheckIfFileExistsIn12Hive(ProjectItem NewItem, string ItemName)
        {
            ProjectItem ParentItem = (ProjectItem)NewItem.Collection.Parent;
            string ItemFilePath = GetProjectItemPath(ParentItem) + "\\" + ItemName;
            string OurHiveDir = Path.GetDirectoryName(ParentItem.ContainingProject.FullName) + "\\12";
            string SPHiveDir = Common.GetSharePointInstallPath();
            string ItemSubPath = ItemFilePath.Substring(OurHiveDir.Length + 1);

            string File12HivePath = SPHiveDir + "\\" + ItemSubPath;
            if (NewItem.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile) return System.IO.File.Exists(File12HivePath);
            else if (NewItem.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder) return System.IO.Directory.Exists(File12HivePath);
            else return false;
        }

        /// <summary>
        /// Checks for whether the Project item passed in Item paramter is inside any sort of Features folder. 
        /// </summary>
        /// <param name="Item">The item to check for Features folder presence.</param>
        /// <returns>True if inside a Features folder, else false</returns>
        public static bool CheckIfInsideFeaturesFolder(ProjectItem Item)
        {
            ProjectItem parentItem = (ProjectItem) Item.Collection.Parent;

            // Matches a folder named "features" in any case. The climb stops when the parent is no
            // longer a ProjectItem, such as the project itself, and that cast failure means false.
            while (parentItem != null && parentItem.Name.ToLower() != "features")
            {
                try { parentItem = (ProjectItem)parentItem.Collection.Parent; }
                catch { return false; }
            }
            return (parentItem != null);
        }

        public static void SaveXmlIndented(ref XmlDocument xdoc, string path)
        {
            XmlWriter writer = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // NewLineOnAttributes puts each attribute on its own tab-indented line.
                settings.NewLineHandling = NewLineHandling.None;
                settings.NewLineOnAttributes = true;
                settings.IndentChars = "\t";
                settings.Indent = true;

                writer = XmlWriter.Create(path, settings);
                xdoc.Save(writer);
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }

        public static string GetProjectGlobalConfigKey(EnvDTE.Project project, string Key)
        {
            // Missing and empty variables both read as string.Empty, so callers cannot tell them
            // apart; the null check in MakeEntityClasses never sees null.
            if (project.Globals.get_VariableExists(C_GLOBAL_CONFIG_KEY_PREFIX + Key))
            {
                string Value = project.Globals[C_GLOBAL_CONFIG_KEY_PREFIX + Key] as string;
                if (string.IsNullOrEmpty(Value)) return string.Empty;
                else return Value;
            }
            else return string.Empty;
        }

        public static void SetProjectGlobalConfigKey(EnvDTE.Project project, string Key, string Value, bool Persist)
        {
            project.Globals[C_GLOBAL_CONFIG_KEY_PREFIX + Key] = Value;
            project.Globals.set_VariablePersists(C_GLOBAL_CONFIG_KEY_PREFIX + Key, Persist);
        }

        public static string GetUserSettingsKey(Project proj, string Key)
        {
            XmlDocument settingsxdoc = new XmlDocument();
            string filePath = proj.Properties.Item("LocalPath").Value.ToString() + C_SETTINGS_FILE;
            // Reading creates an empty settings file when none exists, so this getter can write to
            // disk.
            if (!File.Exists(filePath))
            {
                settingsxdoc.LoadXml("<Settings></Settings>");
                settingsxdoc.Save(filePath);
            }
            else
            {
                settingsxdoc.Load(filePath);
            }

            // Key is an XPath expression relative to Settings, so it must be a valid element name
            // or path.
            XmlNode settingKeyNode = settingsxdoc.DocumentElement.SelectSingleNode(Key);
            if (settingKeyNode != null) return settingKeyNode.InnerText;
            else return null;
        }//endmethod GetUserSettingsKey

        public static void SetUserSettingsKey(Project proj, string Key, string Value)
        {
            XmlDocument settingsxdoc = new XmlDocument();
            string filePath = proj.Properties.Item("LocalPath").Value.ToString() + C_SETTINGS_FILE ;
            if (!File.Exists(filePath))
            {
                settingsxdoc.LoadXml("<Settings></Settings>");
            }
            else
            {
                settingsxdoc.Load(filePath);
            }

            XmlNode settingKeyNode = settingsxdoc.DocumentElement.SelectSingleNode(Key);
            if (settingKeyNode != null)
                settingKeyNode.InnerText = Value;
            else
            {
                // CreateElement needs Key to be a single valid name; a path that SelectSingleNode
                // would accept fails here.
                XmlElement newKeyElement = settingsxdoc.CreateElement(Key);
                newKeyElement.InnerText = Value;
                settingsxdoc.DocumentElement.AppendChild(newKeyElement);
            }
            settingsxdoc.Save(filePath);
        }//endmethod SetUserSettingsKey

        public static void SetNamespaceInCodeFile(ref ProjectItem Item, string Namespace)
        {
            FileCodeModel2 fcm = (FileCodeModel2)Item.FileCodeModel;
            foreach (CodeElement ce in fcm.CodeElements)
            {
                if (ce is CodeNamespace)
                {
                    EditPoint ep = ce.StartPoint.CreateEditPoint();
                    // Replaces the rest of the namespace's first line, keeping the body and its
                    // braces.
                    ep.ReplaceText(ep.LineLength, "namespace " + Namespace, (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
                    break;
                }
            }
        }

        /// <summary>
        /// Adds a new culture to a resource file, .resx is appended automatically.
        /// </summary>
        /// <param name="ResourceFile"></param>
        /// <param name="cultureInfo"></param>
        /// <param name="project"></param>
        /// <param name="FeatureNode">Optional.</param>
        /// <returns></returns>        
        public static ProjectItem AddNewCulture(string ResourceFile, string cultureInfo, Project project, ProjectItem FeatureNode)
        {
            // With a feature, the file goes under that feature's Resources folder; without one, it
            // goes under 12\Resources.
            bool isNormalFlow = (FeatureNode != null);

            ProjectItem TargetItem = null;
            string ResourceFileName = ResourceFile;
            if (!string.IsNullOrEmpty(cultureInfo))
                ResourceFileName = ResourceFileName + "." + cultureInfo;
            ResourceFileName += ".resx";

            if (isNormalFlow)
            {
                TargetItem = Common.CreateProjectItemPath(project, @"12\TEMPLATE\Features\" + FeatureNode.Name + "\\Resources");
                // Item throws ArgumentException for a missing file, which lets the add go on; the
                // abort for an existing file is passed on to the caller.
                try
                {
                    ProjectItem ExistingFile = TargetItem.ProjectItems.Item(ResourceFileName);
                    if (ExistingFile != null)
                    {
                        throw new Exception("A resource file with the same name exists already. Operation aborted.");
                    }
                }
                catch (ArgumentException) { }
            }
            else
            {
                TargetItem = Common.CreateProjectItemPath(project, @"12\Resources");
                try
                {
                    ProjectItem ExistingFile = TargetItem.ProjectItems.Item(ResourceFileName);
                    if (ExistingFile != null)
                    {
                        throw new Exception("A resource file with the same name exists already. Operation aborted.");
                    }
                }
                catch (ArgumentException) { }
            }

            if (TargetItem != null)
            {
                string ZIPString;

                ZIPString = ((Solution2)project.DTE.Solution).GetProjectItemTemplate("Resource.zip", "csproj");
                TargetItem.ProjectItems.AddFromTemplate(ZIPString, ResourceFileName);
                // The template opens the new file; it is saved and closed, and a failure to close
                // is ignored.
                try { TargetItem.ProjectItems.Item(ResourceFileName).Document.Close(vsSaveChanges.vsSaveChangesYes); }
                catch { }
                return TargetItem.ProjectItems.Item(ResourceFileName);

            }
            return null;
        }

        #endregion

        #region Add-in services

        /// <summary>
        /// The connection to the SPVisualDev service of a project: the project's own deploy target,
        /// else the solution's when that is another server. An empty address is this machine; with
        /// no port set there, the service runs in process when the local farm can be reached.
        /// </summary>
        public static ConnectionDetailsStruct GetServiceConnection(SpecialProject project)
        {
            Func<string, string> setting = project.GetUserSettingsValue;
            if (string.IsNullOrEmpty(setting("DeployTargetServerAddress")) && project.SpecialSolution.UseRemoteServer)
                setting = project.SpecialSolution.GetUserSettingsValue;

            ConnectionDetailsStruct connection = new ConnectionDetailsStruct();
            connection.Address = setting("DeployTargetServerAddress") ?? "";
            int.TryParse(setting("DeployTargetServerPort"), out connection.Port);
            if (!string.IsNullOrEmpty(setting("DeployTargetServerUserName")))
                connection.UserName = DecryptUsingKeyContainer(setting("DeployTargetServerUserName"));
            if (!string.IsNullOrEmpty(setting("DeployTargetServerPassword")))
                connection.Password = DecryptUsingKeyContainer(setting("DeployTargetServerPassword"));
            connection.UseInProc = connection.Address == "" && connection.Port == 0 && !Connect.S_Client_Install && !SharePointLibrary.CheckIf32bitOn64();
            return connection;
        }

        /// <summary>Opens the URL in the default browser; returns the browser's process id, 0 when none was started.</summary>
        public static int LaunchBrowser(string url)
        {
            using (System.Diagnostics.Process browser = System.Diagnostics.Process.Start(url))
                return browser == null ? 0 : browser.Id;
        }

        /// <summary>Encrypts a stored credential with the user's "SPVisualDev" RSA key container.</summary>
        public static string EncryptUsingKeyContainer(string Text)
        {
            using (RSACryptoServiceProvider rsa = GetKeyContainer())
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(Text ?? string.Empty), true));
        }

        public static string DecryptUsingKeyContainer(string EncryptedText)
        {
            using (RSACryptoServiceProvider rsa = GetKeyContainer())
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(EncryptedText), true));
        }

        private static RSACryptoServiceProvider GetKeyContainer()
        {
            CspParameters parameters = new CspParameters();
            parameters.KeyContainerName = "SPVisualDev";
            return new RSACryptoServiceProvider(parameters);
        }

        /// <summary>True when the project references the assembly, whatever the case of its name.</summary>
        public static bool HasAssemblyReferenced(Project project, string AssemblyName)
        {
            VSProject2 vsProject = (VSProject2)project.Object;
            for (int i = 1; i <= vsProject.References.Count; i++)
                if (string.Compare(vsProject.References.Item(i).Name, AssemblyName, true) == 0) return true;
            return false;
        }

        public static bool ProjectHasKeyFileAssigned(Project project)
        {
            return string.Compare(Convert.ToString(project.Properties.Item("SignAssembly").Value), "True", true) == 0 &&
                !string.IsNullOrEmpty(Convert.ToString(project.Properties.Item("AssemblyOriginatorKeyFile").Value));
        }

        /// <summary>
        /// Builds the project in the active configuration. A failed build returns false when
        /// ReturnFalseOnFailure is set, and throws otherwise.
        /// </summary>
        public static bool BuildProject(Project project, bool WaitForBuildToFinish, bool ReturnFalseOnFailure)
        {
            SolutionBuild build = project.DTE.Solution.SolutionBuild;
            build.BuildProject(build.ActiveConfiguration.Name, project.UniqueName, WaitForBuildToFinish);
            bool success = build.LastBuildInfo == 0;
            if (!success && !ReturnFalseOnFailure) throw new Exception("Build of project '" + project.Name + "' failed.");
            return success;
        }

        /// <summary>True when the class derives, at any depth, from a class of that name.</summary>
        public static bool HasBaseCodeClass(CodeClass codeClass, string BaseClassName)
        {
            foreach (CodeElement baseElement in codeClass.Bases)
            {
                if (baseElement.Name == BaseClassName) return true;
                if (baseElement is CodeClass && HasBaseCodeClass((CodeClass)baseElement, BaseClassName)) return true;
            }
            return false;
        }

        public static void WriteStreamToFile(Stream SourceStream, string DestinationFile)
        {
            MainService.WriteStreamToFile(SourceStream, DestinationFile);
        }

        /// <summary>The path of an installed item template; null, or an error, when it is not installed.</summary>
        public static string GetItemTemplatePath(Project project, string TemplateName, bool bThrowExceptionIfNotExists)
        {
            try
            {
                return ((Solution2)project.DTE.Solution).GetProjectItemTemplate(TemplateName, "CSharp");
            }
            catch
            {
                if (bThrowExceptionIfNotExists) throw;
                return null;
            }
        }

        #endregion
    }
}

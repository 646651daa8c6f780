// Stand-in for the SharePoint (WSS 3.0) server object model, assembly Microsoft.SharePoint, namespace
// Microsoft.SharePoint.Administration. SharePoint can't be had here: this holds only the members that
// SPVisualDev calls. The farm (configuration and content databases) is an XML file, the "farm file",
// whose path the registry value "dsn" of HKLM\Software\Microsoft\Shared Tools\Web Server Extensions\
// 12.0\Secure\ConfigDB gives. It is read anew at each entry (SPFarm.Local, new SPSite,
// SPWebApplication.Lookup, ...) and every change is saved back at once, so that another AppDomain or
// process sees it. Feature definitions are read from the 12 hive (the "Location" value of the 12.0
// key): TEMPLATE\FEATURES\<name>\feature.xml and its element manifests.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Microsoft.SharePoint.Administration
{
    internal static class FarmFile
    {
        const string Key = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Shared Tools\Web Server Extensions\12.0";

        internal static string HivePath
        {
            get { return ((string)Registry.GetValue(Key, "Location", null) ?? "").TrimEnd('\\', '/'); }
        }

        internal static XElement Load()
        {
            string path = (string)Registry.GetValue(Key + @"\Secure\ConfigDB", "dsn", null);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return XDocument.Load(path, LoadOptions.SetBaseUri).Root;
        }

        internal static string FilePath(XElement any)
        {
            return new Uri(any.Document.BaseUri).LocalPath;
        }

        internal static void Save(XElement any)
        {
            any.Document.Save(FilePath(any));
        }

        internal static string A(this XElement e, string name)
        {
            return (string)e.Attribute(name);
        }

        internal static IEnumerable<XElement> Items(this XElement owner, string container, string item)
        {
            XElement c = owner.Element(container);
            return c == null ? Enumerable.Empty<XElement>() : c.Elements(item);
        }

        internal static XElement Container(this XElement owner, string container)
        {
            XElement c = owner.Element(container);
            if (c == null) owner.Add(c = new XElement(container));
            return c;
        }

        internal static XElement Feature(string featureDirectory)
        {
            using (FileStream s = File.OpenRead(featureDirectory + "\\feature.xml")) return XElement.Load(s);
        }

        internal static string Root(string url)
        {
            return new Uri(url).GetLeftPart(UriPartial.Authority);
        }

        internal static string Full(string root, string serverRelativeUrl)
        {
            return root + (serverRelativeUrl == "/" ? "" : serverRelativeUrl);
        }

        internal static bool Under(string path, string prefix)
        {
            return prefix == "/" || path.Equals(prefix, StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public enum SPUrlZone { Default, Intranet, Internet, Custom, Extranet }

    public enum SPFeatureScope { Farm, WebApplication, Site, Web }

    public class SPFarm
    {
        internal readonly XElement E;
        internal SPFarm(XElement e) { E = e; }

        public static SPFarm Local
        {
            get { XElement e = FarmFile.Load(); return e == null ? null : new SPFarm(e); }
        }

        /// <summary>
        /// Only the part after the last backslash of each administrator name is compared with
        /// Environment.UserName, so the domain is ignored; SharePoint checks the caller's full
        /// Windows identity against the farm administrators group.
        /// </summary>
        public bool CurrentUserIsAdministrator()
        {
            return E.Items("Administrators", "User").Any(u =>
                string.Equals(u.A("Name").Split('\\').Last(), Environment.UserName, StringComparison.OrdinalIgnoreCase));
        }

        public SPFeatureDefinitionCollection FeatureDefinitions { get { return new SPFeatureDefinitionCollection(E); } }

        public SPSolutionCollection Solutions { get { return new SPSolutionCollection(E); } }
    }

    public class SPFeatureDefinitionCollection : List<SPFeatureDefinition>
    {
        readonly XElement m_farm;
        internal SPFeatureDefinitionCollection(XElement farm)
            : base(farm.Items("FeatureDefinitions", "FeatureDefinition").Select(e => new SPFeatureDefinition(e))) { m_farm = farm; }

        /// <summary>Installs the feature whose feature.xml lies at TEMPLATE\FEATURES\&lt;path&gt;.</summary>
        public SPFeatureDefinition Add(string sFeatureRelativePath, Guid gSolutionId, bool force)
        {
            // Only the first segment of the path is kept as the feature folder name, and
            // gSolutionId is ignored; SharePoint takes the path of feature.xml relative to
            // FEATURES and ties the installed definition to the solution with that id.
            string name = sFeatureRelativePath.Split('\\', '/')[0];
            Guid id = new Guid(FarmFile.Feature(FarmFile.HivePath + "\\TEMPLATE\\FEATURES\\" + name).A("Id"));
            SPFeatureDefinition existing = this[id];
            if (existing != null)
            {
                if (!force) throw new InvalidOperationException("Feature '" + id + "' is already installed in this farm; install it with force to replace it.");
                existing.E.Remove();
            }
            XElement e = new XElement("FeatureDefinition", new XAttribute("Name", name));
            m_farm.Container("FeatureDefinitions").Add(e);
            FarmFile.Save(m_farm);
            return new SPFeatureDefinition(e);
        }

        /// <summary>Uninstalls a feature; one still activated somewhere needs force.</summary>
        public void Remove(Guid featureId, bool force)
        {
            SPFeatureDefinition definition = this[featureId];
            if (definition == null) throw new ArgumentException("Feature '" + featureId + "' is not installed in this farm.");
            if (!force && m_farm.Descendants("Feature").Any(f => new Guid(f.A("Id")) == featureId))
                throw new InvalidOperationException("Feature '" + featureId + "' is still activated; deactivate it first or uninstall it with force.");
            definition.E.Remove();
            FarmFile.Save(m_farm);
        }

        public SPFeatureDefinition this[string featureName]
        {
            get { return this.FirstOrDefault(d => string.Equals(d.Name, featureName, StringComparison.OrdinalIgnoreCase)); }
        }

        public SPFeatureDefinition this[Guid featureId]
        {
            get { return this.FirstOrDefault(d => d.Id == featureId); }
        }
    }

    public class SPFeatureDefinition
    {
        internal readonly XElement E;
        XElement m_xml;
        internal SPFeatureDefinition(XElement e) { E = e; }

        XElement Xml { get { return m_xml ?? (m_xml = FarmFile.Feature(RootDirectory)); } }

        public string Name { get { return E.A("Name"); } }
        public string DisplayName { get { return Name; } }
        public Guid Id { get { return new Guid(Xml.A("Id")); } }
        public SPFeatureScope Scope { get { return (SPFeatureScope)Enum.Parse(typeof(SPFeatureScope), Xml.A("Scope"), true); } }
        public string RootDirectory { get { return FarmFile.HivePath + "\\TEMPLATE\\FEATURES\\" + Name; } }

        public SPElementDefinitionCollection GetElementDefinitions(CultureInfo culture)
        {
            SPElementDefinitionCollection result = new SPElementDefinitionCollection();
            foreach (XElement manifest in Xml.Descendants().Where(x => x.Name.LocalName == "ElementManifest"))
            {
                XmlDocument doc = new XmlDocument();
                using (FileStream s = File.OpenRead(RootDirectory + "\\" + manifest.A("Location"))) doc.Load(s);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    if (node is XmlElement) result.Add(new SPElementDefinition(node));
            }
            return result;
        }
    }

    public class SPFeatureCollection : List<SPFeature>
    {
        internal readonly XElement Owner;
        internal SPFeatureCollection(XElement owner)
            : base(owner.Items("Features", "Feature").Select(e => new SPFeature(e))) { Owner = owner; }

        public SPFeature Add(Guid featureId, bool force)
        {
            if (new SPFeatureDefinitionCollection(Owner.Document.Root)[featureId] == null)
                throw new InvalidOperationException("Feature '" + featureId + "' is not installed in this farm, and can not be added to this scope.");
            SPFeature feature = this.FirstOrDefault(f => f.DefinitionId == featureId);
            if (feature != null)
            {
                if (!force) throw new InvalidOperationException("Feature '" + featureId + "' is already activated at this scope.");
                return feature;
            }
            XElement e = new XElement("Feature", new XAttribute("Id", featureId));
            Owner.Container("Features").Add(e);
            FarmFile.Save(Owner);
            feature = new SPFeature(e);
            Add(feature);
            return feature;
        }

        public void Remove(Guid featureId, bool force)
        {
            SPFeature feature = this.FirstOrDefault(f => f.DefinitionId == featureId);
            if (feature == null)
            {
                if (!force) throw new InvalidOperationException("Feature '" + featureId + "' is not activated at this scope.");
                return;
            }
            feature.E.Remove();
            FarmFile.Save(Owner);
            Remove(feature);
        }
    }

    public class SPFeature
    {
        internal readonly XElement E;
        internal SPFeature(XElement e) { E = e; }

        public Guid DefinitionId { get { return new Guid(E.A("Id")); } }
        public SPFeatureDefinition Definition { get { return new SPFeatureDefinitionCollection(E.Document.Root)[DefinitionId]; } }
    }

    public class SPSolutionCollection : List<SPSolution>
    {
        readonly XElement m_farm;
        internal SPSolutionCollection(XElement farm)
            : base(farm.Items("Solutions", "Solution").Select(e => new SPSolution(e))) { m_farm = farm; }

        public SPSolution this[string name]
        {
            get { return this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Adds the solution package at the path to the solution store.</summary>
        public SPSolution Add(string path)
        {
            string name = Path.GetFileName(path);
            if (!File.Exists(path)) throw new FileNotFoundException("Could not find file '" + path + "'.");
            if (this[name] != null) throw new InvalidOperationException("A solution named '" + name + "' already exists in the solution store.");
            XElement e = new XElement("Solution", new XAttribute("Name", name), new XAttribute("Id", Guid.NewGuid()), new XAttribute("Deployed", false));
            m_farm.Container("Solutions").Add(e);
            FarmFile.Save(m_farm);
            SPSolution solution = new SPSolution(e);
            Add(solution);
            return solution;
        }
    }

    /// <summary>A solution of the store; deployment here is done at once, with no timer job.</summary>
    public class SPSolution
    {
        internal readonly XElement E;
        internal SPSolution(XElement e) { E = e; }
        public string Name { get { return E.A("Name"); } }
        public bool Deployed { get { return (bool)E.Attribute("Deployed"); } }
        /// <summary>
        /// Always false in this stub, because Deploy and Retract change the state at once; in
        /// SharePoint it is true while a deployment or retraction timer job is still pending.
        /// </summary>
        public bool JobExists { get { return false; } }

        public void Deploy(DateTime dtDeploy, bool globalInstallWPPackDlls, bool force)
        {
            Deploy(dtDeploy, globalInstallWPPackDlls, new Collection<SPWebApplication>(), force);
        }

        public void Deploy(DateTime dtDeploy, bool globalInstallWPPackDlls, Collection<SPWebApplication> webApplications, bool force)
        {
            // dtDeploy is ignored here; SharePoint runs the deployment job at that time.
            if (Deployed && !force) throw new InvalidOperationException("Solution '" + Name + "' is already deployed.");
            E.RemoveNodes();
            E.SetAttributeValue("Deployed", true);
            E.SetAttributeValue("Gac", globalInstallWPPackDlls);
            foreach (SPWebApplication webApplication in webApplications)
                E.Add(new XElement("WebApplication", new XAttribute("Id", webApplication.Id)));
            FarmFile.Save(E);
        }

        public void Retract(DateTime dtRetract)
        {
            // dtRetract is ignored here; SharePoint runs the retraction job at that time.
            E.RemoveNodes();
            E.SetAttributeValue("Deployed", false);
            FarmFile.Save(E);
        }

        public void Delete()
        {
            if (Deployed) throw new InvalidOperationException("Solution '" + Name + "' is deployed; retract it first.");
            XElement farm = E.Document.Root;
            E.Remove();
            FarmFile.Save(farm);
        }
    }

    public class SPWebService
    {
        readonly XElement E;
        SPWebService(XElement farm) { E = farm; }

        public static SPWebService ContentService
        {
            get { XElement e = FarmFile.Load(); return e == null ? null : new SPWebService(e); }
        }

        public SPFeatureCollection Features { get { return new SPFeatureCollection(E); } }

        public SPWebApplicationCollection WebApplications { get { return new SPWebApplicationCollection(E); } }
    }

    public class SPWebApplicationCollection : List<SPWebApplication>
    {
        internal SPWebApplicationCollection(XElement farm)
            : base(farm.Items("WebApplications", "WebApplication").Select(e => new SPWebApplication(e))) { }
    }

    public class SPWebApplication
    {
        internal readonly XElement E;
        internal SPWebApplication(XElement e) { E = e; }

        public static SPWebApplication Lookup(Uri requestUri)
        {
            XElement farm = FarmFile.Load();
            if (farm == null) return null;
            string root = requestUri.GetLeftPart(UriPartial.Authority);
            XElement e = farm.Items("WebApplications", "WebApplication")
                .FirstOrDefault(w => string.Equals(FarmFile.Root(w.A("Url")), root, StringComparison.OrdinalIgnoreCase));
            return e == null ? null : new SPWebApplication(e);
        }

        public Guid Id { get { return new Guid(E.A("Id")); } }
        public string Name { get { return E.A("Name"); } }
        public string DefaultServerComment { get { return E.A("DefaultServerComment"); } }
        public SPApplicationPool ApplicationPool { get { return new SPApplicationPool { Name = E.A("ApplicationPool") }; } }
        public SPFeatureCollection Features { get { return new SPFeatureCollection(E); } }
        public SPSiteCollection Sites { get { return new SPSiteCollection(E); } }
        public SPAlternateUrlCollection AlternateUrls { get { return new SPAlternateUrlCollection { Url = E.A("Url") }; } }

        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get
            {
                string path = Path.Combine(Path.GetDirectoryName(FarmFile.FilePath(E)), E.A("IisPath"));
                // Only the Default zone is ever present in this stub; in SharePoint the dictionary
                // holds one entry for each zone the web application is extended to.
                return new Dictionary<SPUrlZone, SPIisSettings> { { SPUrlZone.Default, new SPIisSettings { Path = new DirectoryInfo(path) } } };
            }
        }

        public Uri GetResponseUri(SPUrlZone zone)
        {
            // The zone is ignored and the single stored Url is always returned; SharePoint returns
            // the URL mapped to the given zone.
            return new Uri(E.A("Url"));
        }
    }

    public class SPAdministrationWebApplication : SPWebApplication
    {
        SPAdministrationWebApplication(XElement e) : base(e) { }

        public static SPAdministrationWebApplication Local
        {
            get { XElement e = FarmFile.Load(); return e == null ? null : new SPAdministrationWebApplication(e.Element("CentralAdministration")); }
        }
    }

    public class SPApplicationPool
    {
        public string Name { get; internal set; }
    }

    public class SPIisSettings
    {
        public DirectoryInfo Path { get; internal set; }
    }

    public class SPAlternateUrlCollection
    {
        internal string Url;
        /// <summary>
        /// The zone is ignored here as well, so every zone gives the web application's one stored
        /// Url.
        /// </summary>
        public SPAlternateUrl GetResponseUrl(SPUrlZone zone) { return new SPAlternateUrl { IncomingUrl = Url }; }
    }

    public class SPAlternateUrl
    {
        public string IncomingUrl { get; internal set; }
    }
}

// Stand-in for the SharePoint (WSS 3.0) server object model, namespaces Microsoft.SharePoint and
// Microsoft.SharePoint.Utilities: site collections, webs, lists, fields, content types and event
// receivers of the farm file (see Farm.cs). Only the members that SPVisualDev calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPSiteCollection : List<SPSite>
    {
        internal SPSiteCollection(XElement webApplication)
            : base(webApplication.Elements("Site").Select(e => new SPSite(e, e.A("Url")))) { }
    }

    public class SPSite : IDisposable
    {
        internal readonly XElement E;
        readonly string m_path;

        internal SPSite(XElement e, string path) { E = e; m_path = path; }

        /// <summary>Opens the site collection that holds the URL; OpenWeb opens the web that holds it.</summary>
        public SPSite(string requestUrl)
        {
            Uri uri = new Uri(requestUrl);
            SPWebApplication app = SPWebApplication.Lookup(uri);
            m_path = uri.AbsolutePath.Length > 1 ? uri.AbsolutePath.TrimEnd('/') : "/";
            if (app != null)
                E = app.E.Elements("Site").Where(s => FarmFile.Under(m_path, s.A("Url")))
                    .OrderByDescending(s => s.A("Url").Length).FirstOrDefault();
            if (E == null) throw new FileNotFoundException("The site " + requestUrl + " could not be found in the Web application.");
        }

        internal string Root { get { return FarmFile.Root(E.Parent.A("Url")); } }

        public string Url { get { return FarmFile.Full(Root, E.A("Url")); } }
        public SPWeb RootWeb { get { return new SPWeb(this, E.Element("Web")); } }
        public SPFeatureCollection Features { get { return new SPFeatureCollection(E); } }
        public SPWebApplication WebApplication { get { return new SPWebApplication(E.Parent); } }

        public SPWeb OpenWeb()
        {
            XElement web = E.Element("Web"), sub;
            while ((sub = web.Elements("Web").FirstOrDefault(w => FarmFile.Under(m_path, w.A("Url")))) != null) web = sub;
            return new SPWeb(this, web);
        }

        public string MakeFullUrl(string strUrl)
        {
            return Root + strUrl;
        }

        /// <summary>
        /// Empty in this stub; in SharePoint, Dispose releases the unmanaged resources that the
        /// site collection object holds.
        /// </summary>
        public void Dispose() { }
    }

    public class SPWebCollection : List<SPWeb>
    {
        internal SPWebCollection(SPWeb parent) : base(parent.E.Elements("Web").Select(e => new SPWeb(parent.Site, e))) { }
    }

    public class SPWeb : IDisposable
    {
        internal readonly XElement E;
        internal SPWeb(SPSite site, XElement e) { Site = site; E = e; }

        public SPSite Site { get; private set; }
        public string Title { get { return E.A("Title"); } }
        public string Url { get { return FarmFile.Full(Site.Root, E.A("Url")); } }
        public SPWebCollection Webs { get { return new SPWebCollection(this); } }
        public SPListCollection Lists { get { return new SPListCollection(this); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(E.Items("Fields", "Field"), this, null); } }
        public SPContentTypeCollection ContentTypes { get { return new SPContentTypeCollection(this, null); } }
        public SPFeatureCollection Features { get { return new SPFeatureCollection(E); } }

        /// <summary>This web and the webs above it, nearest first.</summary>
        internal IEnumerable<XElement> Chain { get { return E.AncestorsAndSelf("Web"); } }

        public SPList GetList(string strUrl)
        {
            string path = new Uri(strUrl).AbsolutePath.TrimEnd('/');
            SPList list = Lists.FirstOrDefault(l => FarmFile.Under(path, l.RootFolder.ServerRelativeUrl));
            if (list == null) throw new FileNotFoundException("List '" + strUrl + "' does not exist.");
            return list;
        }

        /// <summary>
        /// Empty in this stub; in SharePoint, Dispose releases the unmanaged resources that the web
        /// object holds.
        /// </summary>
        public void Dispose() { }
    }

    public class SPListCollection : List<SPList>
    {
        internal SPListCollection(SPWeb web) : base(web.E.Elements("List").Select(e => new SPList(web, e))) { Web = web; }

        public SPWeb Web { get; private set; }
    }

    public class SPList
    {
        internal readonly XElement E;
        internal SPList(SPWeb web, XElement e) { ParentWeb = web; E = e; }

        public SPWeb ParentWeb { get; private set; }
        public Guid ID { get { return new Guid(E.A("ID")); } }
        public string Title { get { return E.A("Title"); } }
        public SPFolder RootFolder { get { return new SPFolder { ServerRelativeUrl = E.A("Url") }; } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(E.Items("Fields", "Field"), ParentWeb, this); } }
        public SPContentTypeCollection ContentTypes { get { return new SPContentTypeCollection(ParentWeb, this); } }
        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(E); } }
    }

    public class SPFolder
    {
        public string ServerRelativeUrl { get; internal set; }
    }

    public class SPFieldCollection : List<SPField>
    {
        internal SPFieldCollection(IEnumerable<XElement> fields, SPWeb web, SPList list)
            : base(fields.Select(e => new SPField(e)))
        {
            Web = web;
            List = list;
        }

        public SPWeb Web { get; private set; }
        public SPList List { get; private set; }

        public SPField this[string strDisplayName]
        {
            get
            {
                SPField field = this.FirstOrDefault(f => f.Title == strDisplayName);
                if (field == null) throw new ArgumentException("Value does not fall within the expected range.");
                return field;
            }
        }
    }

    public class SPField
    {
        readonly XElement E;
        internal SPField(XElement e) { E = e; }

        public Guid Id { get { return new Guid(E.A("ID")); } }
        public string InternalName { get { return E.A("Name"); } }
        public string Title { get { return E.A("DisplayName"); } }
        public string SchemaXml { get { return E.ToString(SaveOptions.DisableFormatting); } }
    }

    public class SPContentTypeCollection : List<SPContentType>
    {
        internal SPContentTypeCollection(SPWeb web, SPList list)
            : base(((XElement)list?.E ?? web.E).Items("ContentTypes", "ContentType").Select(e => new SPContentType(e, web, list))) { }

        public SPContentType this[string name]
        {
            get { return this.FirstOrDefault(c => c.Name == name); }
        }
    }

    public struct SPContentTypeId
    {
        readonly string m_id;
        public SPContentTypeId(string id) { m_id = id; }

        /// <summary>"0x0101" has parent "0x01"; an id ending in "00" and a GUID drops both; "0x" is its own parent.</summary>
        public SPContentTypeId Parent
        {
            get
            {
                int n = m_id.Length;
                if (n >= 36 && m_id.Substring(n - 34, 2) == "00") return new SPContentTypeId(m_id.Substring(0, n - 34));
                return new SPContentTypeId(n > 2 ? m_id.Substring(0, n - 2) : m_id);
            }
        }

        public override string ToString() { return m_id; }
        public override bool Equals(object obj) { return obj is SPContentTypeId && this == (SPContentTypeId)obj; }
        public override int GetHashCode() { return (m_id ?? "").ToUpperInvariant().GetHashCode(); }
        public static bool operator ==(SPContentTypeId a, SPContentTypeId b) { return string.Equals(a.m_id, b.m_id, StringComparison.OrdinalIgnoreCase); }
        public static bool operator !=(SPContentTypeId a, SPContentTypeId b) { return !(a == b); }
    }

    public class SPContentType
    {
        readonly XElement E;
        readonly SPWeb m_web;
        readonly SPList m_list;
        internal SPContentType(XElement e, SPWeb web, SPList list) { E = e; m_web = web; m_list = list; }

        public SPContentTypeId Id { get { return new SPContentTypeId(E.A("ID")); } }
        public string Name { get { return E.A("Name"); } }
        public string Description { get { return E.A("Description"); } }
        public string Group { get { return E.A("Group"); } }

        /// <summary>Found among the list's content types, then those of this web and the webs above it.</summary>
        public SPContentType Parent
        {
            get
            {
                SPContentTypeId id = Id.Parent;
                if (id == Id) return this;
                if (m_list != null)
                {
                    SPContentType own = m_list.ContentTypes.FirstOrDefault(c => c.Id == id);
                    if (own != null) return own;
                }
                foreach (XElement web in m_web.Chain)
                {
                    SPContentType found = new SPWeb(m_web.Site, web).ContentTypes.FirstOrDefault(c => c.Id == id);
                    if (found != null) return found;
                }
                return null;
            }
        }

        IEnumerable<XElement> AvailableFields
        {
            get
            {
                if (m_list != null) return m_list.E.Items("Fields", "Field");
                return m_web.Chain.SelectMany(w => w.Items("Fields", "Field"));
            }
        }

        XElement Resolve(XElement fieldRef)
        {
            return AvailableFields.FirstOrDefault(f => new Guid(f.A("ID")) == new Guid(fieldRef.A("ID")));
        }

        public SPFieldCollection Fields
        {
            get { return new SPFieldCollection(E.Items("FieldRefs", "FieldRef").Select(Resolve).Where(f => f != null), m_web, m_list); }
        }

        public SPFieldLinkCollection FieldLinks
        {
            get
            {
                SPFieldLinkCollection links = new SPFieldLinkCollection();
                foreach (XElement r in E.Items("FieldRefs", "FieldRef"))
                {
                    XElement field = Resolve(r);
                    links.Add(new SPFieldLink { DisplayName = field != null ? field.A("DisplayName") : r.A("Name") });
                }
                return links;
            }
        }

        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(E); } }
    }

    public class SPFieldLinkCollection : List<SPFieldLink> { }

    public class SPFieldLink
    {
        public string DisplayName { get; internal set; }
    }

    public enum SPEventReceiverType
    {
        ItemAdding = 1, ItemUpdating = 2, ItemDeleting = 3, ItemCheckingIn = 4, ItemCheckingOut = 5,
        ItemUncheckingOut = 6, ItemAttachmentAdding = 7, ItemAttachmentDeleting = 8, ItemFileMoving = 9,
        FieldAdding = 101, FieldUpdating = 102, FieldDeleting = 103,
        ItemAdded = 10001, ItemUpdated = 10002, ItemDeleted = 10003, ItemCheckedIn = 10004, ItemCheckedOut = 10005,
        ItemUncheckedOut = 10006, ItemAttachmentAdded = 10007, ItemAttachmentDeleted = 10008, ItemFileMoved = 10009,
        ItemFileConverted = 10010, FieldAdded = 10101, FieldUpdated = 10102, FieldDeleted = 10103
    }

    public class SPEventReceiverDefinitionCollection : List<SPEventReceiverDefinition>
    {
        internal SPEventReceiverDefinitionCollection(XElement owner)
            : base(owner.Items("EventReceivers", "Receiver").Select(e => new SPEventReceiverDefinition(e))) { }
    }

    public class SPEventReceiverDefinition
    {
        readonly XElement E;
        internal SPEventReceiverDefinition(XElement e) { E = e; }

        public SPEventReceiverType Type { get { return (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), E.A("Type")); } }
        public string Class { get { return E.A("Class"); } }
        public string Assembly { get { return E.A("Assembly"); } }
    }

    public enum SPFieldType
    {
        Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Computed,
        Threading, Guid, MultiChoice, GridChoice, Calculated, File, Attachments, User, Recurrence, CrossProjectLink,
        ModStat, Error, ContentTypeId, PageSeparator, ThreadIndex, WorkflowStatus, AllDayEvent, WorkflowEventType
    }

    /// <summary>Base of item event receivers; the add-in reads its name, receiver classes override its events.</summary>
    public class SPItemEventReceiver
    {
        public virtual void ItemAdding(SPItemEventProperties properties) { }
        public virtual void ItemAdded(SPItemEventProperties properties) { }
    }

    public class SPItemEventProperties { }

    /// <summary>Base of list event receivers; the add-in reads its name, receiver classes override its events.</summary>
    public class SPListEventReceiver
    {
        public virtual void FieldAdded(SPListEventProperties properties) { }
    }

    public class SPListEventProperties { }

    public class SPElementDefinitionCollection : List<SPElementDefinition> { }

    public class SPElementDefinition
    {
        internal SPElementDefinition(XmlNode node) { XmlDefinition = node; }

        public string ElementType { get { return XmlDefinition.LocalName; } }
        public XmlNode XmlDefinition { get; private set; }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        public static string UrlEncode(string urlToEncode)
        {
            return Uri.EscapeDataString(urlToEncode);
        }
    }
}

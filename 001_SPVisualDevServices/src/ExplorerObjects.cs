/*
 * Wraps SharePoint web applications, site collections, webs, lists and content types as
 * serializable data-contract nodes of an explorer tree. Each node keeps only strings and browse
 * links, and reopens the live SharePoint object from its stored URL whenever a caller asks for its
 * children or properties. A caller first reads a node's group names from GetSubGroups, then passes
 * one of those names back to GetChildren. GetChildren builds the next level through the static
 * CreateCollection factory of the child class. GetProperties returns either the live object, left
 * open for the caller, or the result of Common.GetPropertiesFromObject, after which any objects it
 * opened are disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace SPVisualDev.Services
{
    #region ExWebApplication class...

    /// <summary>
    /// Root-level node for one web application. Its default-zone URL is the key used to look the
    /// web application up again, and it also carries links to its Central Administration page and
    /// its root site.
    /// </summary>
    [DataContract()]
    public class ExWebApplication : IExplorerObjectContainer, IExplorerUrlContainer
    {
        #region Private members

        private string _title;
        private string _url;
        /// <summary>
        /// Maps a link label to an absolute URL. Only CreateCollection fills it, so a node built
        /// any other way keeps it null until a caller sets it.
        /// </summary>
        private Dictionary<string, Uri> _browseToURLs;
        #endregion

        #region IExplorerObjectContainer Members

        [DataMember()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [DataMember()]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// The getter always returns true and the setter discards its value, so a deserialized
        /// false never sticks; every class here repeats this pattern.
        /// </summary>
        [DataMember()]
        public bool CanHaveChildren
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// The two names returned here are the only values GetChildren acts on, and they are
        /// compared by exact, case-sensitive string equality.
        /// </summary>
        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Web application features");
            subGroup.Add("Sites");
            return subGroup;
        }

        /// <summary>
        /// Any other group name returns the empty list created first. The web application is looked
        /// up before the group check, though only the Sites branch reads it.
        /// </summary>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            SPWebApplication webapp = SPWebApplication.Lookup(new Uri(this.Url));

            if (SubGroup == "Web application features")
            {
                // Features are listed by scope name and URL through ExFeaturesCollection, not read
                // from the looked-up object.
                children = ExFeaturesCollection.CreateCollection("WebApplication", this.Url);
            }
            else if (SubGroup == "Sites")
            {
                children = ExSite.CreateCollection(webapp.Sites);
            }
            return children;
        }

        /// <summary>
        /// With UseSPObjectModel true the live SPWebApplication is returned; otherwise that object
        /// goes to Common.GetPropertiesFromObject and its result is returned. Nothing is disposed
        /// in either case.
        /// </summary>
        public object GetProperties(bool UseSPObjectModel)
        {
            SPWebApplication web = SPWebApplication.Lookup(new Uri(this.Url));
            if (UseSPObjectModel)
            {
                return web;
            }
            else
            {
                return Common.GetPropertiesFromObject(web);
            }
        }

        [DataMember()]
        public Dictionary<string, Uri> BrowseToURLs
        {
            get { return _browseToURLs; }
            set { _browseToURLs = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Builds one node per web application in the collection. All nodes share one Central
        /// Administration base URL, which is computed once before the loop.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateCollection(SPWebApplicationCollection collection)
        {
            string adminURL = SPAdministrationWebApplication.Local.GetResponseUri(SPUrlZone.Default).ToString();
            // A trailing slash is cut because the appended path starts with its own slash, so the
            // join gets exactly one.
            if (adminURL.EndsWith("/")) adminURL = adminURL.Substring(0, adminURL.Length - 1);
            adminURL += "/_admin/applications.aspx?WebApplicationId=";

            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            foreach (SPWebApplication webapp in collection)
            {
                ExWebApplication feature = new ExWebApplication();
                // When Name is null or empty, DefaultServerComment is shown instead.
                feature.Title = String.IsNullOrEmpty(webapp.Name) ? webapp.DefaultServerComment : webapp.Name;
                // The default-zone incoming URL becomes the node's Url, which GetChildren and
                // GetProperties later pass to SPWebApplication.Lookup.
                feature.Url = webapp.AlternateUrls.GetResponseUrl(SPUrlZone.Default).IncomingUrl;
                feature.BrowseToURLs = new Dictionary<string, Uri>();
                // The GUID is written in "D" format, as 32 hex digits in hyphen-separated groups,
                // then URL-encoded as the WebApplicationId query value.
                feature.BrowseToURLs.Add("More info", new Uri(adminURL + SPEncode.UrlEncode(webapp.Id.ToString("D"))));
                // The keys are fixed and distinct for each node, so Dictionary.Add never meets a
                // duplicate here.
                feature.BrowseToURLs.Add("Root site", new Uri(feature.Url));
                children.Add(feature);
            }

            return children;
        }

        #endregion
    }

    #endregion

    #region ExSite class...

    /// <summary>
    /// Node for one site collection, identified by its URL. Every call that needs SharePoint data
    /// opens a new SPSite from that URL.
    /// </summary>
    [DataContract()]
    public class ExSite : IExplorerObjectContainer, IExplorerUrlContainer
    {
        #region Private members

        private string _title;
        private string _url;
        private Dictionary<string, Uri> _browseToURLs;
        private string _moreInfoURL;

        #endregion

        #region IExplorerObjectContainer Members

        [DataMember()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [DataMember()]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        [DataMember()]
        public bool CanHaveChildren
        {
            get { return true; }
            set { }
        }

        [DataMember()]
        public string MoreInfoURL
        {
            get { return _moreInfoURL; }
            set { _moreInfoURL = value; }
        }

        /// <summary>
        /// These five names are the values GetChildren acts on; any other name yields an empty
        /// list.
        /// </summary>
        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Site features");
            subGroup.Add("Webs");
            subGroup.Add("Lists");
            subGroup.Add("Fields");
            subGroup.Add("Content types");
            return subGroup;
        }

        /// <summary>
        /// The features group needs only the URL, so the root web is opened only for the other four
        /// groups. Both the web and the site are disposed before the list is returned, so each
        /// child holds only copied strings.
        /// </summary>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            using (SPSite site = new SPSite(this.Url))
            {
                if (SubGroup == "Site features")
                {
                    children = ExFeaturesCollection.CreateCollection("Site", this.Url);
                }
                else
                {
                    using (SPWeb web = site.RootWeb)
                    {
                        if (SubGroup == "Webs")
                        {
                            // The root web is added as its own node, with " (root web)" after its
                            // title and ahead of its subwebs, because web.Webs lists only the
                            // root's children.
                            ExWeb rootweb = new ExWeb();
                            rootweb.Title = web.Title + " (root web)";
                            rootweb.Url = web.Url;
                            rootweb.BrowseToURLs = new Dictionary<string, Uri>();
                            rootweb.BrowseToURLs.Add("Home page", new Uri(rootweb.Url));
                            rootweb.BrowseToURLs.Add("Settings", new Uri(rootweb.Url + "/_layouts/settings.aspx"));
                            rootweb.BrowseToURLs.Add("Users", new Uri(rootweb.Url + "/_layouts/User.aspx"));
                            children.Add(rootweb);

                            // Subwebs follow the root entry; ExWeb.CreateCollection disposes each
                            // subweb once it has read it.
                            children.AddRange(ExWeb.CreateCollection(web.Webs));
                        }
                        else if (SubGroup == "Lists")
                        {
                            children = ExList.CreateCollection(web.Lists);
                        }
                        else if (SubGroup == "Content types")
                        {
                            // The root web is passed as parent, so each content-type node records
                            // ExWeb as its parent type and the web URL as ParentUrl.
                            children = ExContentType.CreateCollection(web.ContentTypes, web);
                        }
                        else if (SubGroup == "Fields")
                        {
                            children = ExField.CreateCollection(web.Fields);
                        }
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// A live object is handed to the caller open, and the caller disposes it; only the site
        /// read for the properties is disposed here.
        /// </summary>
        public object GetProperties(bool UseSPObjectModel)
        {
            SPSite site = new SPSite(this.Url);
            // A using statement whose resource is null makes no Dispose call. That lets one block
            // keep the site alive in the live case and dispose it in the other.
            using (UseSPObjectModel ? null : site)
            {
                if (UseSPObjectModel)
                {
                    return site;
                }
                else
                {
                    return Common.GetPropertiesFromObject(site);
                }
            }
        }

        [DataMember()]
        public Dictionary<string, Uri> BrowseToURLs
        {
            get { return _browseToURLs; }
            set { _browseToURLs = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Each site enumerated from the collection is a new SPSite, so the finally block disposes
        /// it once its node is built, even when reading it throws. Such an exception still leaves
        /// the method, and no list is returned.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateCollection(SPSiteCollection collection)
        {
            string adminURL = SPAdministrationWebApplication.Local.GetResponseUri(SPUrlZone.Default).ToString();
            if (adminURL.EndsWith("/")) adminURL = adminURL.Substring(0, adminURL.Length - 1);
            adminURL += "/_admin/SiteCollections.aspx?WebApplicationId=";

            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            foreach (SPSite site in collection)
            {
                try
                {
                    ExSite feature = new ExSite();
                    // The title comes from the root web and is read while the site is still open.
                    feature.Title = site.RootWeb.Title;
                    feature.Url = site.Url;
                    feature.BrowseToURLs = new Dictionary<string, Uri>();
                    feature.BrowseToURLs.Add("Home page", new Uri(feature.Url));
                    feature.BrowseToURLs.Add("Settings", new Uri(feature.Url + "/_layouts/settings.aspx"));
                    feature.BrowseToURLs.Add("Users", new Uri(feature.Url + "/_layouts/User.aspx"));
                    // This link opens the site-collection page of the owning web application,
                    // which is selected by its GUID in "D" format.
                    feature.BrowseToURLs.Add("Administration", new Uri(adminURL + site.WebApplication.Id.ToString("D")));
                    children.Add(feature);
                }
                finally
                {
                    site.Dispose();
                }
            }

            return children;
        }

        #endregion
    }

    #endregion

    #region ExWeb class...

    /// <summary>
    /// Node for a single web. Its Url is the web's absolute URL, from which a new SPSite and
    /// OpenWeb reopen that same web.
    /// </summary>
    [DataContract()]
    public class ExWeb : IExplorerObjectContainer, IExplorerUrlContainer
    {
        #region Private members

        private string _title;
        private string _url;
        private Dictionary<string, Uri> _browseToURLs;
        #endregion

        #region IExplorerObjectContainer Members

        [DataMember()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [DataMember()]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        [DataMember()]
        public bool CanHaveChildren
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// "Fields" is not offered here although GetChildren handles it, so that branch runs only
        /// when a caller passes the name itself.
        /// </summary>
        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Web features");
            subGroup.Add("Webs");
            subGroup.Add("Lists");
            subGroup.Add("Content types");
            return subGroup;
        }

        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            using (SPSite site = new SPSite(this.Url))
            {
                // OpenWeb with no arguments opens the web addressed by the URL given to the SPSite
                // constructor, which is this node's own web rather than the root web.
                using (SPWeb web = site.OpenWeb())
                {
                    if (SubGroup == "Web features")
                    {
                        children = ExFeaturesCollection.CreateCollection("Web", this.Url);
                    }
                    else if (SubGroup == "Webs")
                    {
                        // Only direct subwebs are returned; each deeper level comes from calling
                        // GetChildren on a child node.
                        children = ExWeb.CreateCollection(web.Webs);
                    }
                    else if (SubGroup == "Lists")
                    {
                        children = ExList.CreateCollection(web.Lists);
                    }
                    else if (SubGroup == "Content types")
                    {
                        // Passing the web as parent makes each content-type node look itself up
                        // again, by name, in this web's ContentTypes.
                        children = ExContentType.CreateCollection(web.ContentTypes, web);
                    }
                    else if (SubGroup == "Fields")
                    {
                        children = ExField.CreateCollection(web.Fields);
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// A live web is handed to the caller with its site open, and the caller disposes both.
        /// </summary>
        public object GetProperties(bool UseSPObjectModel)
        {
            SPSite site = new SPSite(this.Url);
            // Both objects follow the null-using pattern. When UseSPObjectModel is true, neither
            // is disposed. Otherwise the inner using closes first, so the web is disposed before
            // the site.
            using (UseSPObjectModel ? null : site)
            {
                SPWeb web = site.OpenWeb();
                using (UseSPObjectModel ? null : web)
                {
                    if (UseSPObjectModel)
                    {
                        return web;
                    }
                    else
                    {
                        return Common.GetPropertiesFromObject(web);
                    }
                }
            }
        }

        [DataMember()]
        public Dictionary<string, Uri> BrowseToURLs
        {
            get { return _browseToURLs; }
            set { _browseToURLs = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Each SPWeb enumerated from the collection is opened separately, so it is disposed in the
        /// finally block once its title and URL have been copied.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateCollection(SPWebCollection collection)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            foreach (SPWeb web in collection)
            {
                try
                {
                    ExWeb feature = new ExWeb();
                    feature.Title = web.Title;
                    feature.Url = web.Url;
                    feature.BrowseToURLs = new Dictionary<string, Uri>();
                    feature.BrowseToURLs.Add("Home page", new Uri(feature.Url));
                    feature.BrowseToURLs.Add("Settings", new Uri(feature.Url + "/_layouts/settings.aspx"));
                    feature.BrowseToURLs.Add("Users", new Uri(feature.Url + "/_layouts/User.aspx"));
                    children.Add(feature);
                }
                finally
                {
                    web.Dispose();
                }
            }
            return children;
        }

        #endregion
    }

    #endregion

    #region ExList class...

    /// <summary>
    /// Node for one list. Its Url is the full URL of the list's root folder, which serves both to
    /// open the containing web and to find the list inside it.
    /// </summary>
    [DataContract()]
    public class ExList : IExplorerObjectContainer, IExplorerUrlContainer
    {
        #region Private members

        private string _title;
        private string _url;
        private Dictionary<string, Uri> _browseToURLs;
        #endregion

        #region IExplorerObjectContainer Members

        [DataMember()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [DataMember()]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        [DataMember()]
        public bool CanHaveChildren
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// "Items" is listed, but GetChildren throws NotSupportedException for it, so a caller must
        /// expect that exception for this group.
        /// </summary>
        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Items");
            subGroup.Add("Event receivers");
            subGroup.Add("Content types");
            subGroup.Add("Fields");
            return subGroup;
        }

        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            using (SPSite site = new SPSite(this.Url))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    // GetList resolves the list from its root-folder URL. It runs before the group
                    // check, for every group name.
                    SPList list = web.GetList(this.Url);
                    if (SubGroup == "Items")
                    {
                        throw new NotSupportedException();
                    }
                    else if (SubGroup == "Content types")
                    {
                        // The list is passed as parent, so its content-type nodes record ExList
                        // and the list URL, and are later found again in this list's ContentTypes.
                        children = ExContentType.CreateCollection(list.ContentTypes, list);
                    }
                    else if (SubGroup == "Fields")
                    {
                        children = ExField.CreateCollection(list.Fields);
                    }
                    else if (SubGroup == "Event receivers")
                    {
                        children = ExEventReceiver.CreateCollection(list.EventReceivers);
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// A live list is handed to the caller with its web and site open, and the caller disposes
        /// them.
        /// </summary>
        public object GetProperties(bool UseSPObjectModel)
        {
            SPSite site = new SPSite(this.Url);
            using (UseSPObjectModel ? null : site)
            {
                SPWeb web = site.OpenWeb();
                using (UseSPObjectModel ? null : web)
                {
                    // The list is resolved the same way as in GetChildren. When it is returned
                    // live, it relies on the web and site that the null-using pattern leaves open.
                    SPList list = web.GetList(this.Url);
                    if (UseSPObjectModel)
                    {
                        return list;
                    }
                    else
                    {
                        return Common.GetPropertiesFromObject(list);
                    }
                }
            }
        }

        [DataMember()]
        public Dictionary<string, Uri> BrowseToURLs
        {
            get { return _browseToURLs; }
            set { _browseToURLs = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Builds one node per list, taking the web and site from the collection itself so that
        /// each URL is absolute.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateCollection(SPListCollection collection)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            foreach (SPList list in collection)
            {
                ExList feature = new ExList();
                feature.Title = list.Title;
                // MakeFullUrl puts the site's scheme and host in front of the server-relative
                // root-folder path. The result is the value GetChildren later hands to SPSite and
                // GetList.
                feature.Url = collection.Web.Site.MakeFullUrl(list.RootFolder.ServerRelativeUrl);
                feature.BrowseToURLs = new Dictionary<string, Uri>();
                feature.BrowseToURLs.Add("Browse to", new Uri(feature.Url));
                // The list settings page lies under the list's web; the list ID is URL-encoded
                // for its List query parameter.
                feature.BrowseToURLs.Add("Settings", new Uri(collection.Web.Url + "/_layouts/listedit.aspx?List=" + SPEncode.UrlEncode(list.ID.ToString())));
                children.Add(feature);
            }
            return children;
        }

        #endregion
    }

    #endregion

    #region ExContentType class...

    /// <summary>
    /// Node for a content type in a web or a list. It holds no URL of its own, only the parent's
    /// URL and a parent type name that say where to find it again by name.
    /// </summary>
    [DataContract()]
    public class ExContentType : IExplorerObjectContainer
    {
        #region Private members
        /// <summary>
        /// Holds typeof(ExWeb).Name or typeof(ExList).Name as set by CreateCollection; GetChildren
        /// branches on this text.
        /// </summary>
        private string _parentobjectType;
        /// <summary>
        /// For a web parent this is the web URL; for a list parent it is the full URL of the list's
        /// root folder.
        /// </summary>
        private string _parentUrl;
        private string _title;
        private string _id;
        private Dictionary<string, Uri> _browseToURLs;
        #endregion

        #region IExplorerObjectContainer Members

        [DataMember()]
        public string ParentObjectType
        {
            get { return _parentobjectType; }
            set { _parentobjectType = value; }
        }

        [DataMember()]
        public string ParentUrl
        {
            get { return _parentUrl; }
            set { _parentUrl = value; }
        }

        [DataMember()]
        public bool CanHaveChildren
        {
            get { return true; }
            set { }
        }

        [DataMember()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// CreateCollection sets this from the content type's ID, but the lookups in GetChildren
        /// and GetProperties use Title instead.
        /// </summary>
        [DataMember()]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Fields");
            subGroup.Add("Event receivers");
            return subGroup;
        }

        /// <summary>
        /// The content type is found again under its parent before any group is checked. An
        /// unrecognised parent type therefore throws NotSupportedException even when the group name
        /// is unknown.
        /// </summary>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            using (SPSite site = new SPSite(this.ParentUrl))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    SPContentType contentType;
                    if (this.ParentObjectType == typeof(ExWeb).Name)
                    {
                        // The collection indexer is given the name stored in Title, so the lookup
                        // goes by name, not by ID.
                        contentType = web.ContentTypes[Title];
                    }
                    else if (this.ParentObjectType == typeof(ExList).Name)
                    {
                        SPList list = web.GetList(this.ParentUrl);
                        contentType = list.ContentTypes[Title];
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }

                    if (SubGroup == "Fields")
                    {
                        // Field nodes are built from the content type's field links. Only the
                        // display name and the parent URL are set on each ExField here.
                        foreach (SPFieldLink fieldlink in contentType.FieldLinks)
                        {
                            ExField field = new ExField();
                            field.Title = fieldlink.DisplayName;
                            field.ParentUrl = this.ParentUrl;
                            children.Add(field);
                        }
                    }
                    else if (SubGroup == "Event receivers")
                    {
                        // The receivers come from the content type itself, so they are the ones
                        // bound to it rather than to its web or list.
                        children = ExEventReceiver.CreateCollection(contentType.EventReceivers);
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// A live content type is handed to the caller with its web and site open, and the caller
        /// disposes them.
        /// </summary>
        public object GetProperties(bool UseSPObjectModel)
        {
            SPSite site = new SPSite(this.ParentUrl);
            using (UseSPObjectModel ? null : site)
            {
                SPWeb web = site.OpenWeb();
                using (UseSPObjectModel ? null : web)
                {
                    SPContentType contentType;

                    // Here the parent is chosen by URL, not by ParentObjectType. A
                    // case-insensitive match with the opened web's URL means a web-level content
                    // type, and any other URL is treated as a list URL.
                    if (String.Compare(web.Url, this.ParentUrl, true) == 0)
                    {
                        contentType = web.ContentTypes[Title];
                    }
                    else
                    {
                        SPList list = web.GetList(this.ParentUrl);
                        contentType = list.ContentTypes[Title];
                    }


                    // When returned live, the content type keeps its web and site open through the
                    // same null-using pattern.
                    if (UseSPObjectModel)
                    {
                        return contentType;
                    }
                    else
                    {
                        return Common.GetPropertiesFromObject(contentType);
                    }
                }
            }
        }

        [DataMember()]
        public Dictionary<string, Uri> BrowseToURLs
        {
            get { return _browseToURLs; }
            set { _browseToURLs = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Parent decides how each node records where it lives. An SPList or an SPWeb sets the
        /// parent type, the parent URL and a "Browse to" link; any other object leaves those unset,
        /// and the node is still added.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateCollection(SPContentTypeCollection collection, object Parent)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            foreach (SPContentType contentType in collection)
            {
                ExContentType feature = new ExContentType();
                feature.Title = contentType.Name;
                feature.ID = contentType.Id.ToString();
                feature.BrowseToURLs = new Dictionary<string, Uri>();
                if (Parent is SPList)
                {
                    SPList list = Parent as SPList;
                    feature.ParentObjectType = typeof(ExList).Name;
                    // This uses the same root-folder URL form as ExList.Url, so GetChildren and
                    // GetProperties can reopen the list with GetList.
                    feature.ParentUrl = list.ParentWeb.Site.MakeFullUrl(list.RootFolder.ServerRelativeUrl);
                    // The management page is addressed under the list's web, with the list GUID
                    // and the content type ID both URL-encoded as query values.
                    feature.BrowseToURLs.Add("Browse to", new Uri(
                        list.ParentWeb.Url +
                        "/_layouts/ManageContentType.aspx?List=" + SPEncode.UrlEncode(list.ID.ToString()) +
                        "&ctype=" + SPEncode.UrlEncode(contentType.Id.ToString())));
                }
                else if (Parent is SPWeb)
                {
                    SPWeb web = Parent as SPWeb;
                    feature.ParentObjectType = typeof(ExWeb).Name;
                    // web.Url is stored unchanged, so GetProperties later finds it equal to the
                    // reopened web's URL and takes the web branch.
                    feature.ParentUrl = web.Url;
                    feature.BrowseToURLs.Add("Browse to", new Uri(web.Url +
                        "/_layouts/ManageContentType.aspx?ctype=" + SPEncode.UrlEncode(contentType.Id.ToString())));
                }

                children.Add(feature);
            }
            return children;
        }

        #endregion
    }

    #endregion
}

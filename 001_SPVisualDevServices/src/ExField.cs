using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Runtime.Serialization;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Represents an Field Definition in the Data Store
    /// </summary>
    [DataContract]
    public class ExField : IExplorerObjectContainer 
    {
        /// <summary>
        /// Gets or sets The Url of the parent of this item..
        /// </summary>
        /// <value>The parent URL.</value>
        [DataMember]
        public string ParentUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can have children.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can have children; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool CanHaveChildren { get { return false; } set{} }

        /// <summary>
        /// Gets or sets The name that will be used for displaying nodes in treeviews.
        /// </summary>
        /// <value>The title.</value>
        [DataMember]
        public string Title { get; set; }
        
        /// <summary>
        /// Gets the sub groups.
        /// </summary>
        /// <returns></returns>
        public List<string> GetSubGroups() 
        {
            return null;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="SubGroup">The sub group.</param>
        /// <returns></returns>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            return null;
        }

        /// <summary>
        /// Gets or sets The browse to ur ls.
        /// </summary>
        /// <value>The browse to ur ls.</value>
        [DataMember]
        public Dictionary<string, Uri> BrowseToURLs { get; set; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        public object GetProperties(bool UseSPObjectModel)
        {
            // Each call opens its own site and web. They are disposed on leaving, except when
            // UseSPObjectModel is true: the returned SPField is handed over with its web and site
            // open, and the caller disposes them.
            SPSite _Site = new SPSite(this.ParentUrl);
            using (UseSPObjectModel ? null : _Site)
            {
                SPWeb _Web = _Site.OpenWeb();
                using (UseSPObjectModel ? null : _Web)
                {
                    // The field is looked up again by its display title, so the node carries no
                    // reference to the live object, only the title and parent URL that were
                    // serialized. A parent URL other than the web's own is a list root folder.
                    SPField _Field = String.Compare(_Web.Url, this.ParentUrl, true) == 0 ? _Web.Fields[this.Title] : _Web.GetList(this.ParentUrl).Fields[this.Title];
                    if (!UseSPObjectModel)
                        return Common.GetPropertiesFromObject(_Field);
                    return _Field;
                }
            }
        }

        /// <summary>
        /// Creates the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateCollection(SPFieldCollection collection) 
        {
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            foreach (SPField _Field in collection) 
            {
                ExField _newField = new ExField();
                _newField.Title = _Field.Title;
                // Fields of a list resolve against the list's root folder, and site fields against
                // the collection's own web; GetProperties later reopens this URL and searches that
                // list's or web's Fields by title.
                _newField.ParentUrl = collection.List == null ? collection.Web.Url : collection.List.ParentWeb.Site.MakeFullUrl(collection.List.RootFolder.ServerRelativeUrl);

                _newField.BrowseToURLs = new Dictionary<string, Uri>();
                // The list ID is added to the edit link only for list fields; without it the page
                // opens the site column of the same internal name.
                if (collection.List != null)
                {
                    // For example, a list field with internal name "Status" gives
                    // ".../_layouts/fldedit.aspx?List=<encoded list id>&field=Status".
                    _newField.BrowseToURLs.Add("Browse to", new Uri(collection.Web.Url + "/_layouts/fldedit.aspx?List=" + SPEncode.UrlEncode(collection.List.ID.ToString()) + "&field=" + SPEncode.UrlEncode(_Field.InternalName)));
                }
                else
                {
                    _newField.BrowseToURLs.Add("Browse to", new Uri(collection.Web.Url + "/_layouts/fldedit.aspx?field=" + SPEncode.UrlEncode(_Field.InternalName)));
                }
                _Items.Add(_newField);
            }
            return _Items;
        }
    }

    /// <summary>
    /// Represents an Features Collection in the Data Store.
    /// </summary>
    [DataContract]
    public class ExFeaturesCollection : IExplorerObjectContainer
    {
        /// <summary>
        /// Gets or sets The name that will be used for displaying nodes in treeviews.
        /// </summary>
        /// <value>The title.</value>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets The Url of the parent of this item..
        /// </summary>
        /// <value>The parent URL.</value>
        [DataMember]
        public string ParentUrl { get; set; }

        /// <summary>
        /// Gets or sets the parent object type.
        /// </summary>
        /// <value>The parent.</value>
        [DataMember]
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can have children.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can have children; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool CanHaveChildren { get { return true; } set { } }

        /// <summary>
        /// Gets or sets The browse to ur ls.
        /// </summary>
        /// <value>The browse to ur ls.</value>
        [DataMember]
        public Dictionary<string, Uri> BrowseToURLs { get; set; }

        /// <summary>
        /// Gets the sub groups.
        /// </summary>
        /// <returns></returns>
        public List<string> GetSubGroups() 
        {
            return null;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="SubGroup">The sub group.</param>
        /// <returns></returns>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup) 
        {
            SPSite _Site = null;
            SPFeatureCollection _Collection;
            try
            {
                // Scope is compared as exact, case-sensitive text with "Farm", "WebApplication"
                // and "Site"; any other value, including null, falls through to the web features
                // of the root web.
                if (this.Scope == "Farm")
                {
                    // Farm features come from the web service found with an empty name among the
                    // local farm's servers, so no parent URL is needed for this scope.
                    var _Server = SPWebService.ContentService;
                    _Collection = _Server.Features;
                }
                else if (this.Scope == "WebApplication")
                {
                    var _WebApp = SPWebApplication.Lookup(new Uri(this.ParentUrl));
                    _Collection = _WebApp.Features;
                }
                else
                {   
                    // Only the site and web branches open an SPSite, and the finally block
                    // disposes it after the child nodes are built, so nothing may read _Collection
                    // after this method returns.
                    _Site = new SPSite(this.ParentUrl);
                    if (this.Scope == "Site")
                    {
                        _Collection = _Site.Features;
                    }
                    else
                    {
                        // The web opened here is not disposed on its own; only the owning site is
                        // disposed in the finally block.
                        var _Web = _Site.OpenWeb();
                        _Collection = _Web.Features;
                    }
                }
                // Any title other than exactly "Activated" is treated as the deactivated group.
                if (this.Title == "Activated")
                {
                    return ExFeature.CreateActivatedCollection(_Collection, this.ParentUrl);
                }
                else
                {
                    return ExFeature.CreateDeactivatedCollection(_Collection, this.ParentUrl, this.Scope);
                }
            }
            finally
            {
                if (_Site != null) _Site.Dispose();
            }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        public object GetProperties(bool UseSPObjectModel)
        {
            return null;
        }

        /// <summary>
        /// Creates the activated and deactivated feature groups.
        /// </summary>
        /// <param name="Scope">The scope.</param>
        /// <param name="ParentUrl">The parent URL.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateCollection(string Scope, string ParentUrl) 
        {
            // Always returns the two groups in order, "Activated" then "Deactivated", sharing the
            // same scope and parent URL; GetChildren tells them apart by title alone.
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            ExFeaturesCollection _feature = new ExFeaturesCollection();
            _feature.ParentUrl = ParentUrl;
            _feature.Scope = Scope;
            _feature.Title = "Activated";
            _Items.Add(_feature);

            _feature = new ExFeaturesCollection();
            _feature.ParentUrl = ParentUrl;
            _feature.Scope = Scope;
            _feature.Title = "Deactivated";
            _Items.Add(_feature);
            return _Items;
        }
    }

    /// <summary>
    /// Represents an Feature Definition in the Data Store
    /// </summary>
    [DataContract]
    public class ExFeature :IExplorerObjectContainer  
    {
        /// <summary>
        /// Gets or sets The name that will be used for displaying nodes in treeviews.
        /// </summary>
        /// <value>The title.</value>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the name of the feature definition.
        /// </summary>
        /// <value>The name.</value>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the scope of the feature definition
        /// </summary>
        /// <value>The scope.</value>
        [DataMember]
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets The Url of the parent of this item..
        /// </summary>
        /// <value>The parent URL.</value>
        [DataMember]
        public string ParentUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can have children.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can have children; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool CanHaveChildren { get { return false; } set { } }

        /// <summary>
        /// Gets or sets The browse to ur ls.
        /// </summary>
        /// <value>The browse to ur ls.</value>
        [DataMember]
        public Dictionary<string, Uri> BrowseToURLs { get; set; }

        /// <summary>
        /// Gets the sub groups.
        /// </summary>
        /// <returns></returns>
        public List<string> GetSubGroups() 
        {
            return null;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="SubGroup">The sub group.</param>
        /// <returns></returns>
        public List<IExplorerObjectContainer> GetChildren(string SubGroup) 
        {
            return null;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        public object GetProperties(bool UseSPObjectModel)
        {
            try
            {
                // The definition is looked up by this node's Title; any failure in the lookup or
                // the property read returns null instead of throwing.
                var _definition = SPFarm.Local.FeatureDefinitions[this.Title];
                if (UseSPObjectModel)
                    return _definition;
                else
                    return Common.GetPropertiesFromObject(_definition);
            }
            catch { return null; }
        }

        /// <summary>
        /// Farm-installed nodes get only a display title and the definition name; ParentUrl, Scope
        /// and links stay unset.
        /// </summary>
        public static List<IExplorerObjectContainer> CreateFarmInstalledCollection() 
        {
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            foreach (SPFeatureDefinition _definition in SPFarm.Local.FeatureDefinitions)
            {
                ExFeature _feature = new ExFeature();
                _feature.Title = _definition.DisplayName;
                _feature.Name = _definition.Name;
                _Items.Add(_feature);
            }
            return _Items;
        }

        /// <summary>
        /// Creates the activated collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateActivatedCollection(SPFeatureCollection collection, string ParentUrl) 
        {
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            foreach(SPFeature _feature in collection) 
            {
                ExFeature _newFeature = new ExFeature();
                _newFeature.ParentUrl = ParentUrl;
                // When a feature's Definition is null, the definition is fetched from the farm
                // store by DefinitionId instead.
                if (_feature.Definition != null)
                {
                    _newFeature.Title = _feature.Definition.DisplayName;
                    // Name is the last segment of the definition's folder, so a folder ending in
                    // "MyFeature" gives "MyFeature".
                    _newFeature.Name = Path.GetFileName(_feature.Definition.RootDirectory);
                }
                else
                {
                    var _definition = SPFarm.Local.FeatureDefinitions[_feature.DefinitionId];
                    _newFeature.Title = _definition.DisplayName;
                    _newFeature.Name = Path.GetFileName(_definition.RootDirectory);
                }
                _Items.Add(_newFeature);
            }
            return _Items;
        }

        /// <summary>
        /// Creates the deactivated collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateDeactivatedCollection(SPFeatureCollection collection, string ParentUrl, string Scope) 
        {
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            List<Guid> _ActivatedFeatureIDs = new List<Guid>();
            // Every feature in the collection counts as activated; its definition IDs are
            // collected first so each farm definition is tested against the whole set.
            foreach (SPFeature _feature in collection) 
            {
                _ActivatedFeatureIDs.Add(_feature.DefinitionId);
            }

            foreach (SPFeatureDefinition _definition in SPFarm.Local.FeatureDefinitions)
            {
                // Scope must equal the enum name of the definition's scope, such as "Site" or
                // "Web", so a mismatch in spelling or case leaves the list empty.
                if (_definition.Scope.ToString() != Scope || _ActivatedFeatureIDs.Contains(_definition.Id)) continue;
                ExFeature _feature = new ExFeature();
                _feature.Title = _definition.DisplayName;
                _feature.Name = Path.GetFileName(_definition.RootDirectory);
                _feature.ParentUrl = ParentUrl;
                _Items.Add(_feature);
            }
            return _Items;
        }
    }
}

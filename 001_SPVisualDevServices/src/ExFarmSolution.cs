using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using System.Runtime.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Represents the Solution Store in the Data Store
    /// </summary>
    [DataContract]
    public class ExFarmSolution : IExplorerObjectContainer 
    {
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
        /// Gets or sets a value indicating whether this instance can have children.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can have children; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool CanHaveChildren { get { return false; } set { } }

        /// <summary>
        /// Gets or sets The name that will be used for displaying nodes in treeviews.
        /// </summary>
        /// <value>The title.</value>
        [DataMember]
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets The browse to ur ls.
        /// </summary>
        /// <value>The browse to ur ls.</value>
        [DataMember]
        public Dictionary<string, Uri> BrowseToURLs { get; set; }

        public object GetProperties(bool UseSPObjectModel)
        {
            return null;
        }

        /// <summary>
        /// Creates the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateCollection(SPSolutionCollection collection) 
        {
            // All solution links share the Central Administration URL for the default zone.
            string _parentUrl = SPAdministrationWebApplication.Local.GetResponseUri(SPUrlZone.Default).ToString();
            // A trailing slash is removed so the "/_admin/..." path below never produces a double
            // slash.
            if (_parentUrl.EndsWith("/")) _parentUrl = _parentUrl.Substring(0, _parentUrl.Length - 1);
            List<IExplorerObjectContainer> _items = new List<IExplorerObjectContainer>();
            foreach (var _solution in collection)
            {
                ExFarmSolution _group = new ExFarmSolution();
                _group.Title = _solution.Name;

                _group.BrowseToURLs = new Dictionary<string, Uri>();
                // Lcid=0 is passed with every status link, and the solution name is URL-encoded
                // because it is placed in the query string.
                _group.BrowseToURLs.Add("View status", new Uri(_parentUrl+"/_admin/SolutionStatus.aspx?ItemName=" + SPEncode.UrlEncode(_solution.Name) + "&Lcid=0"));
                _items.Add(_group);
            }
            return _items;
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Runtime.Serialization;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Represents an Event Receiver Definition in the Data Store
    /// </summary>
    [DataContract]
    public class ExEventReceiver : IExplorerObjectContainer  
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

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        public object GetProperties(bool UseSPObjectModel)
        {
            return null;
        }

        /// <summary>
        /// Creates the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        public static List<IExplorerObjectContainer> CreateCollection(SPEventReceiverDefinitionCollection collection) 
        {
            List<IExplorerObjectContainer> _Items = new List<IExplorerObjectContainer>();
            // Each receiver becomes a leaf node that has a title but no links or properties.
            foreach (SPEventReceiverDefinition _Receiver in collection) 
            {
                var _newReceiver = new ExEventReceiver();
                // The title reads as type, class and assembly, for example "ItemAdding -
                // My.Receiver, My.Assembly, Version=...".
                _newReceiver.Title = _Receiver.Type.ToString() + " - " + _Receiver.Class +  ", " + _Receiver.Assembly;
                _Items.Add(_newReceiver);
            }
            return _Items;
        }
    }
}

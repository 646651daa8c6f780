/*
 * Serves as the farm node of the explorer tree. It names four fixed subgroups, and for a chosen
 * subgroup it builds that group's child nodes from the local farm through the Ex* collection
 * factories. Only Title and BrowseToURLs travel as data; children and properties are read from
 * SPFarm.Local on each call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.SharePoint.Administration;

namespace SPVisualDev.Services
{
    /// <summary>
    /// The root node of the explorer tree: the local farm.
    /// </summary>
    [DataContract]
    public class ExFarm : IExplorerObjectContainer
    {
        public ExFarm()
        {
            this.Title = "Farm";
        }

        /// <summary>
        /// The empty setter lets the data contract serializer read and write this member, while the
        /// getter always answers true.
        /// </summary>
        [DataMember]
        public bool CanHaveChildren { get { return true; } set { } }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public Dictionary<string, Uri> BrowseToURLs { get; set; }

        public List<string> GetSubGroups()
        {
            List<string> subGroup = new List<string>();
            subGroup.Add("Web applications");
            subGroup.Add("Farm features");
            subGroup.Add("Installed features");
            subGroup.Add("Solutions");
            return subGroup;
        }

        public List<IExplorerObjectContainer> GetChildren(string SubGroup)
        {
            List<IExplorerObjectContainer> children = new List<IExplorerObjectContainer>();
            // Names are matched exactly and case sensitively, so any other subgroup returns the
            // empty list.
            if (SubGroup == "Web applications")
                children = ExWebApplication.CreateCollection(SPWebService.ContentService.WebApplications);
            else if (SubGroup == "Farm features")
                children = ExFeaturesCollection.CreateCollection("Farm", null);
            else if (SubGroup == "Installed features")
                children = ExFeature.CreateFarmInstalledCollection();
            else if (SubGroup == "Solutions")
                children = ExFarmSolution.CreateCollection(SPFarm.Local.Solutions);
            return children;
        }

        public object GetProperties(bool UseSPObjectModel)
        {
            // True returns the SPFarm object itself; false returns the name-to-text dictionary
            // built by reflection.
            if (UseSPObjectModel)
                return SPFarm.Local;
            return Common.GetPropertiesFromObject(SPFarm.Local);
        }
    }
}

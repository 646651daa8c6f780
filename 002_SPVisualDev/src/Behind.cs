/*
 * Declares shared types: a static string-to-int lookup table, a struct locating a resource key, a
 * property-sheet contract over an element's XML node and resource files, and tree node kinds.
 */
using System.Collections.Generic;
using System.Xml;
using EnvDTE;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Web.UI;

internal class FileExtensionTable
{
    internal static Dictionary<string, int> Extensions;
}

namespace SPVisualDev
{
    /// <summary>
    /// A plain value type bundling a resource key with its resource file, path and owning project
    /// item.
    /// </summary>
    internal struct ResourceKeyInfo
    {
        public string Path;
        public ProjectItem ProjectItem;
        public bool IsFeatureLocal;
        public string ResourceKey;
        public string ResourceFile;
    }

    internal interface IPropertySheet
    {
        ElementInfo ElementInfo { get; set; }

        string ElementFileName { get; set;}

        string DefaultResourceFile {get; set;}

        ProjectItem ParentFeatureFolder {get; set;}

        XmlElement PropXmlNode {get; set;}

        bool HasUnsavedResourceChanges {get; set;}

        bool ElementFileNameHasChanged {get; set;}

        void InvalidateResourceChache();

        void SetNewDefaultResourceFile(string ResourceFile);

        void SaveChanges();
    }

              

    /// <summary>
    /// These are the kinds of node a tree can hold, from Root through site, web, list and content
    /// type levels to web applications.
    /// </summary>
    public enum TreeNodeType { Root, Site, Web, List, Folder, File, ContentTypeFolder, ContentType, ContentTypeGroup, WebApplication, WebApplicationAdmin }
}

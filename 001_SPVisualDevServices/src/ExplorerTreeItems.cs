/*
 * Declares the contracts for explorer tree nodes. A container exposes a title, browse URLs and
 * sub-groups, returns its children per sub-group and reports its properties, and
 * IExplorerUrlContainer adds a URL.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using System.Management;

namespace SPVisualDev.Services
{
    public interface IExplorerObjectContainer
    {
        bool CanHaveChildren { get; set; }
        Dictionary<string, Uri> BrowseToURLs { get; set; }
        string Title { get; set; }

        List<string> GetSubGroups();
        List<IExplorerObjectContainer> GetChildren(string SubGroup);

        object GetProperties(bool UseSPObjectModel);
    }

    public interface IExplorerUrlContainer
    {
        string Url { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Walks the explorer tree for the service: each call is answered by the node itself.
    /// </summary>
    public static class Navigation
    {
        public static List<IExplorerObjectContainer> GetChildren(IExplorerObjectContainer Parent, string SubGroup)
        {
            return Parent.GetChildren(SubGroup);
        }

        public static List<string> GetSubGroups(IExplorerObjectContainer Parent)
        {
            return Parent.GetSubGroups();
        }

        public static object GetProperties(IExplorerObjectContainer Parent, bool UseSPObjectModel)
        {
            return Parent.GetProperties(UseSPObjectModel);
        }
    }
}

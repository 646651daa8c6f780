/*
 * Turns SharePoint-style "$Resources:file,key;" strings into a resource key, a .resx file name and
 * the location of that file. The file is found either as an item in the Visual Studio project or
 * as a file under the SharePoint install path. ResolveRawStringDefinition does the parsing and
 * lookup, and GetAllAvailableCultures builds on its result by scanning the resolved file's folder
 * for culture variants. The class keeps no state, so every call repeats the project and disk
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EnvDTE;

namespace SPVisualDev
{
    internal class ResourceHelper
    {
        /// <summary>
        /// Returns null for anything not starting with "$Resources:". If a comma appears anywhere
        /// in the string, the key is everything after the first comma; without one it is everything
        /// after the 11-character prefix. One trailing ";" is then dropped, so
        /// "$Resources:core,MyKey;" gives "MyKey".
        /// </summary>
        internal static string ParseResourceKeyFromRawString(string RawString)
        {
            if (!IsResourceString(RawString))
                return null;
            string key;

            int index = RawString.IndexOf(";");
            if (index == -1) index = RawString.Length;

            index = RawString.IndexOf(",");
            if (index == -1)
            {
                key = RawString.Substring(11);
            }
            else
            {
                key = RawString.Substring(index + 1);
            }

            if (key.EndsWith(";")) key = key.Substring(0, key.Length - 1);

            return key;
        }

        /// <summary>
        /// Null and empty both give false, and the prefix test is case-sensitive.
        /// </summary>
        internal static bool IsResourceString(string RawString)
        {
            if (String.IsNullOrEmpty(RawString))
                return false;
            return (RawString.StartsWith("$Resources:"));
        }

        /// <summary>
        /// Passes a null culture, so this resolves the neutral file, such as "core.resx".
        /// </summary>
        internal static ResourceKeyInfo ResolveRawStringDefinition(string RawString, string DefaultResourceFile, ProjectItem ParentFeatureFolder)
        {
            return ResolveRawStringDefinition(RawString, DefaultResourceFile, ParentFeatureFolder, null);
        }

        /// <summary>
        /// With a culture, resolves that culture's file ("Resources.de-DE.resx", "core.de-DE.resx").
        /// </summary>
        internal static ResourceKeyInfo ResolveRawStringDefinition(string RawString, string DefaultResourceFile, ProjectItem ParentFeatureFolder, string Culture)
        {
            ResourceKeyInfo result = new ResourceKeyInfo();

            // Unlike ParseResourceKeyFromRawString, null input throws here, and a non-resource
            // string returns an empty ResourceKeyInfo rather than null.
            if (RawString == null)
                throw new Exception("Resource string can not be null.");

            if (!RawString.StartsWith("$Resources:"))
                return result;

            string key;

            int index = RawString.IndexOf(";");
            if (index == -1) index = RawString.Length;

            // Only the text before the first ";" is searched for the comma, and because it is a
            // prefix of RawString its positions can be used in RawString directly.
            string aspx = RawString.Substring(0, index);

            index = aspx.IndexOf(",");
            // With no comma, the caller's DefaultResourceFile names the file. In
            // "$Resources:core,MyKey;" the comma is at 15, giving file "core" (Substring(11, 4))
            // and key "MyKey;" before the trailing ";" is cut.
            if (index == -1)
            {
                aspx = DefaultResourceFile;
                key = RawString.Substring(11);
            }
            else
            {
                aspx = RawString.Substring(11, index - 11);
                key = RawString.Substring(index + 1);
            }

            if (key.EndsWith(";")) key = key.Substring(0, key.Length - 1);

            result.ResourceKey = key;

            // "_Res" in any case marks a feature-local file, which is always named "Resources". So
            // "$Resources:_Res,Title" with Culture "de-DE" looks for "Resources.de-DE.resx".
            bool bFeatureLocal = (String.Compare(aspx, "_Res", true) == 0);
            result.ResourceFile = bFeatureLocal ? "Resources" : aspx;
            string fileName = result.ResourceFile + (String.IsNullOrEmpty(Culture) ? "" : "." + Culture) + ".resx";

            ProjectItem resFolder = null;

            // Feature-local files are sought in the feature folder's "Resources" item, and others
            // in the project's "12" item and then its "Resources" item. Any failure is swallowed
            // and leaves resFolder null.
            try
            {
                //trying to get the resource folder
                if (bFeatureLocal)
                {
                    try
                    {
                        resFolder = ParentFeatureFolder.ProjectItems.Item("Resources");
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        resFolder = ParentFeatureFolder.ContainingProject.ProjectItems.Item("12").ProjectItems.Item("Resources");
                    }
                    catch { }
                }
            }
            catch { }

            if (resFolder != null)
            {
                try
                {
                    if (bFeatureLocal)
                    {
                        result.ProjectItem = resFolder.ProjectItems.Item(fileName);
                    }
                    else
                    {
                        result.ProjectItem = resFolder.ProjectItems.Item(fileName);
                    }
                }
                catch { }
            }

            //if the resource is not in the project, fall back to the SharePoint install folder
            // (also when the project has no resource folder)
            if (result.ProjectItem == null)
            {
                // Path is set only if the file exists on disk, so a null Path means neither the
                // project nor the install folder holds the file.
                string path = Common.GetSharePointInstallPath() + "\\Resources\\" + fileName;
                if (File.Exists(path)) result.Path = path;
            }

            // A project item wins: its path replaces any install-folder path.
            if (result.ProjectItem != null)
                result.Path = Common.GetProjectItemPath(result.ProjectItem);

            result.IsFeatureLocal = bFeatureLocal;

            return result;
        }

        /// <summary>
        /// One culture's .resx: the file path, its culture, and the project item when the file
        /// belongs to the project.
        /// </summary>
        internal struct CultureFileInfo
        {
            public CultureInfo Culture;
            public ProjectItem ProjectItem;
            public string Path;
        }

        /// <summary>
        /// Returns an empty list when the neutral file can't be found. Otherwise the neutral file
        /// comes first with InvariantCulture, followed by its culture siblings in the order
        /// Directory.GetFiles returns them.
        /// </summary>
        internal static List<CultureFileInfo> GetAllAvailableCultures(string RawString, string DefaultResourceFile, ProjectItem ParentFeatureFolder)
        {
            List<CultureFileInfo> result = new List<CultureFileInfo>();
            ResourceKeyInfo ri = ResolveRawStringDefinition(RawString, DefaultResourceFile, ParentFeatureFolder);

            if (ri.Path != null)
            {
                CultureFileInfo cfi;
                cfi.ProjectItem = ri.ProjectItem;
                cfi.Path = ri.Path;
                cfi.Culture = CultureInfo.InvariantCulture;

                result.Add(cfi);

                string file = Path.GetFileNameWithoutExtension(ri.Path);

                string folder = Path.GetDirectoryName(ri.Path);
               
                foreach (string s in Directory.GetFiles(folder))
                {
                    string fileName = Path.GetFileName(s);
                    // The test has no dot, so any name ending in "resx" in any case passes.
                    if (!fileName.ToLower().EndsWith("resx"))
                        continue;

                    string n = Path.GetFileNameWithoutExtension(fileName);
                    // The base-name match ignores case and needs the ".", so "corex.de-DE.resx" is
                    // not taken as a sibling of "core".
                    if (n.ToLower().StartsWith(file.ToLower()+"."))
                    {
                        cfi = new CultureFileInfo();
                        cfi.Path = s;
                        // The rest of the name after the base name and its '.' is the culture
                        // name, so "core.de-DE.resx" gives "de-DE"; a sibling whose rest is no
                        // culture, such as "core.old.resx", is not a culture file.
                        try { cfi.Culture = new CultureInfo(n.Substring(file.Length + 1)); }
                        catch (CultureNotFoundException) { continue; }
                        // Sibling items are looked up in the same collection as the neutral item.
                        // A miss leaves ProjectItem null while Path is still set, and
                        // install-folder files never get a project item.
                        if (ri.ProjectItem != null)
                        {
                            try
                            {
                                cfi.ProjectItem = ri.ProjectItem.Collection.Item(fileName);
                            }
                            catch { }
                        }
                        
                        result.Add(cfi);

                    }
                }
            }

            return result;
        }
    }
}

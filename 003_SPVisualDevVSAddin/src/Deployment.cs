using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using EnvDTE;
using VSLangProj;
using VSLangProj80;
using SPVisualDev.Services;
using SPVisualDev.VSAddin.Dialogs;

namespace SPVisualDev.VSAddin
{
    /// <summary>
    /// A project's way to the farm: its solution package (.wsp) deployed to web applications, its
    /// assemblies installed after a build, and its 12-hive files pushed down.
    /// </summary>
    internal static class Deployment
    {
        /// <summary>Builds the project and its package, deploys the package to the web applications (all when none) and recycles their pools.</summary>
        public static void Deploy(SpecialProject project, string[] WebApplicationURLs)
        {
            Common.BuildProject(project.Project, true, false);
            string wsp = BuildSolutionPackage(project);
            IMainService service = project.ServiceProxy;
            service.DeployWSP(Path.GetFileName(wsp), UploadFile(service, wsp), WebApplicationURLs, IsGacBuild(project.Project));
            foreach (string url in WebApplicationURLs) service.RecycleIISAppPools(url);
        }

        /// <summary>
        /// After a build: the assembly and the references ticked "include when building" go to the
        /// GAC or the bin folders of the deploy targets, whose pools are then recycled.
        /// </summary>
        public static void InstallBuiltAssemblies(SpecialProject project)
        {
            string[] urls = (project.GetUserSettingsValue("DeployTargetWebApplications") ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            IMainService service = project.ServiceProxy;
            foreach (string file in GetAssemblyFiles(project, a => a.IncludeWhenBuilding))
                service.BinInstall(Path.GetFileName(file), UploadFile(service, file), AssemblyName.GetAssemblyName(file).FullName, IsGacBuild(project.Project), 0, urls);
            foreach (string url in urls) service.RecycleIISAppPools(url);
        }

        /// <summary>
        /// Writes the project's solution package beside its assembly: manifest.xml with the
        /// project's WSPSolutionId, its features and other 12-hive files, and its assembly with the
        /// references ticked "include in WSP", for the GAC or the web applications' bin.
        /// </summary>
        public static string BuildSolutionPackage(SpecialProject project)
        {
            Project p = project.Project;
            XNamespace ns = Common.C_MS_SHAREPOINT_XMLNS;
            XElement features = new XElement(ns + "FeatureManifests"), templates = new XElement(ns + "TemplateFiles"),
                roots = new XElement(ns + "RootFiles"), assemblies = new XElement(ns + "Assemblies");
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (ProjectItem item in GetFiles(p.ProjectItems.Item("12")))
            {
                if (Common.ShouldIgnoreFile(item.Name, null)) continue;
                string location = Common.GetProjectItemPath(item, true).Substring(3);
                if (location.StartsWith(@"TEMPLATE\FEATURES\", StringComparison.OrdinalIgnoreCase))
                {
                    location = location.Substring(18);
                    if (location.Split('\\').Length == 2 && item.Name.Equals("feature.xml", StringComparison.OrdinalIgnoreCase))
                        features.Add(new XElement(ns + "FeatureManifest", new XAttribute("Location", location)));
                }
                else if (location.StartsWith(@"TEMPLATE\", StringComparison.OrdinalIgnoreCase))
                    templates.Add(new XElement(ns + "TemplateFile", new XAttribute("Location", location = location.Substring(9))));
                else
                    roots.Add(new XElement(ns + "RootFile", new XAttribute("Location", location)));
                files[location] = Common.GetProjectItemPath(item);
            }

            string target = IsGacBuild(p) ? "GlobalAssemblyCache" : "WebApplication";
            foreach (string file in GetAssemblyFiles(project, a => a.IncludeInWSP))
            {
                assemblies.Add(new XElement(ns + "Assembly", new XAttribute("Location", Path.GetFileName(file)), new XAttribute("DeploymentTarget", target)));
                files[Path.GetFileName(file)] = file;
            }

            XElement manifest = new XElement(ns + "Solution", new XAttribute("SolutionId", Common.GetProjectGlobalConfigKey(p, "WSPSolutionId")));
            foreach (XElement list in new XElement[] { features, templates, roots, assemblies })
                if (list.HasElements) manifest.Add(list);

            string folder = Path.Combine(Path.GetTempPath(), "spvd_wsp_" + Guid.NewGuid().ToString("N"));
            string wsp = Path.GetDirectoryName(Common.GetTargetPath(p)) + "\\" + p.Name + ".wsp";
            try
            {
                Directory.CreateDirectory(folder);
                manifest.Save(folder + "\\manifest.xml");
                string arguments = "-c \"" + Path.GetFullPath(wsp) + "\" manifest.xml";
                foreach (KeyValuePair<string, string> file in files)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(folder + "\\" + file.Key));
                    File.Copy(file.Value, folder + "\\" + file.Key);
                    arguments += " \"" + file.Key.Replace('\\', Path.DirectorySeparatorChar) + "\"";
                }
                if (File.Exists(wsp)) File.Delete(wsp);

                // The cabinet is written by the system's cabinet tool.
                ProcessStartInfo start = new ProcessStartInfo("gcab", arguments);
                start.WorkingDirectory = folder;
                start.UseShellExecute = false;
                start.RedirectStandardError = true;
                using (System.Diagnostics.Process cab = System.Diagnostics.Process.Start(start))
                {
                    string error = cab.StandardError.ReadToEnd();
                    cab.WaitForExit();
                    if (cab.ExitCode != 0) throw new Exception("Failed to write solution package " + wsp + ". " + error);
                }
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
            return wsp;
        }

        /// <summary>
        /// Copies each file under the item (a file, a folder, or the project's 12 folder) that is not
        /// excluded from push-down and not of an ignored type to the same place in the 12 hive:
        /// through the service when the project uses it, else into the local 12 hive.
        /// </summary>
        public static void PushDown(SpecialProject project, ProjectItem item)
        {
            IMainService service = project.UseService ? project.ServiceProxy : null;
            string path = Common.GetProjectItemPath(item, true);
            if (project.PushDown.IsPathExcluded(path)) return;
            string hivePath = SharePointLibrary.GetSharePointInstallPath() + path.Substring(2);

            if (item.Kind == Constants.vsProjectItemKindPhysicalFolder)
            {
                if (service == null) Directory.CreateDirectory(hivePath);
                else if (path.Contains("\\")) service.CreateDirectoryIn12Hive(path);
            }
            else if (!Common.ShouldIgnoreFile(item.Name, null))
            {
                string file = Common.GetProjectItemPath(item);
                if (service != null)
                    service.PutFileIn12Hive(UploadFile(service, file), new DateTime[] { File.GetCreationTimeUtc(file), File.GetLastWriteTimeUtc(file), File.GetLastAccessTimeUtc(file) }, path, false, false);
                else
                    File.Copy(file, hivePath, true);
            }

            if (item.ProjectItems != null)
                foreach (ProjectItem child in item.ProjectItems) PushDown(project, child);
        }

        private static IEnumerable<ProjectItem> GetFiles(ProjectItem item)
        {
            if (item.Kind == Constants.vsProjectItemKindPhysicalFile) yield return item;
            if (item.ProjectItems != null)
                foreach (ProjectItem child in item.ProjectItems)
                    foreach (ProjectItem file in GetFiles(child)) yield return file;
        }

        /// <summary>The project's assembly and the referenced assemblies that are ticked as the test says.</summary>
        private static List<string> GetAssemblyFiles(SpecialProject project, Predicate<DialogIncludedAssemblies.IncludeAssemblyStruct> ticked)
        {
            List<string> files = new List<string>();
            files.Add(Common.GetTargetPath(project.Project));
            foreach (DialogIncludedAssemblies.IncludeAssemblyStruct assembly in project.GetIncludedAssemblies())
                if (ticked(assembly)) files.Add(GetReferencePath(project.Project, assembly.Name));
            return files;
        }

        private static string GetReferencePath(Project project, string name)
        {
            References references = ((VSProject2)project.Object).References;
            for (int i = 1; i <= references.Count; i++)
                if (references.Item(i).Name == name) return references.Item(i).Path;
            throw new Exception("Reference " + name + " not found.");
        }

        private static bool IsGacBuild(Project project)
        {
            return Common.GetProjectGlobalConfigKey(project, "AssemblyBuildType").Equals("GAC", StringComparison.OrdinalIgnoreCase);
        }

        private static string UploadFile(IMainService service, string file)
        {
            using (FileStream stream = File.OpenRead(file))
                return service.UploadTempFile(stream);
        }
    }
}

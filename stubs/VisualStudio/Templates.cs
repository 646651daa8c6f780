// Stand-in for Visual Studio: its template engine. A project or item template is a zip that holds a
// .vstemplate and the files it lists; the files are unpacked with their $parameter$ values, and the
// template's wizard (WizardExtension) is called as Visual Studio calls it. Templates are found in
// Templates\ProjectTemplates and Templates\ItemTemplates beside this program.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.VisualStudio.TemplateWizard;

namespace VisualStudio
{
    public static class Templates
    {
        public static string Find(string kind, string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", kind, name);
            if (!File.Exists(path)) throw new FileNotFoundException("Template '" + name + "' is not installed.", path);
            return path;
        }

        /// <summary>Adds the files of an item template to a folder; returns the first one, opened.</summary>
        public static VsProjectItem AddItem(VsProjectItems folder, string templatePath, string name)
        {
            VsProject project = folder.ContainingProject;
            Dictionary<string, string> parameters = Parameters(project.Solution);
            string root = Path.GetFileNameWithoutExtension(name);
            parameters["$itemname$"] = name;
            parameters["$fileinputname$"] = root;
            parameters["$rootname$"] = parameters["$safeitemname$"] = parameters["$safeitemrootname$"] = Safe(root);
            parameters["$projectname$"] = project.Name;
            parameters["$rootnamespace$"] = string.Join(".", new[] { project.Property("RootNamespace") }.Concat(folder.RelativePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Select(Safe)));

            List<VsProjectItem> added = new List<VsProjectItem>();
            using (ZipArchive zip = ZipFile.OpenRead(templatePath))
            {
                XElement template = VsTemplate(zip);
                IWizard wizard = Wizard(template);
                if (wizard != null) wizard.RunStarted(Dispatch.Of(project.DTE), parameters, WizardRunKind.AsNewItem, new object[] { templatePath });
                try
                {
                    // A lone file without a TargetFileName takes the name given, with its own extension.
                    List<XElement> files = template.Descendants().Where(e => e.Name.LocalName == "ProjectItem").ToList();
                    foreach (XElement file in files)
                    {
                        string target = file.Attribute("TargetFileName") != null ? Replace((string)file.Attribute("TargetFileName"), parameters)
                            : files.Count == 1 ? root + Path.GetExtension(file.Value) : file.Value;
                        string path = Path.Combine(folder.DiskPath, target.Replace('\\', Path.DirectorySeparatorChar));
                        if (wizard != null && !wizard.ShouldAddProjectItem(path)) continue;
                        Unpack(zip, file, path, parameters);
                        VsProjectItem item = folder.ItemNamed(target);
                        added.Add(item);
                        if (wizard != null) wizard.ProjectItemFinishedGenerating(Dispatch.Of<EnvDTE.ProjectItem>(item));
                    }
                    // Every added item is opened and passed to BeforeOpeningFile; Visual Studio
                    // does so only for items marked OpenInEditor.
                    foreach (VsProjectItem item in added)
                    {
                        if (wizard != null) wizard.BeforeOpeningFile(Dispatch.Of<EnvDTE.ProjectItem>(item));
                        item.IsOpen = true;
                    }
                    if (wizard != null) wizard.RunFinished();
                }
                catch (WizardBackoutException)
                {
                    foreach (VsProjectItem item in added) item.Delete();
                    throw;
                }
            }
            return added.FirstOrDefault();
        }

        /// <summary>Makes a project in a new folder of the solution from a project template.</summary>
        public static VsProject AddProject(VsSolution solution, string templatePath, string projectName)
        {
            Dictionary<string, string> parameters = Parameters(solution);
            string folder = Path.Combine(solution.Folder, projectName ?? "");
            if (!string.IsNullOrEmpty(projectName))
            {
                parameters["$projectname$"] = projectName;
                parameters["$safeprojectname$"] = Safe(projectName);
                parameters["$destinationdirectory$"] = folder;
            }

            using (ZipArchive zip = ZipFile.OpenRead(templatePath))
            {
                XElement template = VsTemplate(zip);
                IWizard wizard = Wizard(template);
                if (wizard != null) wizard.RunStarted(Dispatch.Of(solution.DTE), parameters, WizardRunKind.AsNewProject, new object[] { templatePath });
                if (Directory.Exists(folder)) throw new IOException("The folder '" + folder + "' already exists.");
                try
                {
                    XElement content = template.Descendants().First(e => e.Name.LocalName == "Project");
                    string projectFile = Path.Combine(folder, Replace((string)content.Attribute("TargetFileName") ?? projectName + Path.GetExtension((string)content.Attribute("File")), parameters));
                    Directory.CreateDirectory(folder);
                    using (Stream s = zip.GetEntry((string)content.Attribute("File")).Open())
                        File.WriteAllText(projectFile, Replace(new StreamReader(s).ReadToEnd(), parameters));
                    UnpackFolder(zip, content, folder, "", parameters);

                    VsProject project = solution.Projects.Single(p => p.FileName == projectFile);
                    if (wizard != null)
                    {
                        wizard.ProjectFinishedGenerating(Dispatch.Of<EnvDTE.Project>(project));
                        wizard.RunFinished();
                    }
                    return project;
                }
                catch (WizardBackoutException)
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    throw;
                }
            }
        }

        static void UnpackFolder(ZipArchive zip, XElement folderElement, string disk, string zipFolder, Dictionary<string, string> parameters)
        {
            foreach (XElement e in folderElement.Elements())
            {
                if (e.Name.LocalName == "Folder")
                {
                    string name = (string)e.Attribute("Name");
                    string target = Replace((string)e.Attribute("TargetFolderName") ?? name, parameters);
                    Directory.CreateDirectory(Path.Combine(disk, target));
                    UnpackFolder(zip, e, Path.Combine(disk, target), zipFolder + name + "/", parameters);
                }
                else if (e.Name.LocalName == "ProjectItem")
                {
                    string target = Replace((string)e.Attribute("TargetFileName") ?? e.Value, parameters);
                    Unpack(zip, e, Path.Combine(disk, target), parameters, zipFolder);
                }
            }
        }

        static void Unpack(ZipArchive zip, XElement file, string path, Dictionary<string, string> parameters, string zipFolder = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream s = zip.GetEntry(zipFolder + file.Value.Replace('\\', '/')).Open())
            {
                if ((string)file.Attribute("ReplaceParameters") == "true")
                    File.WriteAllText(path, Replace(new StreamReader(s).ReadToEnd(), parameters));
                else
                    using (FileStream f = File.Create(path)) s.CopyTo(f);
            }
        }

        static XElement VsTemplate(ZipArchive zip)
        {
            using (Stream s = zip.Entries.First(e => e.Name.EndsWith(".vstemplate", StringComparison.OrdinalIgnoreCase)).Open())
                return XElement.Load(s);
        }

        /// <summary>The template's wizard, loaded by assembly name beside this program.</summary>
        static IWizard Wizard(XElement template)
        {
            XElement extension = template.Elements().FirstOrDefault(e => e.Name.LocalName == "WizardExtension");
            if (extension == null) return null;
            string assembly = extension.Elements().First(e => e.Name.LocalName == "Assembly").Value.Trim();
            string type = extension.Elements().First(e => e.Name.LocalName == "FullClassName").Value.Trim();
            return (IWizard)Assembly.Load(assembly).CreateInstance(type, false);
        }

        /// <summary>
        /// Visual Studio also sets parameters such as $clrversion$ and $registeredorganization$;
        /// this stub does not, so Replace leaves them as written.
        /// </summary>
        static Dictionary<string, string> Parameters(VsSolution solution)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            for (int i = 1; i <= 10; i++) parameters["$guid" + i + "$"] = Guid.NewGuid().ToString("D");
            parameters["$time$"] = DateTime.Now.ToString();
            parameters["$year$"] = DateTime.Now.Year.ToString();
            parameters["$username$"] = Environment.UserName;
            parameters["$machinename$"] = Environment.MachineName;
            parameters["$solutiondirectory$"] = solution.Folder;
            return parameters;
        }

        /// <summary>Replaces the known $parameter$s; others stay as they are.</summary>
        static string Replace(string text, Dictionary<string, string> parameters)
        {
            return Regex.Replace(text, @"\$\w+\$", m => parameters.ContainsKey(m.Value) ? parameters[m.Value] : m.Value);
        }

        /// <summary>An identifier made of the name, as Visual Studio makes it: "12" gives "_12".</summary>
        static string Safe(string name)
        {
            return Regex.Replace(Regex.Replace(name, @"[^\w]", "_"), @"^\d", "_$0");
        }
    }
}

// Stand-in for Visual Studio: building (SolutionBuild, the active configuration and its OutputPath)
// and the build events. A project is compiled by Mono's C# compiler (mcs): the .cs files in its folder
// but bin and obj, with its references (HintPath, else an assembly beside devenv, else the framework's),
// into OutputPath; signed with AssemblyOriginatorKeyFile when SignAssembly is set. The compiler's
// messages go to the console, as to Visual Studio's output window.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VisualStudio
{
    [Automation(typeof(EnvDTE.SolutionBuild), typeof(EnvDTE80.SolutionBuild2))]
    public class VsSolutionBuild
    {
        readonly VsSolution m_solution;

        public VsSolutionBuild(VsSolution solution)
        {
            m_solution = solution;
            ActiveConfiguration = new VsSolutionConfiguration { Name = "Debug" };
        }

        public VsSolutionConfiguration ActiveConfiguration { get; private set; }

        /// <summary>The number of projects that failed to build in the last build.</summary>
        public int LastBuildInfo { get; private set; }

        public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish)
        {
            VsProject project = m_solution.Projects.Item(ProjectUniqueName);
            bool success = Compile(project);
            LastBuildInfo = success ? 0 : 1;
            m_solution.DTE.Events.BuildEvents.ProjConfigDone(project.UniqueName, SolutionConfiguration + "|Any CPU", "Any CPU", SolutionConfiguration, success);
        }

        static bool Compile(VsProject project)
        {
            string output = project.DiskPath(project.OutputPath + project.Properties.Item("OutputFileName").Value);
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            string args = "-nologo -debug -target:" + (project.Property("OutputType") == "Exe" ? "exe" : "library") + " -out:" + Quote(output);
            if (project.Property("SignAssembly").Equals("true", StringComparison.OrdinalIgnoreCase))
                args += " -keyfile:" + Quote(project.DiskPath(project.Property("AssemblyOriginatorKeyFile")));
            string[] references = project.Xml.Root.Descendants().Where(r => r.Name.LocalName == "Reference").Select(r => ReferencePath(project, r)).ToArray();
            foreach (string reference in references)
                args += " -r:" + Quote(reference);
            foreach (string file in Directory.GetFiles(project.Folder, "*.cs", SearchOption.AllDirectories))
            {
                string relative = file.Substring(project.Folder.Length + 1);
                if (!relative.StartsWith("bin" + Path.DirectorySeparatorChar) && !relative.StartsWith("obj" + Path.DirectorySeparatorChar)) args += " " + Quote(file);
            }

            // a project without code still builds its (empty) assembly, as Visual Studio does
            if (!args.Contains(".cs\""))
            {
                File.WriteAllText(Path.ChangeExtension(output, ".empty.cs"), "");
                args += " " + Quote(Path.ChangeExtension(output, ".empty.cs"));
            }
            ProcessStartInfo start = new ProcessStartInfo("mcs", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process compiler = Process.Start(start))
            {
                string messages = compiler.StandardOutput.ReadToEnd() + compiler.StandardError.ReadToEnd();
                compiler.WaitForExit();
                Console.WriteLine("------ Build started: Project: " + project.Name + " ------" + Environment.NewLine + messages.Trim());
                if (compiler.ExitCode != 0) return false;
            }
            // Copy Local: the referenced files that are not the framework's go beside the output
            foreach (string reference in references.Where(File.Exists))
                File.Copy(reference, Path.Combine(Path.GetDirectoryName(output), Path.GetFileName(reference)), true);
            return true;
        }

        /// <summary>The file of a reference: its HintPath, else an assembly of that name beside devenv, else the framework's.</summary>
        internal static string ReferencePath(VsProject project, XElement reference)
        {
            string name = ((string)reference.Attribute("Include")).Split(',')[0].Trim();
            XElement hint = reference.Elements().FirstOrDefault(e => e.Name.LocalName == "HintPath");
            if (hint != null) return project.DiskPath(hint.Value);
            string beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
            return File.Exists(beside) ? beside : name + ".dll";
        }

        static string Quote(string s) { return "\"" + s + "\""; }
    }

    [Automation(typeof(EnvDTE.SolutionConfiguration), typeof(EnvDTE80.SolutionConfiguration2))]
    public class VsSolutionConfiguration
    {
        public string Name { get; set; }
    }

    /// <summary>The active configuration of a project: its properties, such as OutputPath.</summary>
    [Automation(typeof(EnvDTE.ConfigurationManager))]
    public class VsConfigurationManager
    {
        readonly VsProject m_project;
        public VsConfigurationManager(VsProject project) { m_project = project; }

        public VsConfiguration ActiveConfiguration { get { return new VsConfiguration { Properties = new VsProperties(name => name == "OutputPath" ? m_project.OutputPath : m_project.Property(name), null) }; } }
    }

    [Automation(typeof(EnvDTE.Configuration))]
    public class VsConfiguration
    {
        public VsProperties Properties { get; set; }
    }

    [Automation(typeof(EnvDTE.Events), typeof(EnvDTE80.Events2))]
    public class VsEvents
    {
        public VsEvents() { BuildEvents = new VsBuildEvents(); }
        public VsBuildEvents BuildEvents { get; private set; }
    }

    [Automation(typeof(EnvDTE.BuildEvents))]
    public class VsBuildEvents
    {
        public event EnvDTE._dispBuildEvents_OnBuildProjConfigDoneEventHandler OnBuildProjConfigDone;

        internal void ProjConfigDone(string project, string projectConfig, string platform, string solutionConfig, bool success)
        {
            if (OnBuildProjConfigDone != null) OnBuildProjConfigDone(project, projectConfig, platform, solutionConfig, success);
        }
    }
}

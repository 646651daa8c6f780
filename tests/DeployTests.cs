/*
 * Tests that run the add-in's Deploy, IncludedAssemblies, push-down and debugger commands through
 * VsHost on a fresh copy of the sample solution, then check the package, manifest, settings and
 * hive files those commands leave. The constructor adds three files and a Helper reference to
 * SPProject before it opens VsHost, so the host loads the edited project; Dispose closes the host
 * and then deletes the copy. Exec puts each command inside a DialogDriver. Error dialogs are read
 * into m_errors and dismissed, and every other form goes to the test's answer. Setting rereads
 * projsettings.xml on each call, so assertions see what the last command wrote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using VisualStudio;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// Deploy, included assemblies, push-down and debugging (A7, A10, A11) through the Visual Studio
    /// stand-in on a copy of its sample solution, against the service on the test farm.
    /// </summary>
    [Collection("service")]
    public class DeployTests : IDisposable
    {
        /// <summary>
        /// Error text the tests expect from steps that fail on this platform; tests match it with
        /// Contains, because the dialog text holds more than this.
        /// </summary>
        const string NotOnMono = "Operation is not supported on this platform.";
        /// <summary>
        /// Assembly that the constructor references from SPProject; tests use it as the included
        /// assembly, whose .dll must be packed into the .wsp.
        /// </summary>
        const string Helper = "Microsoft.VisualStudio.TemplateWizardInterface";
        readonly ServiceFixture F;
        /// <summary>
        /// A new folder name for each test instance, so tests never share a solution copy; Dispose
        /// deletes it.
        /// </summary>
        readonly string m_solution = Path.Combine(Path.GetTempPath(), "spvd-sln-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// SPProject's folder inside the copy; Write and Setting resolve their relative paths
        /// against it.
        /// </summary>
        readonly string P;
        readonly VsHost m_host;
        /// <summary>
        /// Text of each Error dialog, in the order the dialogs appear; tests assert on the count
        /// and on the content.
        /// </summary>
        readonly List<string> m_errors = new List<string>();

        public DeployTests(ServiceFixture fixture)
        {
            F = fixture;
            // The sample must be copied before Write or the csproj edit touch P.
            AddInTests.CopySample(m_solution);
            P = Path.Combine(m_solution, "SPProject");
            // Gives the tests a code file at the project root, a page under LAYOUTS and an empty
            // code file inside a feature; the package and push-down must carry the page but leave
            // out both code files.
            Write("Receiver.cs", "namespace SPProject { public class Receiver { public Microsoft.SharePoint.SPSite Site; } }");
            Write("12/TEMPLATE/LAYOUTS/x/p.aspx", "<%@ Page %>");
            Write("12/TEMPLATE/FEATURES/HelloFeature/Code.cs", "");
            string csproj = Path.Combine(P, "SPProject.csproj");
            // Text replacement puts the Helper reference right after the System reference; the
            // replace only takes effect if the csproj holds exactly that element.
            File.WriteAllText(csproj, File.ReadAllText(csproj).Replace("<Reference Include=\"System\" />", "<Reference Include=\"System\" /><Reference Include=\"" + Helper + "\" />"));
            // The host opens last, after every file edit, so it reads the edited project.
            m_host = new VsHost(m_solution);
        }

        public void Dispose()
        {
            // The host closes first, then the whole copy is deleted recursively.
            m_host.Close();
            Directory.Delete(m_solution, true);
        }

        void Write(string file, string text)
        {
            // Creates missing parent folders such as 12/TEMPLATE/LAYOUTS/x before writing; the
            // forward-slash paths combine with P.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(P, file)));
            File.WriteAllText(Path.Combine(P, file), text);
        }

        static string Run(string file, string arguments)
        {
            // Starts the tool without the shell so its stdout can be redirected; any non-zero exit
            // code fails the test.
            using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read to the end before WaitForExit, so a full redirect buffer cannot
                // block the child process while the test waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        /// <summary>
        /// Returns null when the element is missing and "" when it is present but empty; A11 relies
        /// on the empty case after an exclusion is removed.
        /// </summary>
        string Setting(string key) { return (string)XElement.Load(Path.Combine(P, "projsettings.xml")).Element(key); }

        /// <summary>
        /// Searches nested controls as well; Single fails the test when the name is missing or
        /// appears twice.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        /// <summary>Runs the command, answering its dialogs; error texts go to m_errors.</summary>
        void Exec(string command, string path, Action<Form> answer)
        {
            // A form titled "Error" has its txtError text stored and is closed with OK, so the
            // command can go on; any other form goes to answer. The driver stops when the command
            // returns.
            using (new DialogDriver(form =>
            {
                if (form.Text == "Error")
                {
                    m_errors.Add(Find<TextBox>(form, "txtError").Text);
                    form.DialogResult = DialogResult.OK;
                }
                else answer(form);
            }))
                m_host.Exec(command, path);
        }

        [Fact]
        public void A7_DeployBuildsThePackageAndDeploysItToTheTickedWebApplication()
        {
            // An empty path stands for the solution: Deploy is enabled there but not on
            // PlainProject.
            Assert.True(m_host.IsEnabled("Deploy", ""));
            Assert.False(m_host.IsEnabled("Deploy", "PlainProject"));
            VsGlobals globals = ((VsProject)m_host.Find("SPProject")).Globals;
            // Sets the included-assemblies global and marks it persistent, so the deploy build
            // packs Helper.dll and the setting is saved with the project.
            globals.set_VariableValue("SPVisualDev_IncludedAssemblies", Helper);
            globals.set_VariablePersists("SPVisualDev_IncludedAssemblies", true);
            Exec("Deploy", "SPProject", form =>
            {
                Find<ListView>(form, "lstTargets").Items[0].Checked = true;
                Find<Button>(form, "btnOK").PerformClick();
            });

            Assert.Equal("http://localhost", Setting("DeployTargetWebApplications"));
            // the build installs the assembly in the bin folder, then DeployWSP: both stop at the file ACL
            Assert.True(2 == m_errors.Count, string.Join("|", m_errors));
            Assert.True(m_errors.All(e => e.Contains(NotOnMono)), string.Join("|", m_errors));
            string wsp = Path.Combine(P, "bin/SPProject.wsp");
            // gcab -t lists one cabinet entry per line; RemoveEmptyEntries drops the empty piece
            // after the final newline.
            string[] files = Run("gcab", "-t \"" + wsp + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Neither Receiver.cs nor Code.cs is packed, only feature files, the page and both
            // assemblies, in the order gcab lists them.
            Assert.Equal(new[] { "manifest.xml", @"HelloFeature\Elements.xml", @"HelloFeature\Feature.xml", @"HelloWeb\elements.xml", @"HelloWeb\feature.xml",
                @"LAYOUTS\x\p.aspx", "SPProject.dll", Helper + ".dll" }, files);
            // Extracts only manifest.xml into bin so it can be parsed.
            Run("gcab", "-x -C \"" + Path.Combine(P, "bin") + "\" \"" + wsp + "\" manifest.xml");
            XElement manifest = XElement.Load(Path.Combine(P, "bin/manifest.xml"));
            Assert.Equal("3B1E2F44-5C6D-4E7F-8091-A2B3C4D5E6F7", (string)manifest.Attribute("SolutionId"));
            // The order of the children is checked too: feature manifests, template files,
            // assemblies.
            Assert.Equal(new[] { "FeatureManifests", "TemplateFiles", "Assemblies" }, manifest.Elements().Select(e => e.Name.LocalName));
            // Location values in document order: the two Feature.xml files (their elements files
            // are not listed), the page, then both assemblies.
            Assert.Equal(new[] { @"HelloFeature\Feature.xml", @"HelloWeb\feature.xml", @"LAYOUTS\x\p.aspx", "SPProject.dll", Helper + ".dll" },
                manifest.Descendants().Attributes("Location").Select(a => a.Value));
            // Every Assembly element, looked up in the manifest's own namespace, must target
            // WebApplication.
            Assert.All(manifest.Descendants(manifest.Name.Namespace + "Assembly"), a => Assert.Equal("WebApplication", (string)a.Attribute("DeploymentTarget")));
        }

        [Fact]
        public void A7_BuildFailureStopsDeployAndIncludedAssembliesTicksAreSavedAndShownAgain()
        {
            // "class" on its own does not compile, so the deploy build fails.
            Write("Broken.cs", "class");
            // OK is pressed with no target ticked; the build error is the only error, and no .wsp
            // is written.
            Exec("Deploy", "SPProject", form => Find<Button>(form, "btnOK").PerformClick());
            Assert.Contains("Build of project 'SPProject' failed.", Assert.Single(m_errors));
            Assert.False(File.Exists(Path.Combine(P, "bin/SPProject.wsp")));

            Exec("IncludedAssemblies", "SPProject", form =>
            {
                DataGridView grid = ((SPVisualDev.VSAddin.Dialogs.DialogIncludedAssemblies)form).gridAssemblies;
                // One row: the assembly name, then two tick cells that both start out false.
                Assert.Equal(new object[] { Helper, false, false }, grid.Rows.Cast<DataGridViewRow>().Single().Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // Ticks the row's third cell before accepting.
                grid.Rows[0].Cells[2].Value = true;
                form.AcceptButton.PerformClick();
            });
            // Accepting saves the ticked assembly under IncludedReferencedAssemblies.
            Assert.Equal(Helper, Setting("IncludedReferencedAssemblies"));
            Exec("IncludedAssemblies", "SPProject", form =>
            {
                // When the dialog opens again, the saved tick shows in the third cell; Cancel
                // leaves the settings as they are.
                Assert.Equal(new object[] { false, true }, ((SPVisualDev.VSAddin.Dialogs.DialogIncludedAssemblies)form).gridAssemblies.Rows[0].Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
                form.DialogResult = DialogResult.Cancel;
            });
        }

        [Fact]
        public void A11_PushDownLeavesOutExcludedAndCodeFilesThenThroughTheServiceStopsAtTheACL()
        {
            // Host paths use the solution-relative backslash form.
            const string feature = @"SPProject\12\TEMPLATE\FEATURES\HelloFeature";
            // The feature's folder in the farm's 12 hive, where push-down copies; the finally
            // block deletes it so later tests in the collection start without it.
            string hive = Path.Combine(F.Hive, "TEMPLATE/FEATURES/HelloFeature");
            // Settings with no server address, for the first half of the test.
            File.WriteAllText(Path.Combine(P, "projsettings.xml"), "<Settings />");
            try
            {
                // Include is disabled while the file is not excluded.
                Assert.False(m_host.IsEnabled("IncludeInPushDown", feature + @"\Elements.xml"));
                Exec("ExcludeFromPushDown", feature + @"\Elements.xml", form => { });
                // The exclusion is stored project-relative and in lower case.
                Assert.Equal(@"12\template\features\hellofeature\elements.xml", Setting("PushDownExclusionList"));
                Assert.False(m_host.IsEnabled("ExcludeFromPushDown", feature + @"\Elements.xml"));
                // Push-down is disabled on a code file at the project root.
                Assert.False(m_host.IsEnabled("PushDown", @"SPProject\Receiver.cs"));
                Exec("PushDown", feature, form => { });
                // Only Feature.xml arrives: Elements.xml is excluded and Code.cs is a code file.
                Assert.Equal(new[] { "Feature.xml" }, Directory.GetFiles(hive).Select(Path.GetFileName));
                Exec("IncludeInPushDown", feature + @"\Elements.xml", form => { });
                // Re-including the file leaves the list element in place but empty.
                Assert.Equal("", Setting("PushDownExclusionList"));
                Assert.Empty(m_errors);

                // Settings now name a server address and port, so the next push-down goes through
                // the service.
                File.WriteAllText(Path.Combine(P, "projsettings.xml"), "<Settings><DeployTargetServerAddress>localhost</DeployTargetServerAddress><DeployTargetServerPort>5667</DeployTargetServerPort></Settings>");
                // A second host is opened on the solution after the settings are rewritten.
                VsHost host = new VsHost(m_solution);
                // Every form in this block is treated as an error dialog.
                using (new DialogDriver(form => { m_errors.Add(Find<TextBox>(form, "txtError").Text); form.DialogResult = DialogResult.OK; }))
                    host.Exec("PushDown", feature + @"\Elements.xml");
                host.Close();
                // Exactly one error, carrying the platform message.
                Assert.Contains(NotOnMono, Assert.Single(m_errors));
                // Elements.xml was excluded from the first push-down, so it exists only because
                // the service wrote it before its step failed.
                Assert.True(File.Exists(Path.Combine(hive, "Elements.xml")));
            }
            finally
            {
                // Runs even when an assertion fails, so the hive is never left holding the
                // feature.
                Directory.Delete(hive, true);
            }
        }

        [Fact]
        public void A10_AttachToServiceSelectTargetAttachDebugPageAndStop()
        {
            using (RegistryKey user = Registry.CurrentUser.CreateSubKey(@"Software\SPVisualDev")) user.DeleteValue("DefaultDebugTransport", false);
            Exec("AttachToService", "SPProject", form => { });
            // Single fails unless the service's process, found by the fixture's process id, is
            // listed on localhost.
            Assert.True(m_host.Dte.Debugger.GetProcesses(null, "localhost").Single(p => p.ProcessID == F.Host.Id).IsBeingDebugged);
            Assert.True(m_host.IsEnabled("StopDebugger", "SPProject"));
            Exec("StopDebugger", "SPProject", form => { });
            // Stopping returns the debugger to design mode.
            Assert.Equal(EnvDTE.dbgDebugMode.dbgDesignMode, m_host.Dte.Debugger.CurrentMode);
            Assert.Empty(m_errors);

            Exec("SelectDebugTarget", "SPProject", form =>
            {
                ((SPVisualDev.VSAddin.Dialogs.DialogDebug)form).txtByPage.Text = "http://otherhost/sites/dev";
                form.AcceptButton.PerformClick();
            });
            // The typed page URL is saved as DebugTargetURL.
            Assert.Equal("http://otherhost/sites/dev", Setting("DebugTargetURL"));

            List<string> titles = new List<string>();
            // Records the title of every form and accepts it; only the transport dialog may
            // appear.
            Exec("AttachDebugger", "SPProject", form => { titles.Add(form.Text); form.AcceptButton.PerformClick(); });
            Assert.Equal(new[] { "Debug transport" }, titles);
            // otherhost is not a web application of the farm, so attaching reports it.
            Assert.True(m_errors[0].Contains("'http://otherhost/sites/dev' is not a valid web application."), string.Join("|", m_errors));

            // DebugPage is offered for pages only, not for a feature's XML.
            Assert.False(m_host.IsEnabled("DebugPage", @"SPProject\12\TEMPLATE\FEATURES\HelloWeb\feature.xml"));
            m_errors.Clear();
            Exec("DebugPage", @"SPProject\12\TEMPLATE\LAYOUTS\x\p.aspx", form => { });
            Assert.Contains("'http://otherhost/_layouts/x/p.aspx' is not a valid web application.", m_errors[0]);

            // a stored target served over https is taken as well
            m_errors.Clear();
            Exec("SelectDebugTarget", "SPProject", form =>
            {
                ((SPVisualDev.VSAddin.Dialogs.DialogDebug)form).txtByPage.Text = "https://otherhost/sites/dev";
                form.AcceptButton.PerformClick();
            });
            // This time the answer does nothing; the https target reaches the same web-application
            // check.
            Exec("AttachDebugger", "SPProject", form => { });
            Assert.Contains("'https://otherhost/sites/dev' is not a valid web application.", m_errors[0]);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.VisualStudio.TemplateWizard;
using VisualStudio;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// Answers the dialogs that a job shows on this thread, as a user would: each newly shown form
    /// is handed to the answer once.
    /// </summary>
    sealed class DialogDriver : IDisposable
    {
        readonly System.Threading.Timer m_timer;
        /// <summary>
        /// Forms already handed to the answer, so a dialog still open on a later tick is not
        /// answered twice.
        /// </summary>
        readonly HashSet<Form> m_seen = new HashSet<Form>();
        public readonly List<string> Titles = new List<string>();
        Exception m_error;

        public DialogDriver(Action<Form> answer)
        {
            // looks from another thread, so that dialogs opened inside an answer are seen too
            m_timer = new System.Threading.Timer(delegate
            {
                lock (m_seen)
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.IsHandleCreated && form.Visible && m_seen.Add(form))
                        {
                            Titles.Add(form.Text);
                            // a failed answer ends every dialog and fails the test when the driver ends
                            form.BeginInvoke((Action)delegate
                            {
                                try { answer(form); }
                                catch (Exception e)
                                {
                                    // Only the first failure is kept.
                                    m_error = m_error ?? e;
                                    // Newest first, so a dialog opened from another one closes
                                    // before its owner.
                                    foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToList()) open.Dispose();
                                }
                            });
                        }
            }, null, 100, 100);
        }

        public void Dispose()
        {
            m_timer.Dispose();
            // Waits out a tick that is already running, because Timer.Dispose does not wait for
            // callbacks in progress, before m_error is read.
            lock (m_seen) { }
            if (m_error != null) throw new Exception("A dialog's answer failed.", m_error);
        }
    }

    /// <summary>
    /// The add-in's start and wizards (A1-A3), run through the Visual Studio stand-in's host on a copy
    /// of its sample solution; in the service's collection, so the registry it reads is the test's own.
    /// </summary>
    [Collection("service")]
    public class AddInTests : IDisposable
    {
        const string SettingPrefix = "SPVisualDev_";
        /// <summary>
        /// A fresh folder per test instance, so tests never share a solution on disk.
        /// </summary>
        readonly string m_solution = Path.Combine(Path.GetTempPath(), "spvd-sln-" + Guid.NewGuid().ToString("N"));
        readonly VsHost m_host;

        public AddInTests()
        {
            CopySample(m_solution);
            m_host = new VsHost(m_solution);
        }

        /// <summary>Copies the stand-in's sample solution to the folder.</summary>
        internal static void CopySample(string to)
        {
            string top = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(top, "SPVisualDev.slnx"))) top = Path.GetDirectoryName(top.TrimEnd('/'));
            CopyFolder(Path.Combine(top, "stubs/VisualStudio/sample"), to);
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            m_host.Close();
            Directory.Delete(m_solution, true);
        }

        XElement UserProperties(string project)
        {
            return XDocument.Load(Path.Combine(m_solution, project, project + ".csproj")).Descendants().Single(e => e.Name.LocalName == "UserProperties");
        }

        [Fact]
        public void A1_CommandsRegisteredAndEnabledOnlyOnSPVisualDevProject()
        {
            // Commands are named ProgID + "." + name, so this is ArtifactConfig of the add-in
            // SPVisualDev.Connect.
            VsCommand command = m_host.Dte.Commands.Single(c => c.Name == "SPVisualDev.Connect.ArtifactConfig");
            VsCommandBarPopup popup = m_host.Dte.CommandBars.Single(b => b.Name == "Project").Controls.OfType<VsCommandBarPopup>().Single();
            Assert.Equal("SPVisualDev", popup.Caption);
            Assert.Contains(popup.CommandBar.Controls, c => c.Command == command);

            Assert.True(m_host.IsEnabled("ArtifactConfig", "SPProject"));
            Assert.False(m_host.IsEnabled("ArtifactConfig", "PlainProject"));
            // A folder inside the SharePoint project is not a project node, so the command is off
            // there too.
            Assert.False(m_host.IsEnabled("ArtifactConfig", @"SPProject\12\TEMPLATE"));
            Assert.Throws<InvalidOperationException>(() => m_host.Exec("ArtifactConfig", "PlainProject"));
        }

        [Fact]
        public void A2_NewArtifactsProjectWritesSettingsThenArtifactConfigSavesThem()
        {
            using (DialogDriver driver = new DialogDriver(form =>
            {
                // Only the configuration screen has this control; every other dialog, such as the
                // success message, is just confirmed.
                if (form.Controls["WebPartsNSsuffix"] != null)
                {
                    form.Controls["WebPartsNSsuffix"].Text = "UI.Parts";
                    ((Button)form.Controls["btnSave"]).PerformClick();
                }
                else form.DialogResult = DialogResult.OK;
            }))
            {
                m_host.NewProject("SharePoint artifacts project.zip", "Artifacts");
                Assert.Equal(new[] { "Project succefully created", "Artifact config - Artifacts" }, driver.Titles);
            }

            XElement settings = UserProperties("Artifacts");
            Assert.Equal(9, settings.Attributes().Count(a => a.Name.LocalName.StartsWith(SettingPrefix)));
            // The key doubles the prefix: SettingPrefix + "SPVisualDev_ProjID" gives
            // "SPVisualDev_SPVisualDev_ProjID".
            Assert.Equal("SharePointArtifactsProject", (string)settings.Attribute(SettingPrefix + "SPVisualDev_ProjID"));
            Assert.Equal("UI.Parts", (string)settings.Attribute(SettingPrefix + "WebPartsNSsuffix"));
            Assert.True(Guid.TryParse((string)settings.Attribute(SettingPrefix + "WSPSolutionId"), out Guid id));
            Assert.True(Directory.Exists(Path.Combine(m_solution, "Artifacts/12/TEMPLATE/FEATURES")));

            // the saved setting is read back when the configuration screen opens again
            VsHost reopened = new VsHost(m_solution);
            string shown = null;
            // The screen is read and then cancelled, so nothing is saved again; reopened is a new
            // host over the same folder, so the value must come from the project file.
            using (new DialogDriver(form => { shown = form.Controls["WebPartsNSsuffix"].Text; form.DialogResult = DialogResult.Cancel; }))
                reopened.Exec("ArtifactConfig", "Artifacts");
            Assert.Equal("UI.Parts", shown);
        }

        [Fact]
        public void A2_RunWithoutProjectNameBacksOut()
        {
            // The backout must come from RunStarted. With an empty name the target folder is the
            // solution folder itself. Only a throw before the folder check, and outside its try,
            // leaves that folder untouched.
            Assert.Throws<WizardBackoutException>(() => m_host.NewProject("SharePoint artifacts project.zip", ""));
            Assert.Equal(new[] { "PlainProject", "SPProject" }, m_host.Dte.Solution.Projects.Select(p => p.Name));
        }

        [Fact]
        public void A3_NewFeatureAndWebPartDefinitionItems()
        {
            m_host.NewItem("SPVisualDev Feature.zip", @"SPProject\12\TEMPLATE\FEATURES", "News");
            XElement feature = XElement.Load(Path.Combine(m_solution, "SPProject/12/TEMPLATE/FEATURES/News/Feature.xml"));
            string id = (string)feature.Attribute("Id");
            Assert.Equal(id.ToUpperInvariant(), id);
            Assert.True(Guid.TryParse(id, out Guid parsed));
            Assert.Equal("News", (string)feature.Attribute("Title"));

            VsProjectItem webPart = m_host.NewItem("SPVisualDev Web Part definition (webpart).zip", @"SPProject\12\TEMPLATE\FEATURES\News", "NewsPart");
            Assert.Equal("NewsPart.webpart", webPart.Name);
            string definition = File.ReadAllText(Path.Combine(m_solution, "SPProject/12/TEMPLATE/FEATURES/News/NewsPart.webpart"));
            Assert.Contains("<type name=\"$typename$\" />", definition);
            Assert.Contains(">NewsPart<", definition);
        }
    }
}

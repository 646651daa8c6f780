/*
 * Drives add-in commands through a VsHost on a fresh copy of the sample solution, answers each
 * dialog they open through DialogDriver callbacks, and checks the results against the farm XML
 * exposed by the shared ServiceFixture. xunit builds a new instance for each test, so each test
 * gets its own solution folder and host from the constructor. Dispose closes the host, disposes
 * the window forms and then deletes the folder. Helpers walk tree nodes by their text, find
 * controls by name and read feature activation straight from the farm file, so assertions see what
 * the service saved rather than what the UI shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using SPVisualDev.VSAddin.Dialogs;
using SPVisualDev.VSAddin.UserControls;
using VisualStudio;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// The SharePoint explorer (A9), feature targets and the feature commands (A8), run through the
    /// Visual Studio stand-in on a copy of its sample solution, against the service on the sample farm.
    /// </summary>
    [Collection("service")]
    public class FeatureTargetsTests : IDisposable
    {
        const string HelloWeb = @"SPProject\12\TEMPLATE\FEATURES\HelloWeb";
        /// <summary>
        /// A unique temporary folder for each instance, so tests do not share a solution copy; the
        /// N format gives 32 hex digits with no dashes.
        /// </summary>
        readonly string m_solution = Path.Combine(Path.GetTempPath(), "spvd-sln-" + Guid.NewGuid().ToString("N"));
        readonly ServiceFixture m_service;
        readonly VsHost m_host;

        public FeatureTargetsTests(ServiceFixture service)
        {
            m_service = service;
            // The copy is made first because the host is opened on this folder.
            AddInTests.CopySample(m_solution);
            m_host = new VsHost(m_solution);
        }

        public void Dispose()
        {
            // The host and its windows are released before the folder is deleted on the last line.
            m_host.Close();
            foreach (VsWindow window in m_host.Dte.Windows) window.Form.Dispose();
            Directory.Delete(m_solution, true);
        }

        /// <summary>
        /// Expands the current node for each text in path and steps into its one child with exactly
        /// that text; Single fails the test if no child or several children match. The last node is
        /// expanded as well, so callers can read its children straight away.
        /// </summary>
        static TreeNode Expand(TreeNode node, params string[] path)
        {
            foreach (string text in path)
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
            }
            node.Expand();
            return node;
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Depth-first sequence of every descendant control, each followed by its own
            // descendants, so a PropertyGrid is found at any depth.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        static string[] Texts(TreeNode node) { return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }

        /// <summary>
        /// Searches all descendants by control Name; Single makes a missing or duplicated name fail
        /// the test.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true).Single(); }

        /// <summary>Runs the command, handing each dialog it shows to the answer, and returns the dialogs' titles.</summary>
        string[] Exec(string command, string path, Action<Form> answer)
        {
            // The driver is live only for this one Exec, so it catches just this command's
            // dialogs, and its titles are read before it is disposed.
            using (DialogDriver driver = new DialogDriver(answer))
            {
                m_host.Exec(command, path);
                return driver.Titles.ToArray();
            }
        }

        XElement Web(string url)
        {
            // Farm reloads the file on each call, so this reflects what the service last saved;
            // Url must match exactly, and Single fails on zero or several webs.
            return m_service.Farm.Descendants("Web").Single(w => (string)w.Attribute("Url") == url);
        }

        bool ActiveOn(string url)
        {
            // Ids are compared as Guid values rather than as strings, so letter case and brace
            // format do not matter; an Id that does not parse as a GUID throws.
            return Web(url).Elements("Features").Elements().Any(f => new Guid((string)f.Attribute("Id")) == new Guid("D96306C5-C01D-40B6-9394-1947E6E53A5B"));
        }

        [Fact]
        public void A9_SharePointExplorerBrowsesTheFarmAndShowsProperties()
        {
            string errors = "";
            // Each Error dialog has its text appended and is closed so browsing can go on; the
            // assert below then shows every collected message at once.
            using (new DialogDriver(form => { if (form.Text == "Error") { errors += form.Controls["txtError"].Text; form.Close(); } }))
                Browse();
            Assert.Equal("", errors);
        }

        void Browse()
        {
            m_host.Exec("SharePointExplorer", "SPProject");
            // The command must leave exactly one tool window, and that window's first control is
            // the explorer.
            UCSPExplorer explorer = (UCSPExplorer)Assert.Single(m_host.Dte.Windows).Form.Controls[0];
            TreeNode farm = explorer.TreeView.Nodes.Cast<TreeNode>().Single();
            Assert.Equal(new[] { "Web applications", "Farm features", "Installed features", "Solutions" }, Texts(farm));

            TreeNode site = Expand(farm, "Web applications", "SharePoint - 80", "Sites", "Team Site");
            Assert.Equal(new[] { "Title", "Body", "Expires", "Priority" }, Texts(Expand(site, "Lists", "Announcements", "Fields")));
            Assert.Equal(new[] { "AnnouncementsList" }, Texts(Expand(site, "Webs", "Team Site (root web)", "Web features", "Activated")));

            // Selection comes first, because the grid's SelectedObject read below has to describe
            // this node.
            explorer.TreeView.SelectedNode = Expand(site, "Lists", "Announcements");
            FarmExplorerObjectWrapper properties = (FarmExplorerObjectWrapper)All(explorer).OfType<PropertyGrid>().Single().SelectedObject;
            Assert.Equal("ExList", properties.Type);
            Assert.Equal("Announcements", ((System.Collections.Generic.IDictionary<string, string>)properties.ObjectProperties)["Title"]);
        }

        [Fact]
        public void A9_UnreachableServiceShowsTheErrorAndKeepsTheTree()
        {
            // Points the project at port 5999 instead of the fixture's 5667, so the explorer
            // cannot reach the service.
            File.WriteAllText(Path.Combine(m_solution, "SPProject/projsettings.xml"),
                "<Settings><DeployTargetServerAddress>localhost</DeployTargetServerAddress><DeployTargetServerPort>5999</DeployTargetServerPort></Settings>");
            // Titles are recorded in the order shown: the explorer window, then the Error dialog,
            // which is closed so the command can return.
            Assert.Equal(new[] { "SharePoint explorer - SPProject", "Error" }, Exec("SharePointExplorer", "SPProject", form => { if (form.Text == "Error") form.Close(); }));
            UCSPExplorer explorer = (UCSPExplorer)Assert.Single(m_host.Dte.Windows).Form.Controls[0];
            // After the failure the tree still holds its single Farm root node.
            Assert.Equal("Farm", explorer.TreeView.Nodes.Cast<TreeNode>().Single().Text);
        }

        /// <summary>FeatureTargets on HelloWeb: two sites from the tree, one typed URL; one site unticked, a non-http URL refused.</summary>
        void ChooseTargets(Form form)
        {
            // The input box opened by Add URL is owned by the targets dialog, whose Tag AddUrl has
            // set to the URL; a Tag that is not a string yields null through as.
            if (form is DialogInputBox)
            {
                ((DialogInputBox)form).InputText = form.Owner.Tag as string;
                form.DialogResult = DialogResult.OK;
                return;
            }
            UCSPExplorer explorer = Find<UCSPExplorer>(form, "ucspExplorer1");
            TreeNode sites = Expand(explorer.TreeView.Nodes[0], "Web applications", "SharePoint - 80", "Sites");
            foreach (string site in new[] { "Team Site", "Development" })
            {
                explorer.TreeView.SelectedNode = sites.Nodes.Cast<TreeNode>().Single(n => n.Text == site);
                Find<Button>(form, "btnAddToTargets").PerformClick();
            }
            foreach (string url in new[] { "ftp://localhost/projects", "", "http://localhost/projects/" })
                AddUrl(form, url);
            ListView targets = Find<ListView>(form, "lstTargets");
            // Unticking keeps Development in the list, and it is stored as a False entry rather
            // than removed.
            targets.Items.Cast<ListViewItem>().Single(i => i.Text == "Development").Checked = false;
            Find<Button>(form, "btnOK").PerformClick();
        }

        [Fact]
        public void A8_FeatureTargetsThenInstallActivateDeactivateUninstall()
        {
            Exec("FeatureTargets", HelloWeb, ChooseTargets);
            string[][] shown = null;
            // Reopening the dialog reads back what was saved: each target as name, URL and ticked
            // flag, in the order asserted below.
            Exec("FeatureTargets", HelloWeb, form => { shown = ((DialogTargets)form).Targets.ToArray(); form.Close(); });
            Assert.Equal(new[] { "Development|http://localhost/sites/dev|False",
                "http://localhost/projects/|http://localhost/projects/|True", "Team Site|http://localhost|True" },
                shown.Select(t => string.Join("|", t)));

            string error = null;
            // Activating before installing must raise exactly one Error dialog, whose text starts
            // with the not-installed message.
            Assert.Equal(new[] { "Error" }, Exec("ActivateFeature", HelloWeb, form => { error = form.Controls["txtError"].Text; form.Close(); }));
            Assert.StartsWith("Feature 'HelloWeb' is not installed in this farm.", error);

            m_host.Exec("InstallFeature", HelloWeb);
            Assert.Contains(m_service.Farm.Element("FeatureDefinitions").Elements(), d => (string)d.Attribute("Name") == "HelloWeb");
            m_host.Exec("ActivateFeature", HelloWeb);
            // Only ticked targets are activated: / and /projects, but not the unticked /sites/dev.
            Assert.Equal(new[] { true, true, false }, new[] { ActiveOn("/"), ActiveOn("/projects"), ActiveOn("/sites/dev") });
            m_host.Exec("DeactivateFeature", HelloWeb);
            Assert.False(ActiveOn("/") || ActiveOn("/projects"));
            m_host.Exec("UninstallFeature", HelloWeb);
            Assert.DoesNotContain(m_service.Farm.Element("FeatureDefinitions").Elements(), d => (string)d.Attribute("Name") == "HelloWeb");
        }

        /// <summary>Adds a typed URL through "Add URL", as ChooseTargets does.</summary>
        static void AddUrl(Form form, string url)
        {
            // The input box answers read this Tag through the box's Owner, which is how the URL
            // reaches the box that the click opens.
            form.Tag = url;
            Find<Button>(form, "btnAddURL").PerformClick();
        }

        static string Scope(Form form)
        {
            // Returns the scope whose radio button is checked; Single fails if none of them or
            // several are checked.
            return new[] { "Feature", "Project", "Solution" }.Single(s => Find<RadioButton>(form, "rdoApplyTargetsFor" + s).Checked);
        }

        [Fact]
        public void DialogTargetsKeepsTargetsPerScope()
        {
            Action<Form> inputBox = form => { ((DialogInputBox)form).InputText = form.Owner.Tag as string; form.DialogResult = DialogResult.OK; };
            Func<Action<DialogTargets>, Action<Form>> answer = a => form => { if (form is DialogInputBox) inputBox(form); else a((DialogTargets)form); };
            Func<DialogTargets, string> shown = t => Scope(t) + " " + t.Force + " " + string.Join(",", t.Targets.Select(x => x[1]));

            Exec("FeatureTargets", HelloWeb, answer(t =>
            {
                // On a fresh solution, HelloWeb opens in Project scope with Force off and no
                // targets, which leaves the trailing space.
                Assert.Equal("Project False ", shown(t));
                Find<RadioButton>(t, "rdoApplyTargetsForSolution").Checked = true;
                AddUrl(t, "http://localhost/sites/dev");
                t.Force = true;
                Find<Button>(t, "btnOK").PerformClick();
            }));
            // no entry of its own and no project targets: the solution's targets, and the stored Force
            Exec("FeatureTargets", @"SPProject\12\TEMPLATE\FEATURES\HelloFeature", answer(t =>
            {
                Assert.Equal("Solution True http://localhost/sites/dev", shown(t));
                Find<RadioButton>(t, "rdoApplyTargetsForFeature").Checked = true;
                AddUrl(t, "http://localhost");
                Find<Button>(t, "btnOK").PerformClick();
            }));
            // At project level the Feature scope is disabled and OK reads Save, yet the Solution
            // scope and targets saved above still show.
            Exec("FeatureTargets", "SPProject", answer(t =>
            {
                Assert.False(Find<RadioButton>(t, "rdoApplyTargetsForFeature").Enabled);
                Assert.Equal("Save", t.OKButtonText);
                Assert.Equal("Solution True http://localhost/sites/dev", shown(t));
                t.Close();
            }));

            string[] reopened = new string[2];
            Exec("FeatureTargets", HelloWeb, answer(t => { reopened[0] = shown(t); t.Close(); }));
            Exec("FeatureTargets", @"SPProject\12\TEMPLATE\FEATURES\HelloFeature", answer(t => { reopened[1] = shown(t); t.Close(); }));
            // HelloWeb, saved under Solution scope, shows the solution entry; HelloFeature keeps
            // its own Feature entry, together with the Force still stored from the first save.
            Assert.Equal(new[] { "Solution True http://localhost/sites/dev", "Feature True http://localhost" }, reopened);
        }
    }
}

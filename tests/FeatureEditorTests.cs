/*
 * Tests that drive the feature editor, the receiver class picker and the resource editor through
 * VsHost, and that call FeatureManager, ResourceStringContainer, ResourceHelper and Common
 * directly. The constructor copies the sample, opens the host and creates feature "News" from the
 * feature item template. Exec queues answers in m_answers; each form the command shows is recorded
 * in m_titles and handed the next queued answer, or Cancel when the queue is empty. An answer may
 * queue further answers for the dialogs it opens itself, and Exec fails if any answer is left
 * unused. Get and Set reach editor state by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using VisualStudio;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// The feature editor and the resource editor (A4, A6) through the Visual Studio stand-in, on a new
    /// feature of a copy of the sample solution; in the service's collection for its farm and 12 hive.
    /// </summary>
    [Collection("service")]
    public class FeatureEditorTests : IDisposable
    {
        static readonly XNamespace Sp = "http://schemas.microsoft.com/sharepoint/";
        /// <summary>
        /// Separate temp solution for each test instance; Dispose deletes it.
        /// </summary>
        readonly string m_solution = Path.Combine(Path.GetTempPath(), "spvd-fe-" + Guid.NewGuid().ToString("N"));
        readonly string m_feature;
        readonly VsHost m_host;
        /// <summary>
        /// FIFO: answers are used in the order forms appear, including forms opened from inside
        /// another answer.
        /// </summary>
        readonly Queue<Action<Form>> m_answers = new Queue<Action<Form>>();
        readonly List<string> m_titles = new List<string>();

        public FeatureEditorTests()
        {
            AddInTests.CopySample(m_solution);
            m_host = new VsHost(m_solution);
            // Adds "News" under the FEATURES folder from the item template zip; m_feature is the
            // file-system path of that same folder.
            m_host.NewItem("SPVisualDev Feature.zip", @"SPProject\12\TEMPLATE\FEATURES", "News");
            m_feature = Path.Combine(m_solution, "SPProject/12/TEMPLATE/FEATURES/News");
        }

        public void Dispose()
        {
            m_host.Close();
            Directory.Delete(m_solution, true);
        }

        /// <summary>Runs the command; each form it shows gets the next answer, after the form is up.</summary>
        void Exec(string command, params Action<Form>[] answers)
        {
            // Queued before the command runs, so the command's first form gets the first answer.
            foreach (Action<Form> answer in answers) m_answers.Enqueue(answer);
            using (new DialogDriver(form =>
            {
                m_titles.Add(form.Text);
                (m_answers.Count > 0 ? m_answers.Dequeue() : f => f.DialogResult = DialogResult.Cancel)(form);
            }))
                m_host.Exec(command, @"SPProject\12\TEMPLATE\FEATURES\News");
            // A leftover answer means an expected form never appeared.
            Assert.Empty(m_answers);
        }

        static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks the button, showing its tab first: a hidden button takes no click.</summary>
        static void Click(Form form, string name)
        {
            Button button = Control<Button>(form, name);
            // Selects every TabPage ancestor in its TabControl, so a button on a nested tab
            // becomes visible too.
            for (Control c = button; c != null; c = c.Parent)
                if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            button.PerformClick();
        }

        static object Get(object o, string name)
        {
            PropertyInfo p = o.GetType().GetProperty(name);
            // Tries a public property first, then a private instance field.
            return p != null ? p.GetValue(o, null) : o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Set(object o, string name, object value)
        {
            PropertyInfo p = o.GetType().GetProperty(name);
            // A string for a ResourceStringContainer property goes into the existing container's
            // RawString; a string for any other non-string property is converted by
            // TypeDescriptor; anything else is set as it is.
            if (value is string && p.PropertyType.Name == "ResourceStringContainer") Get(o, name).GetType().GetProperty("RawString").SetValue(Get(o, name), value, null);
            else p.SetValue(o, value is string && p.PropertyType != typeof(string) ? TypeDescriptorConvert(p.PropertyType, (string)value) : value, null);
        }

        static object TypeDescriptorConvert(Type type, string value)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromString(value);
        }

        static Action<Form> Answer(DialogResult result)
        {
            return f => f.DialogResult = result;
        }

        /// <summary>Picks the node "category\item" in the element selector.</summary>
        static Action<Form> Pick(string path)
        {
            return f =>
            {
                TreeView tree = Control<TreeView>(f, "treeView");
                string[] parts = path.Split('\\');
                // Two levels: the top node's text is the category and the child's text is the
                // item; Single fails on a missing or duplicate text.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == parts[0]).Nodes.Cast<TreeNode>().Single(n => n.Text == parts[1]);
                f.DialogResult = DialogResult.OK;
            };
        }

        /// <summary>Adds an element through the selector and sets the new sheet's properties.</summary>
        static void AddElement(Form editor, Queue<Action<Form>> answers, string path, params string[] properties)
        {
            // The answer is queued before the click, because the click opens the selector as a
            // dialog.
            answers.Enqueue(Pick(path));
            Click(editor, "btnPageElements_AddFeatureElement");
            // After the add, the property grid shows the new element's sheet.
            object sheet = Control<PropertyGrid>(editor, "grdPageElements_Properties").SelectedObject;
            // Arguments come as name, value pairs, so the count must be even.
            for (int i = 0; i < properties.Length; i += 2) Set(sheet, properties[i], properties[i + 1]);
        }

        static ListBox Elements(Form editor)
        {
            return Control<ListBox>(editor, "lstPageElements_ContainingElements");
        }

        XElement Xml(string file)
        {
            return XElement.Load(Path.Combine(m_feature, file));
        }

        [Fact]
        public void A4_FeatureEditorWritesFeatureManifestsAndFilesAndReadsThemBack()
        {
            Exec("FeatureEditor", editor =>
            {
                // Private field holding the feature's general properties.
                object info = Get(editor, "m_main_info");
                Set(info, "Title", "$Resources:News_Title;");
                Set(info, "Scope", "Site");
                // Answers Yes to the prompt that GenerateID shows.
                m_answers.Enqueue(Answer(DialogResult.Yes));
                Click(editor, "btnPageGeneral_GenerateID");
                AddElement(editor, m_answers, @"Content types\Custom", "ID", "0x0100A1B2C3D4E5F60718293A4B5C6D7E8F90", "Name", "NewsItem", "Group", "News");
                AddElement(editor, m_answers, @"Fields\Custom field", "Name", "NewsBody", "DisplayName", "Body");
                AddElement(editor, m_answers, @"List templates\Generic list", "Name", "NewsList", "OriginalType", "GenericList");
                AddElement(editor, m_answers, @"Modules\Custom module");
                AddElement(editor, m_answers, @"Web parts\Custom web part", "Name", "NewsPart", "Path", "NewsPart");
                AddElement(editor, m_answers, @"Custom actions\Custom action", "Id", "News.Action", "Title", "Go");
                // Answers Yes to confirm the removal that follows.
                m_answers.Enqueue(Answer(DialogResult.Yes));
                // The list shows "<Kind> name"; the custom action appears under its Title, Go.
                Elements(editor).SelectedItem = Elements(editor).Items.Cast<object>().Single(o => o.ToString() == "<CustomAction> Go");
                Click(editor, "btnPageElements_RemoveFeatureElement");
                // Entry in "name:id" form; only the id is checked in Feature.xml.
                Control<ComboBox>(editor, "cboPageActivationDep_FeatureToAdd").Text = "HelloFeature:7C9E0D1A-2B3C-4D5E-8F60-718293A4B5C6";
                Click(editor, "btnPageActivationDep_add");
                Click(editor, "btnOK");
            });

            XElement feature = Xml("Feature.xml");
            Assert.Equal("Site", (string)feature.Attribute("Scope"));
            Assert.Equal("$Resources:News_Title;", (string)feature.Attribute("Title"));
            Assert.NotEqual(Guid.Empty, Guid.Parse((string)feature.Attribute("Id")));
            Assert.Equal("7C9E0D1A-2B3C-4D5E-8F60-718293A4B5C6", (string)feature.Descendants(Sp + "ActivationDependency").Single().Attribute("FeatureId"));
            // Five elements: the custom action is gone and the web part is written as a Module;
            // sorting makes the check independent of order.
            Assert.Equal(new[] { "ContentType", "Field", "ListTemplate", "Module", "Module" },
                Xml("Elements.xml").Elements().Select(e => e.Name.LocalName).OrderBy(n => n));
            Assert.Equal("NewsItem", (string)Xml("Elements.xml").Element(Sp + "ContentType").Attribute("Name"));
            // The list template gets its own folder with schema.xml, which is registered as an
            // ElementFile.
            Assert.True(File.Exists(Path.Combine(m_feature, "NewsList/schema.xml")));
            Assert.Contains(@"NewsList\schema.xml", feature.Descendants(Sp + "ElementFile").Select(e => (string)e.Attribute("Location")));
            Assert.True(Directory.Exists(Path.Combine(m_feature, "Module")));
            // Web part code goes in the project namespace plus UI.WebParts plus the feature name.
            Assert.Contains("namespace SPProject.UI.WebParts.News", File.ReadAllText(Path.Combine(m_feature, "NewsPart/NewsPart.cs")));
            Assert.Contains("<type name=\"SPProject.UI.WebParts.News.NewsPart, SPProject\" />", File.ReadAllText(Path.Combine(m_feature, "NewsPart/NewsPart.webpart")));

            string[] shown = null;
            Exec("FeatureEditor", editor =>
            {
                shown = Elements(editor).Items.Cast<object>().Select(o => o.ToString()).ToArray();
                // OK for the prompt that Cancel shows.
                m_answers.Enqueue(Answer(DialogResult.OK));
                Click(editor, "btnCancel");
            });
            // Reading the feature back lists the five elements in this order.
            Assert.Equal(new[] { "<ContentType> NewsItem", "<Field> NewsBody", "<ListTemplate> NewsList", "<Module> Module", "<Module> NewsPart" }, shown);
        }

        /// <summary>The grid entry of .NET's property grid, which the receiver class editor asks for its grid; Mono's has no OwnerGrid.</summary>
        class GridContext : ITypeDescriptorContext
        {
            /// <summary>
            /// Only OwnerGrid, Instance and PropertyDescriptor carry values; the rest return null
            /// or do nothing.
            /// </summary>
            public PropertyGrid OwnerGrid { get; set; }
            public object Instance { get; set; }
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public IContainer Container { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void A5_ReceiverClassesOfAListTemplateAreRegisteredAndFollowARename()
        {
            string receiver = Path.Combine(m_solution, "SPProject/NewsReceiver.cs");
            // A receiver class at the project root, in namespace SPProject.Receivers, overriding
            // ItemAdded.
            File.WriteAllText(receiver, "using Microsoft.SharePoint;\nnamespace SPProject.Receivers\n{\n    public class NewsReceiver : SPItemEventReceiver\n    {\n"
                + "        public override void ItemAdded(SPItemEventProperties properties) { }\n    }\n}\n");
            Exec("FeatureEditor", editor =>
            {
                AddElement(editor, m_answers, @"List templates\Generic list", "Name", "NewsList", "OriginalType", "GenericList");
                PropertyGrid grid = Control<PropertyGrid>(editor, "grdPageElements_Properties");
                m_answers.Enqueue(Answer(DialogResult.OK));
                // Creates a new key file in the key file dialog and closes it with OK.
                m_answers.Enqueue(f => { Click(f, "btnNew"); f.DialogResult = DialogResult.OK; });
                m_answers.Enqueue(Answer(DialogResult.OK));
                // each build of the project ends in the service's install into the GAC, which stops at fusion.dll
                m_answers.Enqueue(Answer(DialogResult.OK));
                m_answers.Enqueue(f =>
                {
                    TreeView classes = Control<TreeView>(f, "ClassesTreeView");
                    // Nodes are looked up by key: project name, then namespace, then full class
                    // name.
                    TreeNode ns = classes.Nodes[0].Nodes["SPProject"].Nodes["SPProject.Receivers"];
                    ns.Expand();
                    classes.SelectedNode = ns.Nodes["SPProject.Receivers.NewsReceiver"];
                    Click(f, "btnAdd");
                    // Adds the selected class, then creates its registration.
                    Click(f, "btnCreate");
                    f.DialogResult = DialogResult.OK;
                });
                m_answers.Enqueue(Answer(DialogResult.OK));
                PropertyDescriptor property = TypeDescriptor.GetProperties(grid.SelectedObject)["EventReceiverClasses"];
                UITypeEditor editorOfClasses = (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
                // Runs the property's UITypeEditor as the grid would, with no service provider,
                // and stores the edited value back on the element.
                property.SetValue(grid.SelectedObject, editorOfClasses.EditValue(new GridContext { OwnerGrid = grid, Instance = grid.SelectedObject, PropertyDescriptor = property }, null, property.GetValue(grid.SelectedObject)));
                Click(editor, "btnOK");
            });
            Assert.Equal(new[] { "News", "Add new element", "Prompt", "Select key file", "Prompt", "Error", "Event receiver classes", "Error" }, m_titles);
            // Category is the new feature's Id without hyphens plus "_NEWSLIST".
            string category = ((string)Xml("Feature.xml").Attribute("Id")).Replace("-", "") + "_NEWSLIST";
            Assert.Contains("[System.ComponentModel.Category(\"" + category + "\")]", File.ReadAllText(receiver));
            // The attribute goes on the existing receiver and on the generated
            // CodeFiles/NewsList.cs.
            Assert.Contains("[System.ComponentModel.Category(\"" + category + "\")]", File.ReadAllText(Path.Combine(m_feature, "CodeFiles/NewsList.cs")));
            XElement registration = Xml("Elements.xml").Element(Sp + "Receivers").Element(Sp + "Receiver");
            Assert.Equal("SPProject.Receivers.NewsReceiver", (string)registration.Element(Sp + "Class"));
            // The signed project gives the registered assembly name a public key token.
            Assert.DoesNotContain("PublicKeyToken=null", (string)registration.Element(Sp + "Assembly"));

            // Renames the class in the source text only; the refresh must update the registered
            // Class.
            File.WriteAllText(receiver, File.ReadAllText(receiver).Replace("NewsReceiver", "NewsAdded"));
            Exec("RefreshEventReceivers", Answer(DialogResult.OK));
            Assert.Equal(new[] { "SPProject.Receivers.NewsAdded" }, Xml("Elements.xml").Descendants(Sp + "Class").Select(c => c.Value));
        }

        /// <summary>Adds or sets an entry in the resource editor's open file, as typing in its grid does.</summary>
        static void SetEntry(Form editor, string name, string value)
        {
            // The resource editor's open file is an XmlDataDocument; Rows.Find on its data table
            // looks rows up by name.
            System.Data.DataTable data = ((System.Xml.XmlDataDocument)Get(editor, "m_res_file_xml_doc")).DataSet.Tables["data"];
            System.Data.DataRow row = data.Rows.Find(name);
            // A missing entry is added as a new row.
            if (row == null) { row = data.NewRow(); row["name"] = name; data.Rows.Add(row); }
            row["value"] = value;
        }

        static void SelectCulture(Form editor, string culture)
        {
            ListView cultures = Control<ListView>(editor, "lvwAvailableCultures");
            cultures.Items.Cast<ListViewItem>().Single(i => i.Text == culture).Selected = true;
        }

        static Action<Form> NewCulture(string culture)
        {
            return f =>
            {
                ComboBox box = f.Controls.OfType<ComboBox>().Single();
                // Culture items start with the culture name followed by a space.
                box.SelectedItem = box.Items.Cast<string>().First(c => c.StartsWith(culture + " "));
                f.DialogResult = DialogResult.OK;
            };
        }

        [Fact]
        public void A6_ResourceEditorKeepsCulturesAndEntriesAndSelectModeGivesResourceString()
        {
            Exec("FeatureEditor", editor =>
            {
                // This answer is for the resource editor that btnResourceEditor opens; it queues
                // answers for the dialogs it opens.
                m_answers.Enqueue(resources =>
                {
                    // The new-file dialog gets the feature's Resources folder.
                    m_answers.Enqueue(f => { f.Controls.OfType<ComboBox>().Single().Text = @"<Feature folder>\Resources"; Click(f, "btnOK"); });
                    Click(resources, "btnNewResourceFile");
                    SetEntry(resources, "News_Title", "News");
                    // Yes for the prompt shown before the culture picker.
                    m_answers.Enqueue(Answer(DialogResult.Yes));
                    m_answers.Enqueue(NewCulture("de-DE"));
                    Click(resources, "btnAddNewCulture");
                    SetEntry(resources, "News_Title", "Nachrichten");
                    m_answers.Enqueue(Answer(DialogResult.Yes));
                    m_answers.Enqueue(NewCulture("fr-FR"));
                    Click(resources, "btnAddNewCulture");
                    // OK for the delete confirmation; fr-FR, the culture added last, is removed,
                    // leaving only the neutral and de-DE files.
                    m_answers.Enqueue(Answer(DialogResult.OK));
                    Click(resources, "btnDeleteCulture");
                    Click(resources, "btnOK");
                });
                Click(editor, "btnResourceEditor");

                PropertyGrid grid = Control<PropertyGrid>(editor, "grdPageGeneral_MainInfo");
                // Selects the Title row among its sibling grid items.
                grid.SelectedGridItem = grid.SelectedGridItem.Parent.GridItems.Cast<GridItem>().Single(i => i.Label == "Title");
                m_answers.Enqueue(resources =>
                {
                    // The change-file dialog takes the first file in its list.
                    m_answers.Enqueue(f => { f.Controls.OfType<ComboBox>().Single().SelectedIndex = 0; Click(f, "btnOK"); });
                    Click(resources, "btnChangeResourceFile");
                    // Selects the first entry row, News_Title, before accepting.
                    Control<DataGridView>(resources, "dgvGridView").Rows[0].Selected = true;
                    Click(resources, "btnOK");
                });
                Click(editor, "btnPageGeneral_PickResource");
                Click(editor, "btnOK");
            });

            string folder = Path.Combine(m_feature, "Resources");
            Assert.Equal(new[] { "Resources.de-DE.resx", "Resources.resx" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal("News", Value(Path.Combine(folder, "Resources.resx"), "News_Title"));
            Assert.Equal("Nachrichten", Value(Path.Combine(folder, "Resources.de-DE.resx"), "News_Title"));
            // Picking gives a reference to the feature's _Res file and the chosen key.
            Assert.Equal("$Resources:_Res,News_Title;", (string)Xml("Feature.xml").Attribute("Title"));
        }

        static string Value(string resx, string name)
        {
            return XElement.Load(resx).Elements("data").Single(d => (string)d.Attribute("name") == name).Element("value").Value;
        }

        EnvDTE.ProjectItem FeatureFolder()
        {
            return Dispatch.Of<EnvDTE.ProjectItem>((VsProjectItem)m_host.Find(@"SPProject\12\TEMPLATE\FEATURES\News"));
        }

        [Fact]
        public void FeatureManagerWritesEveryElementKindAndReadsItBack()
        {
            Guid dependency = Guid.NewGuid();
            // Works on the DTE ProjectItem of the feature folder; ReadContent runs before any
            // change.
            SPVisualDev.VSAddin.Dialogs.FeatureManager manager = new SPVisualDev.VSAddin.Dialogs.FeatureManager(FeatureFolder());
            manager.ReadContent();
            int first = manager.AddElement(null, "<ListTemplate Name=\"L\" Type=\"10001\"/>").ID;
            foreach (string element in new[] { "<ContentType ID=\"0x0100AB\" Name=\"C\"><FieldRefs/></ContentType>", "<Module Name=\"M\"/>",
                "<ListInstance Title=\"I\"/>", "<CustomAction Id=\"A\"/>" })
                manager.AddElement(null, element);
            // Puts the field into its own Fields.xml instead of Elements.xml.
            manager.AddElement("Fields.xml", "<Field ID=\"{5A5E2E1E-0C7B-4C11-9D0E-2B7F3A1C9D10}\" Name=\"F\"/>");
            manager.ActivationDependencies.Add(dependency);
            manager.FeatureScope = "Site";
            manager.FeatureHidden = true;
            // Writes every element, the dependency, the scope and the hidden flag to disk.
            manager.WriteContent(true);

            SPVisualDev.VSAddin.Dialogs.FeatureManager again = new SPVisualDev.VSAddin.Dialogs.FeatureManager(FeatureFolder());
            again.ReadContent();
            // A fresh reader returns the elements in the order they were added, each with its
            // file.
            Assert.Equal(new[] { "ListTemplate@Elements.xml", "ContentType@Elements.xml", "Module@Elements.xml", "ListInstance@Elements.xml",
                "CustomAction@Elements.xml", "Field@Fields.xml" }, again.GetAllElements().Select(e => e.ElementName + "@" + e.ElementFileName));
            // The content type's empty FieldRefs child is kept.
            Assert.NotNull(Xml("Elements.xml").Element(Sp + "ContentType").Element(Sp + "FieldRefs"));
            Assert.Equal(dependency, again.ActivationDependencies.Single());
            Assert.Equal("Site", again.FeatureScope);
            Assert.True(again.FeatureHidden);

            again.AddElement(null, "<Module Name=\"N\"/>");
            // Removes the third element, Module M, by its ID; the file then holds no Module at
            // all.
            again.RemoveElement(again.GetAllElements().ElementAt(2).ID, true);
            Assert.Equal(new[] { "ListTemplate", "ContentType", "ListInstance", "CustomAction" }, Xml("Elements.xml").Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void ResourceStringResolvesPerCultureFileAndCultureOnlyFiles()
        {
            Type container = typeof(SPVisualDev.Connect).Assembly.GetType("SPVisualDev.VSAddin.ResourceStringContainer");
            // Builds a container from the raw string, default file and feature folder, then asks
            // it for the value in one culture.
            Func<string, string, string, string> value = (raw, defaultFile, culture) =>
                (string)container.GetMethod("GetValue").Invoke(Activator.CreateInstance(container, raw, defaultFile, FeatureFolder()), new object[] { culture });
            // a project without 12\Resources reads a shared file from the 12 hive
            Assert.Equal("Title", value("$Resources:core,core_title;", "", ""));

            Directory.CreateDirectory(Path.Combine(m_feature, "Resources"));
            Directory.CreateDirectory(Path.Combine(m_solution, "SPProject/12/Resources"));
            WriteResx(Path.Combine(m_feature, "Resources/Resources.resx"), "Title", "News");
            WriteResx(Path.Combine(m_feature, "Resources/Resources.de-DE.resx"), "Title", "Nachrichten");
            WriteResx(Path.Combine(m_solution, "SPProject/12/Resources/Shared.de-DE.resx"), "Title", "Gemeinsam");

            Assert.Equal("News", value("$Resources:_Res,Title;", "", ""));
            // No file named: the default file _Res is used, in de-DE.
            Assert.Equal("Nachrichten", value("$Resources:Title;", "_Res", "de-DE"));
            // A culture with no file gives null.
            Assert.Null(value("$Resources:Title;", "_Res", "fr-FR"));
            // 12\Resources holds only Shared.de-DE.resx, with no neutral file, and that is enough.
            Assert.Equal("Gemeinsam", value("$Resources:Shared,Title;", "", "de-DE"));
            // A string with no $Resources: prefix comes back unchanged.
            Assert.Equal("plain", value("plain", "_Res", "de-DE"));

            // the cultures of a file whose name holds a dot; a sibling whose rest names no culture is none
            foreach (string file in new[] { "My.Shared.resx", "My.Shared.de-DE.resx", "My.Shared.old.resx" })
                WriteResx(Path.Combine(m_solution, "SPProject/12/Resources", file), "Title", file);
            // Private static helper, reached by reflection.
            MethodInfo cultures = typeof(SPVisualDev.Connect).Assembly.GetType("SPVisualDev.ResourceHelper").GetMethod("GetAllAvailableCultures", BindingFlags.NonPublic | BindingFlags.Static);
            // Gives the neutral culture ("") and de-DE; "old" in My.Shared.old.resx is not a
            // culture.
            Assert.Equal(new[] { "", "de-DE" }, ((System.Collections.IEnumerable)cultures.Invoke(null, new object[] { "$Resources:My.Shared,Title;", "", FeatureFolder() }))
                .Cast<object>().Select(c => ((System.Globalization.CultureInfo)c.GetType().GetField("Culture").GetValue(c)).Name).OrderBy(n => n));

            // a culture file that exists, of the feature or of 12\Resources, is not added again
            MethodInfo add = typeof(SPVisualDev.Connect).Assembly.GetType("SPVisualDev.Common").GetMethod("AddNewCulture");
            // First the feature folder with file "Resources", then null, meaning the project's
            // 12\Resources with "Shared"; both de-DE files exist.
            foreach (EnvDTE.ProjectItem feature in new[] { FeatureFolder(), null })
                Assert.Contains("exists already", Assert.Throws<TargetInvocationException>(() =>
                    add.Invoke(null, new object[] { feature == null ? "Shared" : "Resources", "de-DE", FeatureFolder().ContainingProject, feature })).InnerException.Message);
            // The refused add leaves the existing file unchanged.
            Assert.Equal("Gemeinsam", Value(Path.Combine(m_solution, "SPProject/12/Resources/Shared.de-DE.resx"), "Title"));
        }

        static void WriteResx(string path, string name, string value)
        {
            // The resx is written when the writer is disposed.
            using (System.Resources.ResXResourceWriter writer = new System.Resources.ResXResourceWriter(path))
                writer.AddResource(name, value);
        }

        [Fact]
        public void EditorStaysOpenWhenTheFolderOfANewListTemplateExists()
        {
            // A folder named after the coming list template already exists, so the first save
            // fails.
            Directory.CreateDirectory(Path.Combine(m_feature, "One"));
            Exec("FeatureEditor", editor =>
            {
                AddElement(editor, m_answers, @"List templates\Generic list", "Name", "One", "OriginalType", "GenericList");
                // OK for the error; the editor stays open and the element can be renamed.
                m_answers.Enqueue(Answer(DialogResult.OK));
                Click(editor, "btnOK");
                Set(Elements(editor).Items.Cast<object>().Last(), "Name", "Two");
                Click(editor, "btnOK");
            });
            Assert.Equal("Two", (string)Xml("Elements.xml").Element(Sp + "ListTemplate").Attribute("Name"));
            Assert.True(Directory.Exists(Path.Combine(m_feature, "Two")));
        }

        [Fact]
        public void EditorRefusesTwoListTemplatesOfOneTypeAndWarnsOfContentTypeWithoutGroup()
        {
            string before = File.ReadAllText(Path.Combine(m_feature, "Elements.xml"));
            Exec("FeatureEditor", editor =>
            {
                AddElement(editor, m_answers, @"List templates\Generic list", "Name", "One", "OriginalType", "GenericList");
                // The second template gets the same Type, 10001, as the first; saving then fails
                // validation.
                AddElement(editor, m_answers, @"List templates\Generic list", "Name", "Two", "OriginalType", "GenericList", "Type", "10001");
                m_answers.Enqueue(Answer(DialogResult.OK));
                Click(editor, "btnOK");
                Set(Elements(editor).Items.Cast<object>().Last(), "Type", "10002");
                AddElement(editor, m_answers, @"Content types\Custom", "ID", "0x0100AB", "Name", "NoGroup");
                // A content type without Group gets a warning; Cancel returns to the editor.
                m_answers.Enqueue(Answer(DialogResult.Cancel));
                Click(editor, "btnOK");
                // OK confirms leaving without saving.
                m_answers.Enqueue(Answer(DialogResult.OK));
                Click(editor, "btnCancel");
            });
            // Two validation errors: duplicate type, then the content type without a group.
            Assert.Equal(2, m_titles.Count(t => t == "Validation error."));
            // Elements.xml is unchanged because nothing was saved.
            Assert.Equal(before, File.ReadAllText(Path.Combine(m_feature, "Elements.xml")));
        }
    }
}

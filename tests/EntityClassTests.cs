/*
 * Tests of the add-in's MakeEntityClasses and ImportSPDlls commands, run through VsHost on a fresh
 * copy of the sample solution. AddFeature writes a feature folder with its manifest and elements
 * file. Compile uses Roslyn to check generated code against SPDevExtensions and
 * Microsoft.SharePoint from the test's bin folder, or to emit a project assembly beside copies of
 * them. Build runs the solution build through the DTE object. MakeEntityClasses answers every form
 * with Yes and returns the dialog titles, which separates a first run (one prompt) from a rerun
 * (none).
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using VisualStudio;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// Entity classes and SharePoint references (A12): MakeEntityClasses and ImportSPDlls run through the
    /// Visual Studio stand-in on a copy of its sample solution, against the sample farm and its service.
    /// </summary>
    [Collection("service")]
    public class EntityClassTests : IDisposable
    {
        /// <summary>
        /// Host-style prefix ending in a backslash; callers append a feature name or file, and
        /// FilePath converts the separators.
        /// </summary>
        const string Features = @"SPProject\12\TEMPLATE\FEATURES\";
        readonly string m_solution = Path.Combine(Path.GetTempPath(), "spvd-sln-" + Guid.NewGuid().ToString("N"));
        readonly ServiceFixture m_service;
        readonly VsHost m_host;

        public EntityClassTests(ServiceFixture service)
        {
            m_service = service;
            AddInTests.CopySample(m_solution);
            m_host = new VsHost(m_solution);
        }

        public void Dispose()
        {
            m_host.Close();
            Directory.Delete(m_solution, true);
        }

        /// <summary>
        /// Turns a host-style path into a file path under the copy, e.g.
        /// "SPProject\bin\SPProject.dll" becomes &lt;solution&gt;/SPProject/bin/SPProject.dll.
        /// </summary>
        string FilePath(string path) { return Path.Combine(m_solution, path.Replace('\\', '/')); }

        /// <summary>A feature folder with the given Id holding Feature.xml and elements.xml with these elements.</summary>
        void AddFeature(string name, string id, string elements)
        {
            Directory.CreateDirectory(FilePath(Features + name));
            // The manifest names elements.xml in lower case as its only element manifest, with
            // Scope fixed to Web and the title equal to the folder name.
            File.WriteAllText(FilePath(Features + name + @"\Feature.xml"), "<Feature Id=\"" + id + "\" Title=\"" + name + "\" Scope=\"Web\" xmlns=\"http://schemas.microsoft.com/sharepoint/\">"
                + "<ElementManifests><ElementManifest Location=\"elements.xml\" /></ElementManifests></Feature>");
            File.WriteAllText(FilePath(Features + name + @"\elements.xml"), "<Elements xmlns=\"http://schemas.microsoft.com/sharepoint/\">" + elements + "</Elements>");
        }

        /// <summary>Compiles C# against SPDevExtensions and Microsoft.SharePoint, into the file when one is given (with both beside it, as a build copies them); returns the errors.</summary>
        static string[] Compile(string output, params string[] sources)
        {
            // Folder the test assemblies and their referenced DLLs run from.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string[] libraries = { Path.Combine(bin, "SPDevExtensions.dll"), Path.Combine(bin, "Microsoft.SharePoint.dll") };
            // The assembly takes the output file's name, or "Check" when only checking; references
            // are both libraries plus the core library that holds object.
            CSharpCompilation compilation = CSharpCompilation.Create(output == null ? "Check" : Path.GetFileNameWithoutExtension(output), sources.Select(s => CSharpSyntaxTree.ParseText(s)),
                libraries.Concat(new[] { typeof(object).Assembly.Location }).Select(f => MetadataReference.CreateFromFile(f)), new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            if (output != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(output));
                // The Emit result is not read; errors come from GetDiagnostics below in either
                // case.
                compilation.Emit(output);
                // Copies both libraries beside the output, overwriting, as a build does.
                foreach (string library in libraries) File.Copy(library, Path.Combine(Path.GetDirectoryName(output), Path.GetFileName(library)), true);
            }
            // Only errors are returned, warnings are dropped; an empty array means the sources
            // compiled.
            return compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString()).ToArray();
        }

        string[] MakeEntityClasses(string path)
        {
            // Every form is answered Yes; the titles are read before the driver is disposed.
            using (DialogDriver driver = new DialogDriver(form => form.DialogResult = DialogResult.Yes))
            {
                m_host.Exec("MakeEntityClasses", path);
                return driver.Titles.ToArray();
            }
        }

        /// <summary>
        /// Escape makes brackets and parentheses match literally; matches do not overlap.
        /// </summary>
        static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

        /// <summary>Builds SPProject as Visual Studio's Build command does, answering its dialogs; true when it built.</summary>
        bool Build()
        {
            using (new DialogDriver(form => form.DialogResult = DialogResult.OK))
            {
                VsSolutionBuild build = m_host.Dte.Solution.SolutionBuild;
                // The last argument waits for the build to finish; LastBuildInfo is the number of
                // projects that failed, so 0 means success.
                build.BuildProject(build.ActiveConfiguration.Name, ((VsProject)m_host.Find("SPProject")).UniqueName, true);
                return build.LastBuildInfo == 0;
            }
        }

        [Fact]
        public void A12_MakeEntityClassesGeneratesTheClassesOnceAndRegistersSPDevExtensions()
        {
            // One Integer field, a content type whose name holds a space, and a list instance.
            AddFeature("News", "7E3A9C21-4B5D-4F60-8A71-92B3C4D5E6F8", "<Field ID=\"{C1D2E3F4-A5B6-4C7D-8E9F-0A1B2C3D4E5F}\" Name=\"Priority\" Type=\"Integer\" />"
                + "<ContentType ID=\"0x0104\" Name=\"News Item\" /><ListInstance Title=\"News\" Url=\"Lists/News\" FeatureId=\"50B58AEB-72F9-47FB-8071-25CFD510AB60\" TemplateType=\"104\" />");
            // signed with a key of its own, as event receivers require
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024))
                File.WriteAllBytes(FilePath(@"SPProject\SPProject.snk"), key.ExportCspBlob(true));
            // Sets the key file and signing through the project's properties, so Build produces a
            // signed SPProject.dll.
            VsProperties properties = ((VsProject)m_host.Find("SPProject")).Properties;
            properties.Item("AssemblyOriginatorKeyFile").Value = "SPProject.snk";
            properties.Item("SignAssembly").Value = true;
            // The build must come first: Feature.xml later receives the full name of
            // bin\SPProject.dll.
            Assert.True(Build());

            // A first run shows exactly one dialog, titled Prompt.
            Assert.Equal(new[] { "Prompt" }, MakeEntityClasses(Features + "News"));
            string code = File.ReadAllText(FilePath(Features + @"News\News.cs"));
            Assert.Contains("namespace SPProject.News", code);
            // An Integer field becomes a class over int?.
            Assert.Contains("public class Priority : WSSField<Priority, int?>", code);
            // "News Item" becomes NewsItem, with the space removed.
            Assert.Contains("public class NewsItem : WSSContentType<NewsItem>", code);
            Assert.Contains("public class News : WSSListInstance<News>", code);
            // The generated code compiles on its own against both libraries.
            Assert.Empty(Compile(null, code));
            XElement project = XElement.Load(FilePath(@"SPProject\SPProject.csproj"));
            Assert.Contains(project.Descendants(), e => e.Name.LocalName == "Reference" && (string)e.Attribute("Include") == "SPDevExtensions");
            // The command adds a reference to SPDevExtensions and registers it as an included
            // assembly in UserProperties.
            Assert.Equal("SPDevExtensions", (string)project.Descendants().Single(e => e.Name.LocalName == "UserProperties").Attribute("SPVisualDev_IncludedAssemblies"));
            XElement feature = XElement.Load(FilePath(Features + @"News\Feature.xml"));
            // The feature receiver is pointed at the library's base receiver class.
            Assert.Equal("SPDevExtensions.WSSTES.WSSFeatureReceiverBase", (string)feature.Attribute("ReceiverClass"));
            // The WSSTES_AssemblyToLoad property holds the built assembly's full name, public key
            // token included.
            Assert.Equal(AssemblyName.GetAssemblyName(FilePath(@"SPProject\bin\SPProject.dll")).FullName,
                (string)feature.Descendants().Single(e => (string)e.Attribute("Key") == "WSSTES_AssemblyToLoad").Attribute("Value"));

            // Snapshot taken so the rerun can be shown to leave Feature.xml untouched.
            string featureXml = File.ReadAllText(FilePath(Features + @"News\Feature.xml"));
            // Running the command on the generated .cs shows no dialog and rewrites neither file.
            Assert.Empty(MakeEntityClasses(Features + @"News\News.cs"));
            Assert.Equal(code, File.ReadAllText(FilePath(Features + @"News\News.cs")));
            Assert.Equal(featureXml, File.ReadAllText(FilePath(Features + @"News\Feature.xml")));
            // The project still builds with the generated code and the new reference.
            Assert.True(Build());
        }

        [Fact]
        public void A12_ImportSPDllsCopiesTheServersSharePointAssemblyAndReferencesIt()
        {
            string projectFile = FilePath(@"SPProject\SPProject.csproj");
            // Removes the SharePoint reference so the import must add it.
            File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace("<Reference Include=\"Microsoft.SharePoint\" />", ""));

            m_host.Exec("ImportSPDlls", "SPProject");

            // A byte-for-byte match with the copy in the farm hive's ISAPI folder.
            Assert.Equal(File.ReadAllBytes(Path.Combine(m_service.Hive, "ISAPI/Microsoft.SharePoint.dll")), File.ReadAllBytes(FilePath(@"SPProject\SPDlls\Microsoft.SharePoint.dll")));
            XElement reference = XElement.Load(projectFile).Descendants().Single(e => e.Name.LocalName == "Reference" && (string)e.Attribute("Include") == "Microsoft.SharePoint");
            // The new reference's HintPath is relative to the project.
            Assert.Equal(@"SPDlls\Microsoft.SharePoint.dll", reference.Elements().Single(e => e.Name.LocalName == "HintPath").Value);
        }

        /// <summary>
        /// Each kind of element gets its class: fields by type, the content type, list instance (named by
        /// its URL without spaces) and list template with the fields of their deployed definitions (a field
        /// class already built into the project is derived from); a rerun finds the classes by their
        /// attributes, whatever their name.
        /// </summary>
        [Fact]
        public void EntityClassesOfEachKindFromTheFarmsDefinitions()
        {
            // Five field types, a content type name with a $Resources: prefix, a list URL with a
            // space, and a list template.
            AddFeature("Lists", "50B58AEB-72F9-47FB-8071-25CFD510AB60", "<Field ID=\"{C1D2E3F4-A5B6-4C7D-8E9F-0A1B2C3D4E5F}\" Name=\"Priority\" Type=\"Integer\" />"
                + "<Field ID=\"{D2E3F4A5-B6C7-4D8E-9F0A-1B2C3D4E5F60}\" Name=\"Reviewed\" Type=\"Boolean\" /><Field ID=\"{E3F4A5B6-C7D8-4E9F-8A1B-2C3D4E5F6071}\" Name=\"Rating\" Type=\"Number\" />"
                + "<Field ID=\"{F4A5B6C7-D8E9-4F0A-9B2C-3D4E5F607182}\" Name=\"Due\" Type=\"DateTime\" /><Field ID=\"{A5B6C7D8-E9F0-4A1B-8C3D-4E5F60718293}\" Name=\"Place\" Type=\"Location\" />"
                + "<ContentType ID=\"0x0104\" Name=\"$Resources:News Item\" /><ListInstance Title=\"News\" Url=\"Lists/Team News\" FeatureId=\"50B58AEB-72F9-47FB-8071-25CFD510AB60\" TemplateType=\"104\" />"
                + "<ListTemplate Name=\"Announce\" Type=\"104\" />");
            // A field class marked with an attribute ID; it is compiled into bin\SPProject.dll so
            // the generator finds it there.
            string bodyField = "namespace SPProject { [SPDevExtensions.WSSTES.WSSFieldAttributes(ID = \"0b2495bb-9075-4d08-a007-259454112661\")] "
                + "public class BodyField : SPDevExtensions.WSSTES.WSSField<BodyField, string> { } }";
            // Compile's error list is not checked here; only the emitted assembly matters.
            Compile(FilePath(@"SPProject\bin\SPProject.dll"), bodyField);

            MakeEntityClasses(Features + "Lists");
            string code = File.ReadAllText(FilePath(Features + @"Lists\Lists.cs"));
            // BodyField is compiled along with the code because the generated Body class derives
            // from it.
            Assert.Empty(Compile(null, code, bodyField));
            // Type map checked here: Integer to int?, Boolean to bool?, Number to double?,
            // DateTime to DateTime, Location to string.
            foreach (string field in new[] { "Priority, int?", "Reviewed, bool?", "Rating, double?", "Due, DateTime", "Place, string" })
                Assert.Contains("public class " + field.Split(',')[0] + " : WSSField<" + field + ">", code);
            // 8 is the five fields plus the content type, list instance and list template; the
            // feature id is written in lower case.
            Assert.Equal(8, Count(code, "[WSSFeatureAssociation(ID = \"50b58aeb-72f9-47fb-8071-25cfd510ab60\")]"));
            // The $Resources: prefix is dropped from the name; removing \r makes the check
            // independent of line endings.
            Assert.Contains("[WSSContentTypeAttributes(ID = \"0x0104\")]\n    public class NewsItem : WSSContentType<NewsItem>", code.Replace("\r", ""));
            // The class is named from the URL's last segment with spaces removed: "Lists/Team
            // News" gives TeamNews.
            Assert.Contains("[WSSListInstanceAttributes(WebRelURL = \"Lists/Team News\")]\n    public class TeamNews : WSSListInstance<TeamNews>", code.Replace("\r", ""));
            Assert.Contains("[WSSListTemplateAttributes(InternalName = \"Announce\")]\n    public class Announce : WSSListTemplate<Announce>", code.Replace("\r", ""));
            // Announcement's Body and Expires and its parent Item's Title, in the content type and both lists
            Assert.Equal(3, Count(code, "public FieldValuesStruct FieldValues = new FieldValuesStruct();"));
            Assert.Equal(3, Count(code, "public DateTime Expires"));
            Assert.Equal(3, Count(code, "public string Title"));
            Assert.Equal(3, Count(code, "public class Title : WSSField<Title, string>"));
            // Body derives from the project's BodyField class instead of WSSField.
            Assert.Equal(3, Count(code, "public class Body : SPProject.BodyField"));

            // Renames the Priority class; the rerun must find it by its attribute and leave the
            // file exactly as it is.
            File.WriteAllText(FilePath(Features + @"Lists\Lists.cs"), code = code.Replace("class Priority : WSSField<Priority,", "class Urgency : WSSField<Urgency,"));
            MakeEntityClasses(Features + @"Lists\Lists.cs");
            Assert.Equal(code, File.ReadAllText(FilePath(Features + @"Lists\Lists.cs")));
        }
    }
}

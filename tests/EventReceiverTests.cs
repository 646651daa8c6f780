/*
 * Tests of Common.RefreshEventReceivers, which is reached by reflection through its type name.
 * Build compiles the Receivers source with CodeDom into News.dll beside a copy of the SharePoint
 * assembly, signed with a fresh key or unsigned. Refresh passes a minimal Feature.xml, a manifest,
 * the assembly path, "News" and the feature id, and the tests read the element at index 1 of the
 * result as the new manifest. Each class's Category attribute decides where its overrides are
 * registered: under the list template, in the content type's events document, or nowhere.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// The receiver registrations that the event receiver job (A5) rests on: Common.RefreshEventReceivers
    /// reading a built assembly in its own AppDomain, for list template and content type receivers.
    /// </summary>
    [Collection("service")]
    public class EventReceiverTests : IDisposable
    {
        /// <summary>
        /// Sp is the manifest namespace; Spe is the events namespace used inside a content type's
        /// XmlDocument.
        /// </summary>
        static readonly XNamespace Sp = "http://schemas.microsoft.com/sharepoint/", Spe = "http://schemas.microsoft.com/sharepoint/events";
        const string FeatureId = "7C9E0D1A-2B3C-4D5E-8F60-718293A4B5C6", ContentTypeId = "0x0100A1B2C3D4E5F60718293A4B5C6D7E8F90";
        const string Manifest = "<Elements xmlns='http://schemas.microsoft.com/sharepoint/'><ListTemplate Name='NewsList' Type='10001' />"
            + "<ContentType ID='" + ContentTypeId + "' Name='NewsItem'><FieldRefs /></ContentType></Elements>";
        /// <summary>
        /// ListReceiver's category is the feature id without hyphens plus "_" and the template name
        /// in upper case; Helper is not an override; OTHER matches neither the list template nor
        /// the content type.
        /// </summary>
        const string Receivers = "using System.ComponentModel; using Microsoft.SharePoint; namespace News {"
            + " [Category(\"7C9E0D1A2B3C4D5E8F60718293A4B5C6_NEWSLIST\")] public class ListReceiver : SPItemEventReceiver {"
            + "  public override void ItemAdded(SPItemEventProperties p) { } public void Helper() { } }"
            + " [Category(\"" + ContentTypeId + "\")] public class ItemReceiver : SPItemEventReceiver { public override void ItemAdding(SPItemEventProperties p) { } }"
            + " [Category(\"OTHER\")] public class Unattached : SPListEventReceiver { public override void FieldAdded(SPListEventProperties p) { } } }";
        /// <summary>
        /// A separate temp folder for each test instance; Dispose removes it.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "spvd-er-" + Guid.NewGuid().ToString("N"));

        public EventReceiverTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>Builds the receivers into the folder, beside the SharePoint assembly, signed or not.</summary>
        string Build(bool signed)
        {
            string sharePoint = typeof(Microsoft.SharePoint.SPItemEventReceiver).Assembly.Location;
            // Copies the SharePoint assembly beside the output, overwriting, so News.dll's
            // reference is found in its own folder.
            File.Copy(sharePoint, Path.Combine(m_folder, Path.GetFileName(sharePoint)), true);
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", sharePoint }, Path.Combine(m_folder, "News.dll"));
            if (signed)
            {
                using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024))
                    File.WriteAllBytes(Path.Combine(m_folder, "News.snk"), key.ExportCspBlob(true));
                // The key file gives the assembly a public key token; the unsigned build skips it.
                parameters.CompilerOptions = "-keyfile:\"" + Path.Combine(m_folder, "News.snk") + "\"";
            }
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, Receivers);
            // Only errors fail the build check; warnings are allowed.
            Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            return parameters.OutputAssembly;
        }

        static string[] Refresh(string manifest, string assembly)
        {
            // Looks up a public static method by name on a type inside the add-in's assembly.
            MethodInfo refresh = typeof(Connect).Assembly.GetType("SPVisualDev.Common").GetMethod("RefreshEventReceivers");
            string feature = "<Feature Id='" + FeatureId + "' xmlns='http://schemas.microsoft.com/sharepoint/' />";
            // The result is an array; the tests read index 1 as the new manifest.
            return (string[])refresh.Invoke(null, new object[] { feature, manifest, assembly, "News", FeatureId });
        }

        [Fact]
        public void ListAndContentTypeReceiversComeFromTheCategoriesOnceEach()
        {
            string assembly = Build(true);
            string name = AssemblyName.GetAssemblyName(assembly).FullName;
            // The first refresh's manifest is fed back in, so single registrations below show that
            // a second run adds nothing.
            XElement manifest = XElement.Parse(Refresh(Refresh(Manifest, assembly)[1], assembly)[1]);

            XElement list = manifest.Elements(Sp + "Receivers").Single();
            // ListTemplateId comes from the template's Type, 10001.
            Assert.Equal("10001", (string)list.Attribute("ListTemplateId"));
            XElement receiver = list.Elements(Sp + "Receiver").Single();
            // Children in order: template name plus "_" plus the event, the event type, the
            // assembly's full name, the class; Helper and Unattached add nothing.
            Assert.Equal(new[] { "NewsList_ItemAdded", "ItemAdded", name, "News.ListReceiver" }, receiver.Elements().Select(e => e.Value));

            XElement document = manifest.Element(Sp + "ContentType").Element(Sp + "XmlDocuments").Element(Sp + "XmlDocument");
            // Content type receivers sit in an XmlDocument whose NamespaceURI is the events
            // namespace.
            Assert.Equal(Spe.NamespaceName, (string)document.Attribute("NamespaceURI"));
            receiver = document.Element(Spe + "Receivers").Elements(Spe + "Receiver").Single();
            Assert.Equal(new[] { "NewsItem_ItemAdding", "ItemAdding", name, "News.ItemReceiver" }, receiver.Elements().Select(e => e.Value));
        }

        [Fact]
        public void UnsignedAssemblyWithReceiversIsRefusedAndTheManifestStays()
        {
            string assembly = Build(false);
            using (DialogDriver driver = new DialogDriver(form => form.DialogResult = DialogResult.OK))
            {
                // An unsigned assembly leaves the manifest exactly as given and shows a single
                // Error dialog.
                Assert.Equal(Manifest, Refresh(Manifest, assembly)[1]);
                Assert.Equal(new[] { "Error" }, driver.Titles);
            }
        }
    }
}

/*
 * Runs the service's read-only operations through the client that ServiceFixture hands in, and
 * checks the answers against the fixture's sample farm, its 12 hive and its host process. The
 * tests compare exact names, URLs, orders and XML strings, so any change to that sample data
 * changes what they expect. One test changes who counts as farm administrator and restores it in a
 * finally block. The shared "service" collection keeps xUnit from running these tests in parallel
 * with the other tests that use the same fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using SPVisualDev.Services;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>The service's read-only jobs (S1, S2, S3, S10), through a WCF client on the running host.</summary>
    [Collection("service")]
    public class ServiceReadTests
    {
        readonly ServiceFixture F;
        readonly IMainService C;

        /// <summary>
        /// xUnit passes in the shared fixture; keeping its client in C means every test talks to
        /// the same running host.
        /// </summary>
        public ServiceReadTests(ServiceFixture fixture)
        {
            F = fixture;
            C = fixture.Client;
        }

        [Fact]
        public void S1_VersionConnectivityAndProcessId()
        {
            Assert.Equal(typeof(MainService).Assembly.GetName().Version.ToString(), C.GetServiceVersion());
            Assert.True(C.TestConnectivity());
            // The reported PID must equal the fixture host's Id, which shows the service answers
            // from the process the fixture started.
            Assert.Equal(F.Host.Id, C.GetServicePID());
        }

        [Fact]
        public void S1_UserWhoIsNotFarmAdministratorGetsFault()
        {
            // From here the current user is no longer the administrator; the finally block
            // restores Environment.UserName so later tests in the collection are not refused.
            F.SetAdministrator("someone-else");
            try
            {
                FaultException fault = Assert.ThrowsAny<FaultException>(() => C.GetServicePID());
                Assert.Equal("Current user is not farm administrator.", fault.Message);
                // GetServicePID is refused with this exact message, yet GetServiceVersion still
                // answers, so the version call needs no administrator.
                Assert.NotEmpty(C.GetServiceVersion());

                // a refused caller deletes neither a package in the temp folder nor another's upload
                string package = Path.Combine(Path.GetTempPath(), "theirs.wsp");
                // A package is written under the very name the refused jobs below are given, to
                // see whether they touch it.
                File.WriteAllText(package, "wsp");
                // The upload still succeeds for a non-administrator, and its returned name is a
                // file name inside the temp folder.
                string upload = C.UploadTempFile(new MemoryStream(new byte[] { 1 }));
                DateTime now = DateTime.UtcNow;
                Assert.ThrowsAny<FaultException>(() => C.DeployWSP("theirs.wsp", upload, new[] { "http://localhost" }, true));
                Assert.ThrowsAny<FaultException>(() => C.PutFileIn12Hive(upload, new[] { now, now, now }, @"12\TEMPLATE\LAYOUTS\p.aspx", false, false));
                Assert.ThrowsAny<FaultException>(() => C.BinInstall("theirs.wsp", upload, "Demo", false, 0, new[] { "http://localhost" }));
                // Both files survive all three faults, so the refusal comes before these jobs
                // remove their temp inputs, which S5 and S9 show they do once they run.
                Assert.True(File.Exists(package));
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), upload)));
                // The refused jobs leave both files behind, so the test removes them itself.
                File.Delete(package);
                File.Delete(Path.Combine(Path.GetTempPath(), upload));
            }
            finally
            {
                F.SetAdministrator(Environment.UserName);
            }
        }

        [Fact]
        public void S2_ExplorerWalksFromFarmDownToLeaves()
        {
            ExFarm farm = new ExFarm();
            // A farm node has these four groups, in this order.
            Assert.Equal(new[] { "Web applications", "Farm features", "Installed features", "Solutions" }, C.GetSubGroups(farm));
            Assert.Contains("sample.wsp", C.GetChildren(farm, "Solutions").Select(s => s.Title));
            Assert.Contains("HelloFarm", C.GetChildren(farm, "Installed features").Select(f => f.Title));

            // Assert.Single requires exactly one web application; the cast exposes Url.
            ExWebApplication app = (ExWebApplication)Assert.Single(C.GetChildren(farm, "Web applications"));
            Assert.Equal("http://localhost", app.Url);
            Assert.Equal("SharePoint - 80", C.GetProperties(app)["Name"]);

            var sites = C.GetChildren(app, "Sites");
            Assert.Equal(new[] { "Team Site", "Development" }, sites.Select(s => s.Title));
            // Group names are only needed at higher levels; the first child of "Site features" is
            // expanded with an empty group name and lists fields then ctypes.
            Assert.Equal(new[] { "fields", "ctypes" }, C.GetChildren(C.GetChildren(sites[0], "Site features")[0], "").Select(f => f.Title));

            var webs = C.GetChildren(sites[0], "Webs");
            Assert.Equal(new[] { "Team Site (root web)", "Projects" }, webs.Select(w => w.Title));
            Assert.Equal("AnnouncementsList", Assert.Single(C.GetChildren(C.GetChildren(webs[0], "Web features")[0], "")).Title);

            ExList list = (ExList)Assert.Single(C.GetChildren(webs[0], "Lists"));
            Assert.Equal("http://localhost/Lists/Announcements", list.Url);
            Assert.Equal(new[] { "Title", "Body", "Expires", "Priority" }, C.GetChildren(list, "Fields").Select(f => f.Title));
            // Only the start of the receiver title is checked: the event name, then the class and
            // its assembly.
            Assert.StartsWith("ItemAdding - Sample.Receivers.ListReceiver, Sample.Receivers", Assert.Single(C.GetChildren(list, "Event receivers")).Title);
            Assert.Equal("Announcements", C.GetProperties(list)["Title"]);
        }

        [Fact]
        public void S2_NodesThatResolveTheirParentAgain()
        {
            // First web application, then its first site, then that site's first web, which is the
            // Team Site root web.
            ExWeb web = (ExWeb)C.GetChildren(C.GetChildren(C.GetChildren(new ExFarm(), "Web applications")[0], "Sites")[0], "Webs")[0];

            // a content type of a web and one of a list both expand
            ExContentType announcement = (ExContentType)C.GetChildren(web, "Content types").Single(c => c.Title == "Announcement");
            // Title, Body and Expires come back in order, so a web content type expands into its
            // fields.
            Assert.Equal(new[] { "Title", "Body", "Expires" }, C.GetChildren(announcement, "Fields").Select(f => f.Title));
            Assert.StartsWith("ItemAdded - Sample.Receivers.AnnouncementReceiver", Assert.Single(C.GetChildren(announcement, "Event receivers")).Title);
            ExList list = (ExList)C.GetChildren(web, "Lists")[0];
            ExContentType listType = (ExContentType)Assert.Single(C.GetChildren(list, "Content types"));
            // A list content type also expands, and it includes the list-only Priority column.
            Assert.Contains("Priority", C.GetChildren(listType, "Fields").Select(f => f.Title));

            // a column that only the list has shows its own properties
            IExplorerObjectContainer priority = C.GetChildren(list, "Fields").Single(f => f.Title == "Priority");
            Assert.Equal("Priority", C.GetProperties(priority)["InternalName"]);

            // farm features come from the farm's web service
            var farmFeatures = C.GetChildren(new ExFarm(), "Farm features");
            // The first farm-features child is empty and the second holds HelloFarm; S4 shows a
            // feature moving from the first child to the second on deactivation.
            Assert.Empty(C.GetChildren(farmFeatures[0], ""));
            Assert.Equal("HelloFarm", Assert.Single(C.GetChildren(farmFeatures[1], "")).Title);
        }

        [Fact]
        public void S3_ContentTypesAsXml()
        {
            // Compared as exact strings, so group order and the self-closing serialisation both
            // matter.
            Assert.Equal("<ContentTypeGroups><Group Name=\"_Hidden\" /><Group Name=\"List Content Types\" /><Group Name=\"Sample\" /></ContentTypeGroups>",
                C.GetContentTypeGroups("http://localhost"));
            Assert.Equal("<ContentTypes><ContentType Id=\"0x01000F107A92F31F47439F7FE9165EBBBBF7\" Name=\"Sample Task\" /></ContentTypes>",
                C.GetContentTypesByGroup("http://localhost", "Sample"));

            // Title comes from the parent Item, so only the announcement's own fields are listed
            XElement data = XElement.Parse(C.GetContentTypesData("http://localhost", "Announcement"));
            XNamespace sp = "http://schemas.microsoft.com/sharepoint/";
            // FieldRef elements are in the SharePoint namespace, but the Fields element on the
            // next line is looked up with no namespace.
            Assert.Equal(new[] { "Body", "Expires" }, data.Descendants(sp + "FieldRef").Select(f => (string)f.Attribute("Name")));
            XElement body = data.Element("Fields").Elements().First();
            Assert.Equal("Note", (string)body.Attribute("Type"));
            // Version and Customization must not appear on the field definitions returned.
            Assert.Null(body.Attribute("Version"));
            Assert.Null(body.Attribute("Customization"));

            // The built-in types come back as System, Item, Announcement, in that order.
            Assert.Equal(new[] { "System", "Item", "Announcement" },
                XElement.Parse(C.GetAllBuiltInContentTypes()).Elements("ContentType").Select(c => (string)c.Attribute("Name")));
        }

        [Fact]
        public void S10_Read12Hive()
        {
            MemoryStream read = new MemoryStream();
            // The returned stream is copied out and then disposed by the using block before the
            // bytes are compared.
            using (Stream s = C.GetFileIn12Hive(@"TEMPLATE\FEATURES\fields\feature.xml")) s.CopyTo(read);
            // The service gets a backslash path relative to the hive root; the test reads the same
            // file from disk with forward slashes.
            Assert.Equal(File.ReadAllBytes(Path.Combine(F.Hive, "TEMPLATE/FEATURES/fields/feature.xml")), read.ToArray());
            // OrderBy removes any dependence on enumeration order; the leading backslash on the
            // directory is accepted.
            Assert.Equal(new[] { "feature.xml", "fieldswss.xml" }, C.EnumerateFilesIn12HiveDirectory(@"\TEMPLATE\FEATURES\fields").OrderBy(f => f));
        }

        [Fact]
        public void S10_MissingFileAndPathOutsideHiveAreRefused()
        {
            // The message quotes the path exactly as the caller gave it.
            Assert.Equal(@"Could not find file 'TEMPLATE\nothing.xml' in 12 hive.",
                Assert.ThrowsAny<FaultException>(() => C.GetFileIn12Hive(@"TEMPLATE\nothing.xml")).Message);
            // The ".." path is refused by the containment check, not as a missing file.
            Assert.Contains("is outside of", Assert.ThrowsAny<FaultException>(() => C.GetFileIn12Hive(@"..\farm.xml")).Message);
            Assert.Contains("Could not find directory", Assert.ThrowsAny<FaultException>(() => C.EnumerateFilesIn12HiveDirectory("NOWHERE")).Message);
        }
    }
}

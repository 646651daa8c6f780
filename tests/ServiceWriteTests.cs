/*
 * Runs the service's write jobs (features, hive files, solutions, assembly installs, app pools)
 * and checks both the service's answers and what ends up in the fixture's farm XML, hive and temp
 * folder. Where a job reaches a call the platform lacks, the test expects that exact fault and
 * then checks the effects produced before it, such as copied files and deleted temp uploads. The
 * worker's own part is then called directly through AppDomainCreator. Uploads go through the
 * Upload helper, and the returned temp file name is passed on to the job.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using SPVisualDev.Services;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// The service's write jobs (S4-S9), through a WCF client on the running host. Where a job reaches
    /// a call that Mono lacks (file ACLs, fusion, IIS, WMI), it is run up to that call, and the worker's
    /// part is run directly through AppDomainCreator, as MainService runs it.
    /// </summary>
    [Collection("service")]
    public class ServiceWriteTests
    {
        /// <summary>
        /// The exact fault text a job gives when it reaches a call the platform lacks; S6 matches
        /// it with Contains once and otherwise compares it exactly.
        /// </summary>
        const string NotOnMono = "Operation is not supported on this platform.";
        readonly ServiceFixture F;
        readonly IMainService C;

        public ServiceWriteTests(ServiceFixture fixture)
        {
            F = fixture;
            C = fixture.Client;
        }

        /// <summary>
        /// Sends the UTF-8 bytes of text and returns the name the file got in the temp folder;
        /// Upload("dll") stores three bytes.
        /// </summary>
        string Upload(string text)
        {
            return C.UploadTempFile(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Runs the call, requires a FaultException or a subclass, and returns its message so
        /// callers can compare it exactly or in part.
        /// </summary>
        static string Fault(Action call)
        {
            return Assert.ThrowsAny<FaultException>(call).Message;
        }

        [Fact]
        public void S4_InstallActivateDeactivateUninstallFeature()
        {
            // These are lambdas so each call rereads F.Farm after the job under test has changed
            // it.
            Func<bool> installed = () => F.Farm.Element("FeatureDefinitions").Elements().Any(d => (string)d.Attribute("Name") == "HelloWeb");
            Func<XElement> projects = () => F.Farm.Descendants("Web").Single(w => (string)w.Attribute("Url") == "/projects");
            ExWeb web = new ExWeb { Url = "http://localhost/projects" };

            C.InstallFeature("HelloWeb", false);
            Assert.True(installed());
            // Installing a second time is refused, not ignored.
            Assert.Contains("already installed", Fault(() => C.InstallFeature("HelloWeb", false)));

            C.ActivateFeature("HelloWeb", "http://localhost/projects", false);
            // Activation adds a Features element to the projects web, and deactivation at 208
            // empties it but keeps the element.
            Assert.NotNull(projects().Element("Features"));
            // The first child of "Web features" holds the activated features; after deactivation
            // HelloWeb moves to the second child.
            Assert.Equal("HelloWeb", Assert.Single(C.GetChildren(C.GetChildren(web, "Web features")[0], "")).Title);

            C.DeactivateFeature("HelloWeb", "http://localhost/projects", false);
            Assert.Empty(projects().Element("Features").Elements());
            Assert.Contains("HelloWeb", C.GetChildren(C.GetChildren(web, "Web features")[1], "").Select(f => f.Title));

            C.UninstallFeature("HelloWeb", false);
            Assert.False(installed());
            // After uninstalling, activation fails with a message that names the feature.
            Assert.Equal("Feature 'HelloWeb' is not installed in this farm.", Fault(() => C.ActivateFeature("HelloWeb", "http://localhost", false)));
            Assert.Contains("NoSuch", Fault(() => C.InstallFeature("NoSuch", false)));
        }

        [Fact]
        public void S9_PushTo12Hive()
        {
            // Hive paths here carry a "12\" prefix with or without a leading backslash; as 229 and
            // 230 show for one path, 0 asks about a file and 1 about a directory.
            C.CreateDirectoryIn12Hive(@"12\TEMPLATE\LAYOUTS\demo");
            Assert.True(C.FileExistsIn12Hive(@"\12\TEMPLATE\LAYOUTS\demo", 1));
            // PutFile takes its path relative to the hive, without the "12\" prefix.
            C.PutFile(new byte[] { 1, 2, 3 }, @"TEMPLATE\LAYOUTS\demo\b.bin");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(F.Hive, "TEMPLATE/LAYOUTS/demo/b.bin")));

            // the upload is copied into the hive; setting its ACL is not possible on Mono
            string upload = Upload("<%@ Page %>");
            DateTime now = DateTime.UtcNow;
            // The fault comes after the copy: the file exists in the hive and the upload has
            // already gone from the temp folder.
            Assert.Equal(NotOnMono, Fault(() => C.PutFileIn12Hive(upload, new[] { now, now, now }, @"12\TEMPLATE\LAYOUTS\demo\p.aspx", false, false)));
            Assert.True(C.FileExistsIn12Hive(@"12\TEMPLATE\LAYOUTS\demo\p.aspx", 0));
            Assert.False(C.FileExistsIn12Hive(@"12\TEMPLATE\LAYOUTS\demo\p.aspx", 1));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), upload)));

            // With 1, the directory is removed along with b.bin and p.aspx inside it.
            C.DeletePathIn12Hive(@"12\TEMPLATE\LAYOUTS\demo", 1);
            Assert.False(Directory.Exists(Path.Combine(F.Hive, "TEMPLATE/LAYOUTS/demo")));
        }

        [Fact]
        public void S9_ProjectPathsMapInto12HiveOnly()
        {
            // "\12\" is stripped and the rest is resolved to a full path under F.Hive.
            Assert.Equal(Path.GetFullPath(Path.Combine(F.Hive, "TEMPLATE/LAYOUTS/x/p.aspx")), PushDown.GetProjectItem12HivePath(@"\12\TEMPLATE\LAYOUTS\x\p.aspx"));
            Assert.Equal(PushDown.GetProjectItem12HivePath(@"\12\Resources\a.resx"), PushDown.GetProjectItem12HivePath(@"12\Resources\a.resx"));
            // A path without the 12 prefix raises ArgumentException; one that climbs out with ".."
            // raises UnauthorizedAccessException.
            Assert.Throws<ArgumentException>(() => PushDown.GetProjectItem12HivePath(@"TEMPLATE\x.aspx"));
            Assert.Throws<UnauthorizedAccessException>(() => PushDown.GetProjectItem12HivePath(@"12\..\..\farm.xml"));
            Assert.Contains("is outside of", Fault(() => C.PutFile(new byte[1], @"..\farm.xml")));
        }

        [Fact]
        public void S5_DeploySolution()
        {
            // through the service: the copy's ACL can't be set on Mono; both temp files are removed
            string upload = Upload("wsp");
            // Even after the fault, both the upload and its copy named demo.wsp are gone from the
            // temp folder.
            Assert.Equal(NotOnMono, Fault(() => C.DeployWSP("demo.wsp", upload, new[] { "http://localhost" }, true)));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), upload)));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "demo.wsp")));

            // the worker's part, as MainService runs it
            string wsp = Path.Combine(F.Root, "demo.wsp");
            File.WriteAllText(wsp, "wsp");
            // Disposing ADCW ends the worker; calls go through ADCW.Worker.
            using (AppDomainCreator<Services.Worker> ADCW = new AppDomainCreator<Services.Worker>())
            {
                // LastErrorMsg is passed as the assertion message, so a failure shows the worker's
                // reason.
                Assert.True(ADCW.Worker.DeployWSP(wsp, new[] { "http://localhost" }, true), ADCW.Worker.LastErrorMsg);
                Assert.True(ADCW.Worker.DeployWSP(wsp, null, false), ADCW.Worker.LastErrorMsg);
                // An unknown URL makes the worker return false and set LastErrorMsg instead of
                // throwing.
                Assert.False(ADCW.Worker.DeployWSP(wsp, new[] { "http://nowhere" }, true));
                Assert.Equal("'http://nowhere' is not a valid web application.", ADCW.Worker.LastErrorMsg);
            }
            XElement solution = F.Farm.Element("Solutions").Elements().Single(s => (string)s.Attribute("Name") == "demo.wsp");
            // After the calls above, the farm's entry for demo.wsp records Deployed as false.
            Assert.False((bool)solution.Attribute("Deployed"));
            Assert.Contains("demo.wsp", C.GetChildren(new ExFarm(), "Solutions").Select(s => s.Title));
        }

        [Fact]
        public void S6_BinInstallToWebApplicationBinAndGac()
        {
            // The bin folder of the port-80 web application is created under F.Root before the
            // install writes into it.
            string bin = Path.Combine(F.Root, "inetpub/wss/VirtualDirectories/80/bin");
            Directory.CreateDirectory(bin);
            string upload = Upload("dll");
            Assert.Contains(NotOnMono, Fault(() => C.BinInstall("Demo.dll", upload, "Demo, Version=1.0.0.0", false, 0, new[] { "http://localhost" })));
            // The assembly lands in bin before the fault, and both temp files are already removed.
            Assert.Equal("dll", File.ReadAllText(Path.Combine(bin, "Demo.dll")));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), upload)));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Demo.dll")));

            // Option 1 with the name "none" removes Demo.dll from bin again, while option 0 above
            // installed it.
            C.BinInstall("Demo.dll", "none", "Demo, Version=1.0.0.0", false, 1, new[] { "http://localhost" });
            Assert.False(File.Exists(Path.Combine(bin, "Demo.dll")));

            // the global assembly cache is reached through fusion.dll, which Mono lacks
            upload = Upload("dll");
            // The GAC route faults with a message naming fusion.dll, and the temp copy is still
            // removed.
            Assert.Contains("fusion.dll", Fault(() => C.BinInstall("Demo.dll", upload, "Demo, Version=1.0.0.0", true, 0, null)));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Demo.dll")));

            // a debug file goes beside its assembly, replacing the one of an earlier deploy; then its ACL is set
            string pdb = Path.Combine(Path.GetDirectoryName(typeof(MainService).Assembly.Location), "Demo.pdb");
            for (int i = 0; i < 2; i++)
            {
                upload = Upload("pdb " + i);
                Assert.Equal(NotOnMono, Fault(() => C.BinInstall("Demo.pdb", upload, typeof(MainService).Assembly.FullName, true, 0, null)));
            }
            // Two rounds leave the second upload's text, so a later deploy overwrites the earlier
            // file; the test then deletes it.
            Assert.Equal("pdb 1", File.ReadAllText(pdb));
            File.Delete(pdb);

            using (AppDomainCreator<Services.Worker> ADCW = new AppDomainCreator<Services.Worker>())
            {
                // The worker resolves the GAC directory of System.Xml.Linq, and the path itself is
                // the failure message.
                string gac = ADCW.Worker.GetGacPathForAssembly(typeof(XElement).Assembly.FullName);
                Assert.True(File.Exists(Path.Combine(gac, "System.Xml.Linq.dll")), gac);
                // An unknown assembly gives null and leaves a reason in LastErrorMsg.
                Assert.Null(ADCW.Worker.GetGacPathForAssembly("NoSuch, Version=1.0.0.0"));
                Assert.NotEmpty(ADCW.Worker.LastErrorMsg);
            }
        }

        [Fact]
        public void S7_S8_AppPoolAndWorkerProcessOfWebApplication()
        {
            // IIS (ADSI) and WMI are not on Mono: both jobs stop at that call
            Assert.Equal("The method or operation is not implemented.", Fault(() => C.RecycleIISAppPools("http://localhost")));
            Assert.Equal("The method or operation is not implemented.", Fault(() => C.GetWebApplicationPID("http://localhost")));
            // An unknown URL is refused with a validity message before the unimplemented IIS or
            // WMI call is reached, while a valid URL gets as far as that call.
            Assert.Equal("'http://nowhere' is not a valid web application.", Fault(() => C.GetWebApplicationPID("http://nowhere")));
            Assert.Equal("'http://nowhere' is not a valid web application.", Fault(() => C.RecycleIISAppPools("http://nowhere")));
        }
    }
}

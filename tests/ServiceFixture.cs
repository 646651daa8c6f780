/*
 * Sets up one service shared by the test collection. It runs the sample install script into a
 * unique temporary root, makes the current user the farm administrator, then starts
 * SPVisualDevWinSvc.exe under mono and waits for its listening line. Only after that does it open
 * a WCF channel on localhost port 5667. Tests read farm state from farm.xml through Farm and call
 * the service through Client. Dispose aborts the channel, kills the host and deletes the root
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Xml.Linq;
using SPVisualDev.Services;
using Xunit;

namespace SPVisualDev.Tests
{
    /// <summary>
    /// Installs the sample farm into a temporary folder and registry (stubs/SharePoint/sample/install.sh),
    /// starts the service's host program on it and opens a WCF client, as the add-in would.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "spvd-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Hive;
        public readonly string FarmFile;
        public readonly Process Host;
        public readonly IMainService Client;
        readonly ChannelFactory<IMainService> m_factory;

        public ServiceFixture()
        {
            // the add-in calls the service from test threads that the pool also runs xunit on
            System.Threading.ThreadPool.SetMinThreads(16, 16);
            Hive = Path.Combine(Root, "12");
            FarmFile = Path.Combine(Root, "farm.xml");
            // Set in this process before the script and the host are started, so the child
            // processes started below inherit it.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            string bin = Path.GetDirectoryName(new Uri(typeof(ServiceFixture).Assembly.CodeBase).LocalPath);
            string top = bin;
            while (!File.Exists(Path.Combine(top, "SPVisualDev.slnx"))) top = Path.GetDirectoryName(top);
            Run("bash", "\"" + Path.Combine(top, "stubs/SharePoint/sample/install.sh") + "\" \"" + Root + "\"");
            SetAdministrator(Environment.UserName);

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "SPVisualDevWinSvc.exe") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Host = Process.Start(start);
            // Blocks until the host writes its first line; null means the host exited first, and
            // the assert then reports "(host ended)".
            string line = Host.StandardOutput.ReadLine();
            Assert.Contains("listening", line ?? "(host ended)");

            m_factory = new ChannelFactory<IMainService>(MainServiceEndpoint.CreateBinding(), new EndpointAddress("http://localhost:5667/"));
            MainServiceEndpoint.UseKnownTypes(m_factory.Endpoint);
            Client = m_factory.CreateChannel();
        }

        public void SetAdministrator(string userName)
        {
            XDocument farm = XDocument.Load(FarmFile);
            farm.Root.Element("Administrators").Element("User").SetAttributeValue("Name", userName);
            farm.Save(FarmFile);
        }

        /// <summary>
        /// Loaded from disk on each access, so it shows whatever the service has saved since the
        /// last read.
        /// </summary>
        public XElement Farm { get { return XDocument.Load(FarmFile).Root; } }

        static void Run(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false };
            using (Process p = Process.Start(start))
            {
                p.WaitForExit();
                // A nonzero exit code from the install script fails the fixture setup.
                Assert.Equal(0, p.ExitCode);
            }
        }

        public void Dispose()
        {
            // Abort drops the channel without a closing exchange with the host, which is killed on
            // the next line.
            m_factory.Abort();
            Host.Kill();
            Host.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("service")] share one ServiceFixture instance, so the host
    /// is started only once for all of them.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}

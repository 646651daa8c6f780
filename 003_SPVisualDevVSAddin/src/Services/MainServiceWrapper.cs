using System;
using System.Net;
using System.ServiceModel;
using SPVisualDev.Services;

namespace SPVisualDev.VSAddin
{
    /// <summary>
    /// Where the SPVisualDev service is: Address and Port (an empty address is this machine),
    /// the credentials to call it with, and whether it runs inside the add-in instead.
    /// </summary>
    public struct ConnectionDetailsStruct
    {
        public string Address;
        public int Port;
        public string UserName;
        public string Password;
        public bool UseInProc;
    }
}

namespace SPVisualDev.VSAddin.Services
{
    /// <summary>
    /// The add-in's client of IMainService: over WCF at http://Address:Port/ (localhost:5667 by
    /// default), or the service itself, in process, when UseInProc is set.
    /// </summary>
    public class MainServiceWrapper : IDisposable
    {
        private ChannelFactory<IMainService> m_factory;

        public MainServiceWrapper(ConnectionDetailsStruct ConnectionDetails) : this(ConnectionDetails, false)
        {
        }

        /// <summary>With TestConnection, the service is called once at once, so a wrong address fails here.</summary>
        public MainServiceWrapper(ConnectionDetailsStruct ConnectionDetails, bool TestConnection)
        {
            this.ConnectionDetails = ConnectionDetails;
            if (ConnectionDetails.UseInProc)
            {
                this.ServiceProxy = new MainService();
            }
            else
            {
                string address = string.IsNullOrEmpty(ConnectionDetails.Address) ? "localhost" : ConnectionDetails.Address;
                int port = ConnectionDetails.Port == 0 ? 5667 : ConnectionDetails.Port;
                m_factory = new ChannelFactory<IMainService>(MainServiceEndpoint.CreateBinding(), new EndpointAddress("http://" + address + ":" + port + "/"));
                MainServiceEndpoint.UseKnownTypes(m_factory.Endpoint);
                if (!string.IsNullOrEmpty(ConnectionDetails.UserName))
                    m_factory.Credentials.Windows.ClientCredential = new NetworkCredential(ConnectionDetails.UserName, ConnectionDetails.Password);
                this.ServiceProxy = m_factory.CreateChannel();
            }
            if (TestConnection) this.ServiceProxy.TestConnectivity();
        }

        public ConnectionDetailsStruct ConnectionDetails { get; private set; }

        public IMainService ServiceProxy { get; private set; }

        public void Dispose()
        {
            if (m_factory != null) m_factory.Abort();
            m_factory = null;
        }
    }
}

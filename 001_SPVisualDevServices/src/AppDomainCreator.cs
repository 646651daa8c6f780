using System;
using System.IO;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Creates T in a fresh AppDomain and unloads that domain on Dispose, so that whatever the
    /// worker loads (features, solutions, assemblies) does not stay in the service process.
    /// </summary>
    public class AppDomainCreator<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain m_domain;

        public AppDomainCreator()
        {
            AppDomainSetup domaininfo = new AppDomainSetup();
            domaininfo.ApplicationBase = Path.GetDirectoryName(typeof(T).Assembly.Location);
            domaininfo.ApplicationName = "SPVisualDev_appl_" + Guid.NewGuid().ToString("N");
            m_domain = AppDomain.CreateDomain("SPVisualDev_appdomain_" + Guid.NewGuid().ToString("N"), null, domaininfo);
            this.Worker = (T)m_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public T Worker { get; private set; }

        public void Dispose()
        {
            if (m_domain != null) AppDomain.Unload(m_domain);
            m_domain = null;
        }
    }
}

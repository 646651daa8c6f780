using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace SPVisualDev.Services
{
    /// <summary>
    /// SPVisualDevWinSvc, the host of the SPVisualDev service on the SharePoint server: serves
    /// IMainService at http://localhost:&lt;Port&gt;/ (appSettings, 5667 by default) until stopped.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            string port = ConfigurationManager.AppSettings["Port"] ?? "5667";
            using (ServiceHost host = new ServiceHost(typeof(MainService), new Uri("http://localhost:" + port + "/")))
            {
                ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IMainService), MainServiceEndpoint.CreateBinding(), "");
                MainServiceEndpoint.UseKnownTypes(endpoint);
                host.Open();
                Console.WriteLine("SPVisualDevWinSvc is listening on " + endpoint.Address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

/*
 * Runs feature and solution operations against the local farm through the SharePoint object model.
 * Each public operation hands its work to Run as a delegate, so an exception becomes a false or
 * null result, and the caller reads the reason through LastErrorMsg across the domain boundary.
 * Feature operations look up the definition by name first. Activation then picks the feature
 * collection through the nested Scope class, which opens and disposes any SPSite or SPWeb it
 * needs.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Does the service's farm work inside the AppDomain that AppDomainCreator makes for one call.
    /// Each operation returns false (or null) on failure and leaves the reason in LastErrorMsg.
    /// </summary>
    public class Worker : MarshalByRefObject
    {
        /// <summary>
        /// Holds the message of the latest failed operation; a later successful call leaves it
        /// unchanged.
        /// </summary>
        private string m_last_error_msg;

        public string LastErrorMsg
        {
            get { return m_last_error_msg; }
        }

        public bool InstallFeature(string FeatureName, bool Force)
        {
            // The feature is added by its path relative to the features folder, so "MyFeature"
            // becomes "MyFeature\feature.xml".
            return Run(delegate { SPFarm.Local.FeatureDefinitions.Add(FeatureName + "\\feature.xml", Guid.Empty, Force); });
        }

        public bool UninstallFeature(string FeatureName, bool Force)
        {
            return Run(delegate { SPFarm.Local.FeatureDefinitions.Remove(GetFeatureDefinition(FeatureName).Id, Force); });
        }

        public bool ActivateFeature(string FeatureName, string Url, bool Force)
        {
            return Run(delegate
            {
                SPFeatureDefinition definition = GetFeatureDefinition(FeatureName);
                // The definition's own scope decides whether Url names a web application, a site
                // or a web; farm scope ignores Url.
                using (Scope scope = new Scope(definition.Scope, Url))
                    scope.Features.Add(definition.Id, Force);
            });
        }

        public bool DeactivateFeature(string FeatureName, string Url, bool Force)
        {
            return Run(delegate
            {
                SPFeatureDefinition definition = GetFeatureDefinition(FeatureName);
                using (Scope scope = new Scope(definition.Scope, Url))
                    scope.Features.Remove(definition.Id, Force);
            });
        }

        /// <summary>
        /// Adds the solution package to the farm, first retracting and removing one of the same
        /// name, and deploys it to the given web applications, or globally when none is given.
        /// </summary>
        public bool DeployWSP(string WSPPath, string[] WebApplicationURLs, bool bGAC)
        {
            return Run(delegate
            {
                // Solutions are keyed by the package's file name, so "C:\out\my.wsp" finds an
                // existing "my.wsp".
                SPSolution old = SPFarm.Local.Solutions[Path.GetFileName(WSPPath)];
                if (old != null)
                {
                    // The existing package is retracted only while deployed, and it is deleted in
                    // either case before the new one is added.
                    if (old.Deployed) old.Retract(DateTime.Now);
                    old.Delete();
                }

                SPSolution solution = SPFarm.Local.Solutions.Add(WSPPath);
                if (WebApplicationURLs != null && WebApplicationURLs.Length > 0)
                {
                    Collection<SPWebApplication> webApplications = new Collection<SPWebApplication>();
                    foreach (string url in WebApplicationURLs)
                    {
                        SPWebApplication webApplication = SPWebApplication.Lookup(new Uri(url));
                        // One unknown URL aborts the call before Deploy runs, and the newly added
                        // package stays in the farm.
                        if (webApplication == null) throw new Exception("'" + url + "' is not a valid web application.");
                        webApplications.Add(webApplication);
                    }
                    solution.Deploy(DateTime.Now, bGAC, webApplications, true);
                }
                else
                {
                    solution.Deploy(DateTime.Now, bGAC, true);
                }

                while (solution.JobExists) Thread.Sleep(1000);
                // Deploy schedules a timer job; the loop above polls once a second for as long as
                // that job exists, and only then is Deployed checked.
                if (!solution.Deployed) throw new Exception("Deployment of solution '" + solution.Name + "' failed.");
            });
        }

        /// <summary>
        /// Returns the folder in the global assembly cache that holds the assembly.
        /// </summary>
        public string GetGacPathForAssembly(string AssemblyFullName)
        {
            string path = null;
            // ReflectionOnlyLoad resolves the full name without running the assembly's code, and
            // the folder of its Location is returned; on failure path stays null.
            Run(delegate { path = Path.GetDirectoryName(Assembly.ReflectionOnlyLoad(AssemblyFullName).Location); });
            return path;
        }

        private SPFeatureDefinition GetFeatureDefinition(string FeatureName)
        {
            SPFeatureDefinition definition = SPFarm.Local.FeatureDefinitions[FeatureName];
            // Turns a missing definition into an exception with a readable message, which Run
            // stores in LastErrorMsg.
            if (definition == null) throw new Exception("Feature '" + FeatureName + "' is not installed in this farm.");
            return definition;
        }

        private bool Run(ThreadStart Operation)
        {
            try
            {
                Operation();
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept, not the inner exception or stack trace.
                m_last_error_msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The features collection of the farm, web application, site or web at Url, chosen by the
        /// scope of a feature definition.
        /// </summary>
        private class Scope : IDisposable
        {
            private SPSite m_site;
            private SPWeb m_web;

            public Scope(SPFeatureScope FeatureScope, string Url)
            {
                if (FeatureScope == SPFeatureScope.Farm)
                {
                    this.Features = SPWebService.ContentService.Features;
                }
                else if (FeatureScope == SPFeatureScope.WebApplication)
                {
                    SPWebApplication webApplication = SPWebApplication.Lookup(new Uri(Url));
                    if (webApplication == null) throw new Exception("'" + Url + "' is not a valid web application.");
                    this.Features = webApplication.Features;
                }
                else
                {
                    // Site and web scope both open an SPSite on Url. For web scope OpenWeb returns
                    // the web at that same URL, so Url must point at the web itself.
                    m_site = new SPSite(Url);
                    if (FeatureScope == SPFeatureScope.Site)
                    {
                        this.Features = m_site.Features;
                    }
                    else
                    {
                        m_web = m_site.OpenWeb();
                        this.Features = m_web.Features;
                    }
                }
            }

            public SPFeatureCollection Features { get; private set; }

            public void Dispose()
            {
                // The web is disposed before the site that opened it.
                if (m_web != null) m_web.Dispose();
                if (m_site != null) m_site.Dispose();
            }
        }
    }
}

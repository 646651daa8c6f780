/*
 * Exposes SharePoint development tasks as a WCF service: feature and solution deployment, assembly
 * placement in the GAC or web application bin folders, worker process lookup, content type and
 * navigation queries, and file access in the SharePoint install folder. Every operation runs under
 * the caller's impersonated Windows identity. All but the version query and UploadTempFile first
 * call CheckIfFarmAdminPerm, and every operation turns exceptions into a FaultException. Files
 * reach the server in two steps: UploadTempFile stores a stream under a generated temp name and
 * returns that name. DeployWSP, BinInstall and PutFileIn12Hive then resolve the name inside the
 * temp folder with CombineWithinFolder and delete it when they finish.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using System.ServiceModel.Dispatcher;
using System.Collections.Generic;
using System.Security.Principal;

namespace SPVisualDev.Services
{
    /// <summary>
    /// IncludeExceptionDetailInFaults sends exception detail to clients for anything that escapes.
    /// The operations below catch their own errors and rethrow them as FaultException carrying only
    /// the message.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class MainService : IMainService
    {
        #region private members
        /// <summary>
        /// Filled once by the static constructor from the InstallPath registry value and shared by
        /// every instance.
        /// </summary>
        private static string S_Install_Path;
        #endregion

        #region constructors
        /// <summary>
        /// Runs once, before the type is first used. An exception thrown here reaches callers
        /// wrapped in a TypeInitializationException when the type is first used.
        /// </summary>
        static MainService()
        {
            try
            {
                //get installpath from registry

                RegistryKey Key;
                // When the key or its value is missing, OpenSubKey or GetValue returns null, and
                // the dereference throws into the catch below.
                try
                {
                    Key = Registry.LocalMachine.OpenSubKey("Software\\SPVisualDev", false);
                    S_Install_Path = Key.GetValue("InstallPath").ToString();
                }
                catch
                {
                    // Second attempt at the 32-bit registry view on a 64-bit machine. A missing
                    // key or value here too goes to the outer catch and becomes a FaultException.
                    Key = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\SPVisualDev", false);
                    S_Install_Path = Key.GetValue("InstallPath").ToString();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }
        #endregion

        #region IMainService Members

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string GetServiceVersion()
        {
            try
            {
                Version VersionNumber = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string ReturnString = VersionNumber.ToString();
                return ReturnString;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// Called by the operations below before they do any work. A null SPFarm.Local means the
        /// service's own account cannot reach the farm configuration. Otherwise the impersonated
        /// caller must be a farm administrator. Both failures become FaultException messages in the
        /// callers' catch blocks.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        void CheckIfFarmAdminPerm()
        {
            if (SPFarm.Local == null) throw new Exception("SharePoint farm could not be found. Check the service log on account and make sure it has access to the SharePoint config db.");
            bool IsFarmAdmin = SPFarm.Local.CurrentUserIsAdministrator();
            if (!IsFarmAdmin) throw new UnauthorizedAccessException("Current user is not farm administrator.");
        }

        /// <summary>
        /// Either returns true or faults. A refused caller gets the message from
        /// CheckIfFarmAdminPerm rather than false.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public bool TestConnectivity()
        {
            try
            {
                CheckIfFarmAdminPerm();
                return true;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void InstallFeature(string FeatureName, bool Force)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // Worker methods report failure as a false return plus LastErrorMsg, so the
                // message is read inside the using block while the helper is still alive.
                using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                {
                    bool FeatureInstalled = ADCW.Worker.InstallFeature(FeatureName, Force);
                    if (!FeatureInstalled) throw new Exception(ADCW.Worker.LastErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void UninstallFeature(string FeatureName, bool Force)
        {
            try
            {
                CheckIfFarmAdminPerm();
                using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                {
                    // Same pattern as InstallFeature: a false result is turned into an exception
                    // carrying LastErrorMsg, then into a fault.
                    bool FeatureUninstalled = ADCW.Worker.UninstallFeature(FeatureName, Force);
                    if (!FeatureUninstalled) throw new Exception(ADCW.Worker.LastErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void DeployWSP(string WSPFileName, string TempWSPFileName, string[] WebApplicationURLs, bool bGAC)
        {

            try
            {
                //get temporary path
                string TempDirPath = System.IO.Path.GetTempPath();
                // Both names are resolved inside the temp folder, so a name such as "..\x.wsp"
                // throws before any file is touched.
                string TempWSPPath = CombineWithinFolder(TempDirPath, TempWSPFileName);
                string WSPPath = CombineWithinFolder(TempDirPath, WSPFileName);
                // The rights check comes before the try, so a refused caller deletes no file.
                CheckIfFarmAdminPerm();

                try
                {
                    //copy to environment
                    if (System.IO.File.Exists(WSPPath))
                        System.IO.File.Delete(WSPPath);
                    // The upload keeps its generated name, and the package is copied to
                    // WSPFileName next to it. An older copy is deleted first because File.Copy
                    // without overwrite throws when the target exists.
                    System.IO.File.Copy(TempWSPPath, WSPPath);

                    FileInfo F_Info = new FileInfo(WSPPath);
                    FileSecurity F_Security = F_Info.GetAccessControl();
                    // With protection off, the file takes its access rules from the temp folder by
                    // inheritance. The second argument is ignored when the first is false.
                    F_Security.SetAccessRuleProtection(false, false);
                    F_Info.SetAccessControl(F_Security);


                    using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                    {
                        // The worker receives the path under WSPFileName, not the upload's
                        // generated name.
                        bool WSPDeployed = ADCW.Worker.DeployWSP(WSPPath, WebApplicationURLs, bGAC);
                        if (!WSPDeployed) throw new Exception(ADCW.Worker.LastErrorMsg);
                    }
                }
                finally
                {
                    // The renamed copy and the original upload under TempWSPFileName are removed
                    // whether deployment succeeded or threw.
                    if (System.IO.File.Exists(WSPPath))
                        System.IO.File.Delete(WSPPath);
                    if (System.IO.File.Exists(TempWSPPath))
                        System.IO.File.Delete(TempWSPPath);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void RecycleIISAppPools(string Url)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The URL goes unchanged to IIS.RecycleIISAppPool after the rights check.
                IIS.RecycleIISAppPool(Url);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public int GetServicePID()
        {
            try
            {
                CheckIfFarmAdminPerm();
                // Id of the process that hosts this service.
                return System.Diagnostics.Process.GetCurrentProcess().Id;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public int GetWebApplicationPID(string Url)
        {
            try
            {
                CheckIfFarmAdminPerm();

                // A malformed URL throws in the Uri constructor. A well-formed URL that matches no
                // web application gives null and a fault naming the URL.
                SPWebApplication WebApp = SPWebApplication.Lookup(new Uri(Url));
                if (WebApp == null) throw new Exception("'" + Url + "' is not a valid web application.");

                // WMI query over the local machine's root\cimv2 namespace for every IIS worker
                // process.
                using (System.Management.ManagementObjectSearcher S = new System.Management.ManagementObjectSearcher("select * from Win32_Process where Name='w3wp.exe'"))
                {
                    S.Scope = new System.Management.ManagementScope(@"\\.\root\cimv2");
                    System.Management.ManagementObjectCollection Processes = S.Get();
                    // No worker processes at all gives -1, the same result as having no match.
                    if (Processes.Count == 0) return -1;

                    foreach (System.Management.ManagementObject Process in Processes)
                    {
                        try
                        {
                            string CommandLine = (Process.Properties["CommandLine"].Value as string);
                            if (string.IsNullOrEmpty(CommandLine)) throw new Exception("No command line for worker process found.");

                            //parse command line for application pool name
                            try
                            {
                                // For a command line containing -ap "SharePoint - 80", IndexOf
                                // finds the '-' and adding 5 skips the five characters -ap space
                                // quote, landing on 'S'. IndexLast is the next quote, so Substring
                                // yields "SharePoint - 80".
                                int IndexFirst = CommandLine.IndexOf("-ap") + 5;
                                int IndexLast = CommandLine.IndexOf("\"", IndexFirst);
                                string AppPoolName = CommandLine.Substring(IndexFirst, IndexLast - IndexFirst);

                                // Compared with the web application's pool name, ignoring case.
                                // The first matching process wins.
                                if (AppPoolName.Equals(WebApp.ApplicationPool.Name, StringComparison.OrdinalIgnoreCase))
                                {
                                    // WMI returns ProcessId as a boxed UInt32. It must be unboxed
                                    // as uint before conversion, because a direct (int) unbox
                                    // throws InvalidCastException.
                                    uint ProcessID = (uint)Process.Properties["ProcessId"].Value;
                                    return Convert.ToInt32(ProcessID);
                                }
                            }
                            catch (Exception ex1)
                            {
                                // ToString keeps the inner stack trace in the message. This throw,
                                // like the empty command line one above, ends the whole search
                                // with a fault instead of moving on to the next process.
                                throw new Exception("Error parsing command line for worker process. " + ex1.ToString());
                            }
                        }
                        finally
                        {
                            // Runs for every process visited, including the one whose id is
                            // returned, because finally also runs on return.
                            Process.Dispose();
                        }
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void BinInstall(string BinFileName, string TempBinFileName, string ParentAssemblyFullName, bool Gac, int Operation, string[] AppBinURLs)
        {
            try
            {

                //get temporary path
                string TempDirPath = System.IO.Path.GetTempPath();
                // Both names are checked against the temp folder before the rights check and any
                // file work.
                string TempBinPath = CombineWithinFolder(TempDirPath, TempBinFileName);
                string BinPath = CombineWithinFolder(TempDirPath, BinFileName);
                CheckIfFarmAdminPerm();

                try
                {
                    //copy to environment
                    // Operation 0 means install and any other value means remove. Only an install
                    // needs the uploaded file, which is moved, not copied, from its temp name to
                    // BinFileName.
                    if (Operation == 0)
                    {
                        if (!System.IO.File.Exists(TempBinPath)) throw new Exception("Binary file could not be found in temp path.");
                        if (System.IO.File.Exists(BinPath)) System.IO.File.Delete(BinPath);
                        // A move, so after an install the upload exists only under BinPath, and
                        // the cleanup below finds it there.
                        System.IO.File.Move(TempBinPath, BinPath);
                    }

                    //copy to gac
                    bool IsPDB = BinFileName.EndsWith(".pdb", StringComparison.OrdinalIgnoreCase);
                    if (Gac)
                    {
                        if (Operation == 0)
                        {
                            if (IsPDB)
                            {
                                string GACPath = null;
                                //copy pdb to location of dll, get dll location using GetAssemblyPath
                                using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                                {
                                    // Null means the worker could not find the parent assembly.
                                    // Its error message is read before the helper is disposed.
                                    GACPath = ADCW.Worker.GetGacPathForAssembly(ParentAssemblyFullName);
                                    if (GACPath == null) throw new Exception(ADCW.Worker.LastErrorMsg);
                                    // Strips a "file:\" prefix so the result is a plain folder
                                    // path, for example "file:\C:\x" becomes "C:\x".
                                    GACPath = GACPath.Replace(@"file:\", "");
                                }
                                // The symbol file is placed beside the parent assembly's GAC copy
                                // under its own name, replacing any older one.
                                if (System.IO.File.Exists(GACPath + "\\" + BinFileName)) System.IO.File.Delete(GACPath + "\\" + BinFileName);
                                System.IO.File.Move(BinPath, GACPath + "\\" + BinFileName);

                                // The moved file inherits access rules from that GAC folder, as in
                                // DeployWSP.
                                FileInfo F_Info = new FileInfo(GACPath + "\\" + BinFileName);
                                FileSecurity F_Security = F_Info.GetAccessControl();
                                F_Security.SetAccessRuleProtection(false, false);
                                F_Info.SetAccessControl(F_Security);
                            }
                            else
                            {
                                try
                                {
                                    // The staged assembly is deleted whether or not adding it to
                                    // the cache succeeds.
                                    FusionInstall.AddAssemblyToCache(BinPath);
                                }
                                finally
                                {
                                    if (System.IO.File.Exists(BinPath))
                                        System.IO.File.Delete(BinPath);
                                }
                            }
                        }
                        else
                        {
                            FusionInstall.RemoveAssemblyFromCache(ParentAssemblyFullName.Replace(" ", ""));
                        }
                    }
                    else //copy to app bin
                    {
                        // URLs are handled in order. The first failure stops the loop, and the
                        // URLs before it keep their change.
                        foreach (string URL in AppBinURLs)
                        {
                            try
                            {
                                SPWebApplication WebApp = SPWebApplication.Lookup(new Uri(URL));
                                string BinFile = System.IO.Path.GetFileName(BinPath);
                                // Built from the Default zone's IIS folder and the file name only,
                                // for example "C:\site" and "Lib.dll" give "C:\site\bin\Lib.dll".
                                string DestinationPath = WebApp.IisSettings[SPUrlZone.Default].Path.FullName + "\\bin\\" + BinFile;

                                if (Operation == 0)
                                {
                                    // A missing bin folder is created and set to inherit access
                                    // rules from its parent before the file is copied in.
                                    if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(DestinationPath)))
                                    {
                                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(DestinationPath));

                                        DirectoryInfo D_Info = new DirectoryInfo(System.IO.Path.GetDirectoryName(DestinationPath));
                                        DirectorySecurity D_Security = D_Info.GetAccessControl();
                                        D_Security.SetAccessRuleProtection(false, false);
                                        D_Info.SetAccessControl(D_Security);
                                    }

                                    // The overwrite flag replaces a file already in the bin
                                    // folder.
                                    System.IO.File.Copy(BinPath, DestinationPath, true);

                                    FileInfo F_Info = new FileInfo(DestinationPath);
                                    FileSecurity F_Security = F_Info.GetAccessControl();
                                    F_Security.SetAccessRuleProtection(false, false);
                                    F_Info.SetAccessControl(F_Security);

                                }
                                else
                                {
                                    // File.Delete does not throw when the file is absent, but it
                                    // does throw when the bin folder itself is missing.
                                    System.IO.File.Delete(DestinationPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Every failure for a URL, on install or on removal, is rethrown
                                // with this text followed by the inner message.
                                throw new Exception("Failed to copy assembly file to app bin. " + ex.Message);
                            }
                        }
                    }
                }
                finally
                {
                    // Cleanup errors are swallowed so they cannot hide the real result. The upload,
                    // or its renamed copy once an install has moved it, is deleted.
                    try
                    {
                        if (System.IO.File.Exists(TempBinPath))
                            System.IO.File.Delete(TempBinPath);
                        if (System.IO.File.Exists(BinPath))
                            System.IO.File.Delete(BinPath);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void ActivateFeature(string FeatureName, string Url, bool Force)
        {
            try
            {
                CheckIfFarmAdminPerm();
                using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                {
                    // Url selects where the feature is activated, and Force is passed through
                    // unchanged. A false result faults with the worker's message.
                    bool FeatureActivated = ADCW.Worker.ActivateFeature(FeatureName, Url,Force);
                    if (!FeatureActivated) throw new Exception(ADCW.Worker.LastErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void DeactivateFeature(string FeatureName, string Url, bool Force)
        {
            try
            {
                CheckIfFarmAdminPerm();
                using (AppDomainCreator<Worker> ADCW = new AppDomainCreator<Worker>())
                {
                    // Mirror of ActivateFeature: a false result from the worker faults with its
                    // LastErrorMsg.
                    bool FeatureActivated = ADCW.Worker.DeactivateFeature(FeatureName, Url, Force);
                    if (!FeatureActivated) throw new Exception(ADCW.Worker.LastErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void PutFile(byte[] File, string DestinationPath)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The bytes and the destination go unchanged to Features.PutFile once the caller
                // has passed the rights check.
                Features.PutFile(File, DestinationPath);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string GetContentTypeGroups(string Url)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The four content type queries add only the rights check and fault conversion
                // around ContentTypes and return its strings unchanged.
                return ContentTypes.GetContentTypeGroups(Url);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string GetContentTypesByGroup(string Url, string Group)
        {
            try
            {
                CheckIfFarmAdminPerm();
                return ContentTypes.GetContentTypesByGroup(Url, Group);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string GetContentTypesData(string Url, string Name)
        {
            try
            {
                CheckIfFarmAdminPerm();
                return ContentTypes.GetContentTypesData(Url, Name);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string GetAllBuiltInContentTypes()
        {
            try
            {
                CheckIfFarmAdminPerm();
                return ContentTypes.GetAllBuiltInContentTypes();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public List<IExplorerObjectContainer> GetChildren(IExplorerObjectContainer Parent, string SubGroup)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The three navigation calls likewise wrap Navigation. GetProperties casts that
                // result to a string dictionary.
                return Navigation.GetChildren(Parent, SubGroup);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public List<string> GetSubGroups(IExplorerObjectContainer Parent)
        {
            try
            {
                CheckIfFarmAdminPerm();
                return Navigation.GetSubGroups(Parent);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public Dictionary<string, string> GetProperties(IExplorerObjectContainer Parent)
        {
            try
            {
                CheckIfFarmAdminPerm();
                return (Dictionary<string, string>)Navigation.GetProperties(Parent, false);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void DeletePathIn12Hive(string ProjectRelativePath, int PathKind)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // PathKind is passed through unchanged to PushDown together with the
                // project-relative path.
                PushDown.DeletePathIn12Hive(ProjectRelativePath, PathKind);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public void CreateDirectoryIn12Hive(string ProjectRelativePath)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The project-relative path is handed to PushDown.CreatePathIn12Hive once the
                // caller has passed the rights check.
                PushDown.CreatePathIn12Hive(ProjectRelativePath);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string UploadTempFile(Stream FileToUpload)
        {
            try
            {
                // GetTempFileName creates an empty file with a unique name in the temp folder and
                // returns its full path. WriteStreamToFile then overwrites that file.
                string TempDirPath = Path.GetTempFileName();
                WriteStreamToFile(FileToUpload, TempDirPath);
                // Only the bare name goes back. Later operations rebuild the full path inside the
                // temp folder with CombineWithinFolder.
                return Path.GetFileName(TempDirPath);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                // The incoming stream is closed after both success and failure, and any error
                // while closing is ignored.
                try
                {
                    FileToUpload.Close();
                }
                catch { } ;
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public bool PutFileIn12Hive(string TempFileName, DateTime[] TimeInfo, string ProjectRelativePath, bool OverWriteIfOlder, bool ForceOverwrite)
        {
            try
            {
                //get temporary path
                string TempDirPath = System.IO.Path.GetTempPath();
                // TempFileName must be a name returned by UploadTempFile, resolved inside the temp
                // folder. Once the caller has passed the rights check, it is deleted in the finally
                // block whether or not it was copied.
                string TempBinPath = CombineWithinFolder(TempDirPath, TempFileName);
                CheckIfFarmAdminPerm();
                try
                {
                    // PushDown maps the project-relative path to its place under the SharePoint
                    // install folder.
                    string TargetPath = PushDown.GetProjectItem12HivePath(ProjectRelativePath);
                    // An existing target is replaced only when ForceOverwrite is set, the incoming
                    // write time is not older, or OverWriteIfOlder is set. For example, a target
                    // written at 10:00, an incoming 09:00 and both flags false returns false, and
                    // the finally block still deletes the upload.
                    if (System.IO.File.Exists(TargetPath) && !ForceOverwrite)
                    {
                        DateTime LastWriteTimeUtc = System.IO.File.GetLastWriteTimeUtc(TargetPath);
                        if (!(TimeInfo[1] >= LastWriteTimeUtc || OverWriteIfOlder))
                            return false;
                    }

                    // The target is deleted first because File.Copy without overwrite throws when
                    // it exists.
                    if (System.IO.File.Exists(TargetPath)) System.IO.File.Delete(TargetPath);
                    System.IO.File.Copy(TempBinPath, TargetPath);

                    FileInfo F_Info = new FileInfo(TargetPath);
                    FileSecurity F_Security = F_Info.GetAccessControl();
                    F_Security.SetAccessRuleProtection(false, false);
                    F_Info.SetAccessControl(F_Security);

                    // TimeInfo holds UTC creation, last write and last access times in that order,
                    // so it needs at least three entries. The times are applied after the access
                    // rules so the copy carries the source's timestamps.
                    System.IO.File.SetCreationTimeUtc(TargetPath, TimeInfo[0]);
                    System.IO.File.SetLastWriteTimeUtc(TargetPath, TimeInfo[1]);
                    System.IO.File.SetLastAccessTimeUtc(TargetPath, TimeInfo[2]);
                    return true;
                }
                finally
                {
                    if (System.IO.File.Exists(TempBinPath)) System.IO.File.Delete(TempBinPath);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other operations, the fault carries the exception object as typed
                // detail as well as its message.
                throw new FaultException<Exception>(ex, ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public bool FileExistsIn12Hive(string ProjectRelativePath, int PathKind)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // PathKind is passed through unchanged to PushDown.PathExistsIn12Hive after the
                // rights check.
                return PushDown.PathExistsIn12Hive(ProjectRelativePath, PathKind);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public Stream GetFileIn12Hive(string _12HiveRelativePath)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // The path is resolved inside the SharePoint install folder, so a path that climbs
                // out of it throws before any existence check.
                string FilePath = CombineWithinFolder(SharePointLibrary.GetSharePointInstallPath(), _12HiveRelativePath);
                if (!File.Exists(FilePath)) throw new FileNotFoundException("Could not find file '" + _12HiveRelativePath + "' in 12 hive.");
                // The stream is returned open for reading, and the file stays open until the
                // stream is closed. This constructor lets other readers share the file.
                return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public string[] EnumerateFilesIn12HiveDirectory(string _12HiveRelativePath)
        {
            try
            {
                CheckIfFarmAdminPerm();
                // Resolved and checked like GetFileIn12Hive. A missing directory faults with the
                // relative path in the message.
                string Dir12Hive = CombineWithinFolder(SharePointLibrary.GetSharePointInstallPath(), _12HiveRelativePath);
                if (!Directory.Exists(Dir12Hive)) throw new FileNotFoundException("Could not find directory '" + _12HiveRelativePath + "' in 12 hive.");
                List<string> RelativeFiles = new List<string>();
                // Only files directly in the directory are listed, by name alone. An empty
                // directory gives an empty array.
                foreach (string filePath in Directory.GetFiles(Dir12Hive))
                    RelativeFiles.Add(Path.GetFileName(filePath));
                return RelativeFiles.ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        #endregion

        #region helper methods
        /// <summary>
        /// This returns the full path of RelativePath under BaseDir, or throws when it resolves
        /// anywhere else. For example, base "C:\Temp\" becomes "C:\Temp". "a.wsp" gives
        /// "C:\Temp\a.wsp", "..\Windows\x" gives "C:\Windows\x" and is rejected. The trailing
        /// separator in the prefix check also rejects a sibling folder such as "C:\TempX\a". The
        /// platform's separator is used, since GetFullPath returns paths with it.
        /// </summary>
        internal static string CombineWithinFolder(string BaseDir, string RelativePath)
        {
            string FullBase = Path.GetFullPath(BaseDir).TrimEnd(Path.DirectorySeparatorChar);
            string FullPath = Path.GetFullPath(FullBase + "\\" + RelativePath);
            // A RelativePath of "." resolves to the base itself and passes through the equality
            // test.
            if (!FullPath.Equals(FullBase, StringComparison.OrdinalIgnoreCase) &&
                !FullPath.StartsWith(FullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("Path '" + RelativePath + "' is outside of '" + BaseDir + "'.");
            return FullPath;
        }

        static int ExecuteCommand(string ExecutablePath, string arguments, out string output)
        {
            using (Process p = new Process())
            {
                p.StartInfo.Arguments = arguments;
                p.StartInfo.FileName = ExecutablePath;
                // Shell execution must be off for standard output and error to be redirected.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();
                // Only standard output is kept; standard error is drained in the background so that
                // the child never blocks on it. Output is read to its end and the child awaited
                // before the exit code is checked.
                p.BeginErrorReadLine();
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();

                // A non-zero exit code throws with the captured output as the message, so a
                // returned exit code is always 0.
                if (p.ExitCode != 0)
                {
                    if (output == null) output = "Exitcode: " + p.ExitCode.ToString();
                    throw new Exception("Error occured: " + output);
                }
                return p.ExitCode;
            }
        }

        public static void WriteStreamToFile(Stream SourceStream, string DestinationFile)
        {
            // Used both as the file stream's buffer and as the copy chunk size, 32 KB.
            int BufferSize = 32768;

            // FileMode.Create replaces any existing content, and FileShare.None keeps other
            // handles out while writing.
            using (FileStream F1 = new FileStream(DestinationFile, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize))
            {
                byte[] Buffer = new byte[BufferSize];
                int BytesRead = 0;
                // Copies until Read returns 0 and writes only the bytes actually read. For a
                // 70000-byte stream read in full chunks, that is 32768, 32768 and 4464 bytes. The
                // source stream is left open for the caller to close.
                while ((BytesRead = SourceStream.Read(Buffer, 0, BufferSize)) > 0)
                {
                    F1.Write(Buffer, 0, BytesRead);
                }
            }
        }
        #endregion
    }
}

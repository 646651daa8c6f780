/*
 * Defines the WCF service contract through which a client drives SharePoint development tasks on
 * the server. These tasks cover installing and activating features, deploying solution packages
 * and installing assemblies. They also cover recycling application pools, querying content types,
 * browsing the explorer tree, and reading or writing files under the 12 hive. Every member carries
 * OperationContract, and a method added without that attribute is not exposed by the service.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ServiceModel;

namespace SPVisualDev.Services
{
    // The IMainService contains all methods exposed by the WCF interface.
    [ServiceContract(Namespace = "urn:SPVisualDevWinSvc#MainService")]
    
    public interface IMainService
    {
        [OperationContract]
        string GetServiceVersion();
        [OperationContract]
        bool TestConnectivity();
        [OperationContract]
        void InstallFeature(string FeatureName, bool Force);
        [OperationContract]
        void UninstallFeature(string FeatureName, bool Force);
        [OperationContract]
        void ActivateFeature(string FeatureName, string Url, bool Force);
        [OperationContract]
        void DeactivateFeature(string FeatureName, string Url, bool Force);
        [OperationContract]
        void DeployWSP(String WSPFileName, string TempWSPFileName, string[] WebApplicationURLs, bool bGAC);
        [OperationContract]
        void RecycleIISAppPools(string Url);
        [OperationContract]
        int GetWebApplicationPID(string Url);
        [OperationContract]
        int GetServicePID();
        [OperationContract]
        void BinInstall(string AssemblyFileName, string AssemblyTempFileName, string ParentAssemblyFullName, bool Gac, int Operation, string[] AppBinURLs);
        /// <summary>
        /// The upload arrives as a Stream, which WCF's stream programming model accepts only as the
        /// sole body parameter of an operation, so other arguments cannot be added here.
        /// </summary>
        [OperationContract]
        string UploadTempFile(Stream FileToUpload);

        [OperationContract]
        string GetContentTypeGroups(string Url);
        [OperationContract]
        string GetContentTypesByGroup(string Url, string Group);
        [OperationContract]
        string GetContentTypesData(string Url, string Name);

        [OperationContract]
        string GetAllBuiltInContentTypes();

        /// <summary>
        /// Parent is declared as the interface type, so the serializer can only carry the concrete
        /// Ex types listed as known types. A new explorer node class must be added here and to the
        /// matching lists on GetSubGroups and GetProperties, or calls carrying it fail to
        /// serialize. The order of the attributes carries no meaning.
        /// </summary>
        [ServiceKnownType(typeof(ExFeature))]
        
        [ServiceKnownType(typeof(ExField))]
        [ServiceKnownType(typeof(ExFarmSolution))]
        [ServiceKnownType(typeof(ExEventReceiver))]
        [OperationContract()]
        [ServiceKnownType(typeof(ExFarm))]
        [ServiceKnownType(typeof(ExFeaturesCollection))]
        [ServiceKnownType(typeof(ExContentType))]
        [ServiceKnownType(typeof(ExSite))]
        [ServiceKnownType(typeof(ExWebApplication))]
        [ServiceKnownType(typeof(ExWeb))]
        [ServiceKnownType(typeof(ExList))]
        List<IExplorerObjectContainer> GetChildren(IExplorerObjectContainer Parent, string SubGroup);

        /// <summary>
        /// Lists the same eleven known types as GetChildren, since Parent is again passed as the
        /// interface.
        /// </summary>
        [ServiceKnownType(typeof(ExFarmSolution))]
        [ServiceKnownType(typeof(ExEventReceiver))]
        [ServiceKnownType(typeof(ExFeature))]
        [OperationContract]
        [ServiceKnownType(typeof(ExFarm))]
        [ServiceKnownType(typeof(ExWebApplication))]
        [ServiceKnownType(typeof(ExSite))]
        [ServiceKnownType(typeof(ExField))]
        [ServiceKnownType(typeof(ExWeb))]
        [ServiceKnownType(typeof(ExList))]
        [ServiceKnownType(typeof(ExFeaturesCollection))]
        [ServiceKnownType(typeof(ExContentType))]
        List<string> GetSubGroups(IExplorerObjectContainer Parent);

        /// <summary>
        /// Returns a string-to-string dictionary, whereas the node interface's own GetProperties
        /// returns object, so the client receives a flat name-to-value map.
        /// </summary>
        [ServiceKnownType(typeof(ExFarm))]
        [OperationContract]
        [ServiceKnownType(typeof(ExEventReceiver))]
        [ServiceKnownType(typeof(ExWebApplication))]
        [ServiceKnownType(typeof(ExSite))]
        [ServiceKnownType(typeof(ExWeb))]
        [ServiceKnownType(typeof(ExList))]
        [ServiceKnownType(typeof(ExFeaturesCollection))]
        [ServiceKnownType(typeof(ExFeature))]
        [ServiceKnownType(typeof(ExContentType))]
        [ServiceKnownType(typeof(ExField))]
        [ServiceKnownType(typeof(ExFarmSolution))]
        Dictionary<string, string> GetProperties(IExplorerObjectContainer Parent);

        [OperationContract]
        void DeletePathIn12Hive(string ProjectRelativePath, int PathKind);
        [OperationContract]
        void PutFile(byte[] File, string DestinationPath);
        [OperationContract]
        void CreateDirectoryIn12Hive(string ProjectRelativePath);
        [OperationContract]
        bool PutFileIn12Hive(string TempFileName, DateTime[] TimeInfo, string ProjectRelativePath, bool OverWriteIfOlder, bool ForceOverwrite);
        [OperationContract]
        bool FileExistsIn12Hive(string ProjectRelativePath, int PathKind);
        [OperationContract]
        Stream GetFileIn12Hive(string _12HiveRelativePath);
        [OperationContract]
        string[] EnumerateFilesIn12HiveDirectory(string _12HiveRelativePath);
    }
}

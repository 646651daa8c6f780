using System;
using System.IO;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Maps a path relative to the project ("12\TEMPLATE\LAYOUTS\x\p.aspx", with or without a
    /// leading backslash) into the SharePoint 12 hive. PathKind 0 means a file, 1 a folder.
    /// </summary>
    public static class PushDown
    {
        public static string GetProjectItem12HivePath(string ProjectRelativePath)
        {
            string path = ProjectRelativePath.TrimStart('\\');
            if (!path.StartsWith("12\\", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Path '" + ProjectRelativePath + "' is not inside the project's 12 folder.");
            return MainService.CombineWithinFolder(SharePointLibrary.GetSharePointInstallPath(), path.Substring(3));
        }

        public static void CreatePathIn12Hive(string ProjectRelativePath)
        {
            Directory.CreateDirectory(GetProjectItem12HivePath(ProjectRelativePath));
        }

        public static void DeletePathIn12Hive(string ProjectRelativePath, int PathKind)
        {
            string path = GetProjectItem12HivePath(ProjectRelativePath);
            if (PathKind == 1)
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }

        public static bool PathExistsIn12Hive(string ProjectRelativePath, int PathKind)
        {
            string path = GetProjectItem12HivePath(ProjectRelativePath);
            return PathKind == 1 ? Directory.Exists(path) : File.Exists(path);
        }
    }

    /// <summary>
    /// Feature files on the server: DestinationPath is relative to the 12 hive.
    /// </summary>
    public static class Features
    {
        public static void PutFile(byte[] File, string DestinationPath)
        {
            string path = MainService.CombineWithinFolder(SharePointLibrary.GetSharePointInstallPath(), DestinationPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, File);
        }
    }

    /// <summary>
    /// Internet Information Services, reached through its ADSI provider as on Windows.
    /// </summary>
    public static class IIS
    {
        public static void RecycleIISAppPool(string Url)
        {
            Microsoft.SharePoint.Administration.SPWebApplication WebApp = Microsoft.SharePoint.Administration.SPWebApplication.Lookup(new Uri(Url));
            if (WebApp == null) throw new Exception("'" + Url + "' is not a valid web application.");
            using (System.DirectoryServices.DirectoryEntry AppPool = new System.DirectoryServices.DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + WebApp.ApplicationPool.Name))
                AppPool.Invoke("Recycle", null);
        }
    }
}

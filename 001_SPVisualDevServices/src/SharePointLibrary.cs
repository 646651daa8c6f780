using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Finds the local SharePoint installation; the service and the add-in both call these.
    /// </summary>
    public static class SharePointLibrary
    {
        /// <summary>
        /// Checks if the OS version is x64 as well as the WSS 3.0 is 32-bit.
        /// </summary>
        /// <returns></returns>
        public static bool CheckIf32bitOn64()
        {
            // Returns true whenever SPFarm.Local is null. That covers a 32-bit process on 64-bit
            // SharePoint, but also any other reason the farm cannot be reached.
            return !(SPFarm.Local != null);
        }

        /// <summary>
        /// Gets the installed sharepoint installation path from registry. The value not neccesarily belongs
        /// to WSS (Windows SharePoint Services) installation. This function does not use WSS OM.
        /// </summary>
        /// <returns></returns>
        public static string GetSharePointInstallPath()
        {
            string retVal = null;

            //First check up Microsoft Shared Tools! (on 64 bit on 32 bit software, hence suppressing the exception)
            try
            {
                // Shared Tools is tried first; the "" default makes a missing value read as empty.
                retVal = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Shared Tools\Web Server Extensions\12.0", "Location", "");
            }
            catch { }

            try
            {
                //If Shared Tools not present, check for WSS installation, and get the directory from the location of any standard file.
                //  WSS registry key is not readable.
                if (!CheckIf32bitOn64())
                {
                    if (string.IsNullOrEmpty(retVal))
                    {
                        // The "fields" feature lives under TEMPLATE\FEATURES\fields, so its
                        // folder's grandparent's parent is the 12 hive root.
                        SPFeatureDefinition fde = SPFarm.Local.FeatureDefinitions["fields"];
                        DirectoryInfo FeaturesRoot = Directory.GetParent(fde.RootDirectory);
                        retVal = FeaturesRoot.Parent.Parent.FullName;
                    }
                }
            }
            catch { }

            try
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    //If Neither Shared Tools nor WSS is found, Use Environment variable to find 12 hive directory.
                    string file = @"\Microsoft Shared\web server extensions\12\BIN\STSADM.exe";
                    retVal = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + file;

                    // If STSADM.exe is not under the process's Common Files, CommonProgramW6432 is
                    // used, which is where a 32-bit process finds 64-bit shared files.
                    if (string.IsNullOrEmpty(retVal) || !File.Exists(retVal))
                        retVal = Environment.GetEnvironmentVariable("CommonProgramW6432") + @"\Microsoft Shared\web server extensions\12";
                    else
                        retVal = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Microsoft Shared\web server extensions\12";
                }
            }
            catch {}

            // Throws unless the final path exists as a directory, so callers never get null.
            if (!Directory.Exists(retVal)) throw new Exception("Can not find SharePoint 12 hive on system.");
            if (!string.IsNullOrEmpty(retVal)) if (retVal.EndsWith(@"\")) retVal = retVal.Substring(0, retVal.Length - 1);

            return retVal;
        }
    }
}

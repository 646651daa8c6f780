#!/usr/bin/env bash
# Installer of the sample farm of the SharePoint stand-in, as SharePoint's and SPVisualDev's own
# installers would do it: copies farm.xml and the 12 hive (with the stand-in's
# build output as ISAPI\Microsoft.SharePoint.dll) into a folder (default
# /tmp/spvisualdev-farm; farm changes go there, not into the repository) and writes the registry
# values that the stand-in and the service read. Mono keeps the registry in files: MONO_REGISTRY_PATH
# moves the machine part elsewhere.
set -e
here=$(cd "$(dirname "$0")" && pwd)
top=$(cd "$here/../../.." && pwd)
farm=${1:-/tmp/spvisualdev-farm}
mkdir -p "$farm"
cp -r "$here/farm.xml" "$here/12" "$farm/"
mkdir -p "$farm/12/ISAPI"
cp "$top/stubs/SharePoint/bin/Debug/net48/Microsoft.SharePoint.dll" "$farm/12/ISAPI/"
csharp <<CS
var key = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Shared Tools\Web Server Extensions\12.0";
Microsoft.Win32.Registry.SetValue(key, "Location", @"$farm/12");
Microsoft.Win32.Registry.SetValue(key + @"\Secure\ConfigDB", "dsn", @"$farm/farm.xml");
Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\SPVisualDev", "InstallPath", @"$top/001_SPVisualDevServices/host/bin/Debug/net48");
CS
echo "Sample farm installed in $farm"

/*
 * Finds the Silverlight 2.0 SDK install folder in the local machine registry and derives from it
 * the path of System.Web.Silverlight.dll under Libraries\Server. Both values are computed on first
 * read and cached in static fields.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeCentral.Helpers {
    public static class SilverlightSDKHelper {
        const string SilverlightSDKRegKey = @"SOFTWARE\Microsoft\Microsoft SDKs\Silverlight\v2.0";
        static string installPath;
        static string systemWebSilverlightPath;
        public static string InstallPath {
            get {
                // Only a non-empty result is kept; when the key or value is absent, null is
                // returned and the registry is read again on every later access.
                if(String.IsNullOrEmpty(installPath))
                    installPath = GetInstallPath();
                return installPath;
            }
        }
        public static string SystemWebSilverlightPath {
            get {
                if(String.IsNullOrEmpty(systemWebSilverlightPath))
                    systemWebSilverlightPath = GetSystemWebSilverlightPath();
                return systemWebSilverlightPath;
            }
        }
        static string GetSystemWebSilverlightPath() {
            if(String.IsNullOrEmpty(InstallPath))
                return null;
            return Path.Combine(InstallPath, @"Libraries\Server\System.Web.Silverlight.dll");
        }
        static string GetInstallPath() {
            // Reads the value named Install Path from the Install Path subkey of the v2.0 key; a
            // missing subkey gives null.
            using(RegistryKey key = Registry.LocalMachine.OpenSubKey(SilverlightSDKRegKey + @"\Install Path")) {
                if(key == null)
                    return null;
                return (string)key.GetValue("Install Path", null);
            }
        }
    }
}

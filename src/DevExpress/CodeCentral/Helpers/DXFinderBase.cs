/*
 * Shared registry lookup for installed DevExpress versions. Each subclass supplies the HKLM keys
 * and relative folders for each technology. GetRootDirectory opens "<key>\v<major>.<minor>",
 * checks an optional build number and reads RootDirectory, which the Get...DllsFolder methods
 * combine with the relative path. Installed versions are listed by enumerating "vX.Y" subkeys and
 * appending their numeric Build value. The public methods dispatch on DXTechnology and throw for
 * any value other than DXperience, Silverlight or XAF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeCentral.Helpers {

    public abstract class DXFinderBase {
        const string ProjectConverterRelativePath = @"..\..\Tools\DXperience\ProjectConverter.exe";
        const string ProjectConverterConsoleRelativePath = @"..\..\Tools\DXperience\ProjectConverter-console.exe";

        protected abstract string XAFRegKey { get; }
        protected abstract string DXperienceRegKey { get; }
        protected abstract string DXperienceRelativePath { get; }
        protected abstract string XAFRelativePath { get; }
        protected abstract string GetSilverlightDllsFolder(string version);
        protected abstract List<string> GetSilverlightInstalledVersions();

        /// <summary>
        /// IntPtr is 8 bytes only in a 64-bit process, where subclasses switch to the Wow6432Node
        /// keys.
        /// </summary>
        protected bool Is64Bit { get { return IntPtr.Size == 8; } }

        /// <summary>
        /// The version needs at least two dot-separated parts. For example, "12.1.5" opens
        /// "&lt;regKey&gt;\v12.1", requires its Build value to be "5" and returns its
        /// RootDirectory, while "12.1" skips the build check. A missing key or a mismatched build
        /// gives null.
        /// </summary>
        protected string GetRootDirectory(string regKey, string version) {
            if(!regKey.EndsWith("\\")) 
                regKey += "\\";

            var parts = version.Split(new char[] { '.' });
            string key = "v" + parts[0] + "." + parts[1];
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(regKey + key, false)) {
                if(subKey == null)
                    return null;
                if(!CheckBuildNumber(parts, subKey))
                    return null;
                return (string)subKey.GetValue("RootDirectory");
            }
        }
        private bool CheckBuildNumber(string[] versionParts, RegistryKey key) {
            if (versionParts.Length == 2) return true;
            // Build is compared as text, so a stored Build of 5 matches "5" but not "05".
            return Convert.ToString(key.GetValue("Build")) == versionParts[2];
        }

        public string GetDllsFolder(string version, DXTechnology technology) {
            switch (technology) {
                case DXTechnology.DXperience:
                    return GetDXperienceDllsFolder(version);
                case DXTechnology.Silverlight:
                    return GetSilverlightDllsFolder(version);
                case DXTechnology.XAF:
                    return GetXAFDllsFolder(version);
                default:
                    throw new NotImplementedException();
            }
        }
        public bool IsVersionInstalled(string version, DXTechnology technology) {
            return !string.IsNullOrEmpty(GetDllsFolder(version, technology));
        }

        
        public List<string> GetInstalledVersions(DXTechnology technology) {
            switch (technology) {
                case DXTechnology.DXperience:
                    return GetDXperienceInstalledVersions();
                case DXTechnology.Silverlight:
                    return GetSilverlightInstalledVersions();
                case DXTechnology.XAF:
                    return GetXAFInstalledVersions();
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// The converter executables sit two levels above the DXperience dlls folder. Version needs
        /// two to four numeric parts: "9.2.10" is below 9.3 and selects ProjectConverter.exe, while
        /// "9.3.4" selects the console variant.
        /// </summary>
        public string GetProjectConverterPath(string version) {
            string dllsFolder = GetDllsFolder(version, DXTechnology.DXperience);
            if(string.IsNullOrEmpty(dllsFolder)) 
                return null;
            Version ver = new Version(version);
            string relativePath = ver < new Version("9.3") ? ProjectConverterRelativePath : ProjectConverterConsoleRelativePath;

            return Path.GetFullPath(Path.Combine(dllsFolder, relativePath));
        }

        protected string GetDXperienceDllsFolder(string version) {
            string root = GetRootDirectory(DXperienceRegKey, version);
            if(string.IsNullOrEmpty(root))
                return null;
            return Path.Combine(root, DXperienceRelativePath);
        }
        protected string GetXAFDllsFolder(string version) {
            string root = GetRootDirectory(XAFRegKey, version);
            if(string.IsNullOrEmpty(root))
                return null;
            return Path.Combine(root, XAFRelativePath);
        }

        protected List<string> GetDXperienceInstalledVersions() {
            return GetDXperienceInstalledVersionsCore(DXperienceRegKey);
        }
        protected List<string> GetXAFInstalledVersions() {
            return GetDXperienceInstalledVersionsCore(XAFRegKey);
        }
        /// <summary>
        /// A subkey "v12.1" with Build 5 yields "12.1.5". Subkeys that fail the name or build
        /// checks are skipped, and a missing parent key gives an empty list.
        /// </summary>
        private List<string> GetDXperienceInstalledVersionsCore(string regKey) {
            var result = new List<string>();
            using(RegistryKey parentKey = Registry.LocalMachine.OpenSubKey(regKey, false)) {
                if(parentKey == null)
                    return result;

                string[] keyNames = parentKey.GetSubKeyNames();
                foreach(string subkey in keyNames) {
                    if(CheckRegSubKeyName(subkey)) {
                        // Each opened subkey is disposed in the finally block, even if reading
                        // Build throws.
                        RegistryKey key = parentKey.OpenSubKey(subkey);
                        try {
                            string buildNumber = Convert.ToString(key.GetValue("Build"));
                            if(CheckBuildNumer(buildNumber)) {
                                result.Add(subkey.Substring(1) + "." + buildNumber);
                            }

                        } finally {
                            if(key != null)
                                key.Dispose();
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Accepts only "v" followed by exactly two integer parts, such as "v9.1". "v9" is too
        /// short, and "v9.1.2" has three parts.
        /// </summary>
        private bool CheckRegSubKeyName(string subkey) {
            if(subkey.Length < 4 || subkey[0] != 'v')
                return false;
            string[] parts = subkey.Substring(1).Split(new char[] { '.' });
            int temp;
            if(parts.Length != 2 ||
                !int.TryParse(parts[0], out temp) ||
                !int.TryParse(parts[1], out temp))
                return false;
            return true;
        }
        /// <summary>
        /// Build must parse as an int, so non-numeric values are left out.
        /// </summary>
        private bool CheckBuildNumer(string buildNumber) {
            int temp;
            return !string.IsNullOrEmpty(buildNumber) && int.TryParse(buildNumber, out temp);
        }
    }
}

/*
 * Locates 8.x-era installs. DXperience and XAF are found through their own registry roots. The
 * Silverlight controls are found through an installer uninstall entry, whose "Inno Setup: App
 * Path" value gives the install folder. A Silverlight folder is accepted only if the file version
 * of DevExpress.AgDataGrid.v8.2.dll there matches the requested version, or cannot be read. That
 * same file version is the only Silverlight version it reports.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeCentral.Helpers {
    public class DXFinder82 : DXFinderBase {
        const string dxRootKey = @"SOFTWARE\Developer Express .NET\";
        const string dxRootKey64 = @"SOFTWARE\Wow6432Node\Developer Express .NET\";
        const string xafRootKey = @"SOFTWARE\eXpressApp Framework\";
        const string xafRootKey64 = @"SOFTWARE\Wow6432Node\eXpressApp Framework\";
        const string slRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A469310B-93B4-4683-9553-BEAA4796FDE8}_is1";
        const string slRootKey64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A469310B-93B4-4683-9553-BEAA4796FDE8}_is1";

        protected override string DXperienceRelativePath { get { return @"Sources\DevExpress.DLL"; } }
        protected override string XAFRelativePath { get { return @"Sources\DevExpress.DLL"; } }
        protected string SilverlightRelativePath { get { return @"Sources\DevExpress.Dll"; } }

        protected override string DXperienceRegKey { get { return Is64Bit ? dxRootKey64 : dxRootKey; } }
        protected override string XAFRegKey { get { return Is64Bit ? xafRootKey64 : xafRootKey; } }
        protected string SilverlightRegKey { get { return Is64Bit ? slRootKey64 : slRootKey; } }

        protected override string GetSilverlightDllsFolder(string version) {
            string result = GetSilverlightDllsFolderCore();
            // Null when the uninstall entry is missing or the version check fails.
            if(string.IsNullOrEmpty(result) || !CheckAgDataGridVersion(result, version))
                return null;
            return result;
        }

        protected override List<string> GetSilverlightInstalledVersions() {
            var result = new List<string>();
            // The list has zero or one entry, namely the DLL's file version string.
            string version = GetVersion();
            if(!string.IsNullOrEmpty(version))
                result.Add(version);
            return result;
        }

        private string GetSilverlightDllsFolderCore() {
            using(RegistryKey key = Registry.LocalMachine.OpenSubKey(SilverlightRegKey)) {
                if(key == null)
                    return null;
                return Path.Combine((string)key.GetValue("Inno Setup: App Path"), SilverlightRelativePath);
            }
        }
        private bool CheckAgDataGridVersion(string dllsFolder, string version) {
            string agDataGridVersion = GetVersion(dllsFolder);
            if(string.IsNullOrEmpty(agDataGridVersion))
                return true;

            for(int i = 0; i < version.Length; i++) {
                if(agDataGridVersion[i] != version[i])
                    return false;
            }
            return true;
        }
        private string GetVersion() {

            string dllsFolder = GetSilverlightDllsFolderCore();
            if(string.IsNullOrEmpty(dllsFolder))
                return null;
            return GetVersion(dllsFolder);
        }
        private string GetVersion(string dllsFolder) {
            if(dllsFolder == null)
                return null;
            // The file name is fixed, so only this 8.2 DLL is checked, whatever version is
            // requested.
            string agDataGridPath = Path.Combine(dllsFolder, "DevExpress.AgDataGrid.v8.2.dll");
            if(!File.Exists(agDataGridPath))
                return null;
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(agDataGridPath);
            return info.FileVersion;
        }
    }
}

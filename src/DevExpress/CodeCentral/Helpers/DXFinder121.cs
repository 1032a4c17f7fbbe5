/*
 * Locates installs registered under the DXperience registry root, which DXHelper uses for 12.x and
 * later. DXperience, XAF and Silverlight all share the one root key. The Silverlight folder and
 * version list are derived from the DXperience ones.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeCentral.Helpers {
    public class DXFinder121 : DXFinderBase {
        const string dxRootKey = @"SOFTWARE\DevExpress\DXperience\";
        const string dxRootKey64 = @"SOFTWARE\Wow6432Node\DevExpress\DXperience\";

        protected override string DXperienceRelativePath { get { return @"Bin\Framework"; } }
        protected override string XAFRelativePath { get { return @"Bin\Framework"; } }
        protected string SilverlightRelativePath { get { return @"Bin\Silverlight"; } }

        /// <summary>
        /// A 64-bit process reads the Wow6432Node copy, where a 32-bit installer's keys appear.
        /// </summary>
        protected override string DXperienceRegKey { get { return Is64Bit ? dxRootKey64 : dxRootKey; } }
        protected override string XAFRegKey { get { return Is64Bit ? dxRootKey64 : dxRootKey; } }

        protected override string GetSilverlightDllsFolder(string version) {
            string root = GetRootDirectory(DXperienceRegKey, version);
            if(string.IsNullOrEmpty(root))
                return null;
            return Path.Combine(root, SilverlightRelativePath);
        }

        protected override List<string> GetSilverlightInstalledVersions() {
            return GetDXperienceInstalledVersions();
        }
        
    }
}

/*
 * Locates installs from the 9.1 layout onward, under the DevExpress Components and eXpressApp
 * Framework registry roots. Silverlight reuses the Components root and its version list.
 * DXFinder112 keeps these keys but points every technology at Bin\Framework folders instead of
 * Sources.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.CodeCentral.Helpers {
    public class DXFinder91 : DXFinderBase {
        const string dxRootKey = @"SOFTWARE\DevExpress\Components\";
        const string dxRootKey64 = @"SOFTWARE\Wow6432Node\DevExpress\Components\";
        const string xafRootKey = @"SOFTWARE\DevExpress\eXpressApp Framework\";
        const string xafRootKey64 = @"SOFTWARE\Wow6432Node\DevExpress\eXpressApp Framework\";

        protected override string DXperienceRelativePath { get { return @"Components\Sources\DevExpress.DLL"; } }
        protected override string XAFRelativePath { get { return @"eXpressApp Framework\Sources\DevExpress.DLL"; } }
        /// <summary>
        /// Virtual so that DXFinder112 can move Silverlight to the same folder as the other
        /// Components binaries.
        /// </summary>
        protected virtual string SilverlightRelativePath { get { return @"Components\Bin\Silverlight"; } }

        protected override string DXperienceRegKey { get { return Is64Bit ? dxRootKey64 : dxRootKey; } }
        protected override string XAFRegKey { get { return Is64Bit ? xafRootKey64 : xafRootKey; } }

        protected override string GetSilverlightDllsFolder(string version) {
            // The root comes from the Components key for the requested version, with the build
            // checked when one is given.
            string root = GetRootDirectory(DXperienceRegKey, version);
            if(string.IsNullOrEmpty(root))
                return null;
            return Path.Combine(root, SilverlightRelativePath);
        }
        protected override List<string> GetSilverlightInstalledVersions() {
            return GetDXperienceInstalledVersions();
        }
    }
    public class DXFinder112 : DXFinder91 {
        
        protected override string DXperienceRelativePath { get { return @"Components\Bin\Framework"; } }
        protected override string XAFRelativePath { get { return @"eXpressApp Framework\Bin\Framework"; } }
        protected override string SilverlightRelativePath { get { return @"Components\Bin\Framework"; } }
    }
}

/*
 * Static entry point that picks a version-specific finder and answers version and path queries
 * through it. GetFinder chooses among four lazily created finders by major and minor number, and
 * the path methods forward to that finder. Installed versions are gathered from three finders and
 * sorted, and the "installed" helpers choose among them against a list of supported versions. It
 * also loads DevExpress.Data from the GAC for reflection only, to read its public key token and
 * NUnit reference. It also formats display names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelveTec;

namespace DevExpress.CodeCentral.Helpers {
    public static class DXHelper {
        /// <summary>
        /// Each finder is created on first use of its property and reused after that.
        /// </summary>
        static DXFinderBase finder82;
        static DXFinderBase finder91;
        static DXFinderBase finder112;
        static DXFinderBase finder121;
        static bool Is64Bit { get { return IntPtr.Size == 8; } }
        static DXFinderBase Finder82 {
            get {
                if(finder82 == null) {
                    finder82 = new DXFinder82();
                }
                return finder82;
            }
        }
        static DXFinderBase Finder91 {
            get {
                if(finder91 == null) {
                    finder91 = new DXFinder91();
                }
                return finder91;
            }
        }
        static DXFinderBase Finder112 {
            get {
                if(finder112 == null) {
                    finder112 = new DXFinder112();
                }
                return finder112;
            }
        }
        static DXFinderBase Finder121 {
            get {
                if(finder121 == null) {
                    finder121 = new DXFinder121();
                }
                return finder121;
            }
        }

        /// <summary>
        /// Major and minor must be integers, and a missing minor counts as 0. "8.2" gives Finder82;
        /// "10.2" and "11.1" give Finder91; "11.2" gives Finder112; "12.1" and anything newer give
        /// Finder121.
        /// </summary>
        static DXFinderBase GetFinder(string version) {
            var parts = version.Split(new char[] { '.' });
            var major = int.Parse(parts[0]);
            var minor = parts.Length > 1 ? int.Parse(parts[1]) : 0;

            if (major <= 8)
                return Finder82;
            if (major < 11 || ((major == 11) && (minor < 2)))
                return Finder91;
            if ((major == 11) && (minor >= 2))
                return Finder112;
            if (major == 12)
                return Finder121;
            return Finder121;
        }
        /// <summary>
        /// Throws when there is no minor part; "12.1.5" gives "12.1".
        /// </summary>
        public static string GetMajor(string version) {
            var parts = version.Split(new char[] { '.' });
            if(parts.Length < 2)
                throw new ArgumentException("version");
            return parts[0] + "." + parts[1];
        }
        /// <summary>
        /// Null when the DLL is not found in the GAC folder. Only the first matching reference is
        /// kept. With no match, the name stays empty and ReferenceNUnit is false.
        /// </summary>
        public static DXDataInfo GetDXDataInfo(string version) {
            string fullPath = GetDataFileName(GetMajor(version));
            if (string.IsNullOrEmpty(fullPath)) return null;

            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(fullPath);
            if (assembly == null)
                return null;
            string publicKeyToken = AssemblyHelper.GetAssemblyPublicKeyToken(assembly);
            string nunitName = string.Empty;
            foreach (AssemblyName referencedAssembly in assembly.GetReferencedAssemblies()) {
                if (referencedAssembly.FullName.IndexOf("nunit.framework", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                    nunitName = referencedAssembly.FullName;
                    break;
                }
            }
            return new DXDataInfo(publicKeyToken, nunitName);
        }

        public static string GetDXDataPublicKeyToken(string version) {
            DXDataInfo info = GetDXDataInfo(version);
            if (info == null)
                return null;
            return info.PublicKeyToken;
        }

        private static string GetDataFileName(string major) {
            // The path goes from the system folder to
            // "..\assembly\GAC_MSIL\DevExpress.Data.v<major>". The first subdirectory returned is
            // used and must hold the DLL.
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"..\assembly\GAC_MSIL\DevExpress.Data.v" + major);
            dirPath = Path.GetFullPath(dirPath);
            if (!Directory.Exists(dirPath))
                return null;
            string[] dirs = Directory.GetDirectories(dirPath);
            if (dirs.Length == 0)
                return null;
            string name = Path.Combine(dirs[0], "DevExpress.Data.v" + major + ".dll");
            if (!File.Exists(name))
                return null;
            return name;
        }

        public static string GetProjectConverterFileName(string version) {
            return GetFinder(version).GetProjectConverterPath(version);
        }
        
        public static string GetAssembliesFolder(string version, DXTechnology technology) {
            return GetFinder(version).GetDllsFolder(version, technology);
        }
        static bool IsVersionInstalled(string version, DXTechnology technology) {
            return GetFinder(version).IsVersionInstalled(version, technology);
        }

        /// <summary>
        /// The 8.2, 9.1 and 12.1 finders are asked. The 9.1 registry root also covers the 11.2
        /// layout. After sorting, the list goes from lowest version to highest.
        /// </summary>
        public static List<string> GetInstalledVersions(DXTechnology technology) {
            var result = new List<string>();
            result.AddRange(Finder82.GetInstalledVersions(technology));
            result.AddRange(Finder91.GetInstalledVersions(technology));
            result.AddRange(Finder121.GetInstalledVersions(technology));
            result.Sort(new ExampleVersionComparer());
            return result;
        }
        
        /// <summary>
        /// The DXperience and XAF forms need three integer parts. "12.1.5" as DXperience gives
        /// "DXperience v2012 vol 1.5", and major 9 is padded to "v2009". Silverlight versions with
        /// major "8" use the free controls name with the whole private string.
        /// </summary>
        public static string GetPublicVersion(string privateVersion, DXTechnology technology) {
            var parts = privateVersion.Split(new char[] { '.' });
            switch (technology) {
                case DXTechnology.DXperience:
                    return GetDXperiencePublicVersion(parts);
                case DXTechnology.XAF:
                    return GetXAFPublicVersion(parts);
                case DXTechnology.Silverlight:

                    if (parts[0] == "8") {
                        return GetFreeSilverlightPublicVersion(privateVersion);
                    }

                    return GetDXperiencePublicVersion(parts);
                default:
                    throw new ArgumentException("technology");
            }
        }
        static string GetDXperiencePublicVersion(string[] parts) {
            return string.Format("DXperience v20{0:00} vol {1}.{2}", int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }
        static string GetXAFPublicVersion(string[] parts) {
            return string.Format("DXperience Universal v20{0:00} vol {1}.{2}", int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }
        static string GetFreeSilverlightPublicVersion(string privateVersion) {
            return "Free Silverlight Controls " + privateVersion;
        }

        /// <summary>
        /// With supported versions given, returns the last of them that is installed. With an empty
        /// list, returns the highest installed version.
        /// </summary>
        public static string GetInstalledVersion(List<string> supportedVersions, DXTechnology technology) {
            if(supportedVersions.Count > 0) {
                return GetInstalledVersionCore(supportedVersions, technology);
            }
            return GetLastInstaledVersion(technology);
        }

        public static string GetInstalledAndNotSupportedVersion(List<string> supportedVersions, DXTechnology technology) {
            
            return GetInstalledAndNotSupportedVersion(supportedVersions, GetLastInstaledVersion(technology));
        }
        /// <summary>
        /// Keeps the given version if the comparer ranks it at or above any supported version, and
        /// otherwise returns an empty string. Null or empty input comes back unchanged.
        /// </summary>
        public static string GetInstalledAndNotSupportedVersion(List<string> supportedVersions, string lastInstaledVersion) {
            string version = lastInstaledVersion ;
            if(!string.IsNullOrEmpty(version)) {
                bool found = false;
                var comparer = new ExampleVersionComparer();
                foreach(string supportedVersion in supportedVersions) {
                    if(comparer.Compare(version, supportedVersion) >= 0) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    version = string.Empty;
                }
            }
            return version;
        }
        
 
        /// <summary>
        /// Takes the last entry of the sorted list, and null when nothing is installed.
        /// </summary>
        public static string GetLastInstaledVersion(DXTechnology technology) {
            List<string> installedVersions = GetInstalledVersions(technology);
            if (installedVersions.Count <= 0)
                return null;
            return installedVersions[installedVersions.Count - 1];
        }

        /// <summary>
        /// Scans from the end, so later entries in the list win. Returns null if none of them is
        /// installed.
        /// </summary>
        static string GetInstalledVersionCore(List<string> versions, DXTechnology technology) {
            for (int i = versions.Count - 1;  i >= 0; i-- ) {
                if (IsVersionInstalled(versions[i], technology))
                    return versions[i];
            }
            return null;
        }
	
    }
}

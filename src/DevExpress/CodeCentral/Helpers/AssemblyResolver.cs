/*
 * Turns an assembly name into the full path of that DLL inside an installed DevExpress assemblies
 * folder. Resolve sorts the name into a technology by its prefix, forces Silverlight for
 * Silverlight applications, takes the version from the name's "v" segment, and asks DXHelper for
 * that folder. Non-DevExpress names and folders that don't exist on disk give null.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace DevExpress.CodeCentral.Helpers {
    public class AssemblyResolver : IAssemblyResolver {
        /// <summary>
        /// Returns false only for names without the "DevExpress." prefix. Other names start as
        /// DXperience and are narrowed to XAF or Silverlight by prefix.
        /// </summary>
        protected bool TryGetTechnology(string assemblyName, out DXTechnology technology) {
            technology = DXTechnology.DXperience;

            if(!CheckSignatures(assemblyName, new string[] { "DevExpress." }))
                return false;
            if(CheckSignatures(assemblyName, new string[] { "DevExpress.ExpressApp.", "DevExpress.Persistent." }))
                technology = DXTechnology.XAF;
            if(CheckSignatures(assemblyName, new string[] { "DevExpress.Ag" }))
                technology = DXTechnology.Silverlight;

            return true;
        }

        bool CheckSignatures(string assemblyName, params string[] signatures) {
            for(int index = 0; index < signatures.Length; index++) {
                if(assemblyName.StartsWith(signatures[index], StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        public static string GetVersion(string assemblyName) {
            // The greedy ".+" backtracks to the last "v" that is followed by digits, so
            // "DevExpress.Data.v12.1.dll" gives "12.1".
            Match match = Regex.Match(assemblyName, @".+v(\d+\.\d+)+(?:.dll)*");
            if (!match.Success)
                return null;
            return match.Groups[1].Value;

        }
        string IAssemblyResolver.Resolve(string assemblyName, bool slApplication) {
            DXTechnology technology;
            if(!TryGetTechnology(assemblyName, out technology)) {
                return null;
            }
            if(slApplication) {
                technology = DXTechnology.Silverlight;
            }
            string dir = DXHelper.GetAssembliesFolder(GetVersion(assemblyName), technology);
            if(!Directory.Exists(dir))
                return null;
            string path = Path.Combine(dir, assemblyName);
            // Names may come with or without the extension: "DevExpress.Data.v12.1" becomes
            // "...\DevExpress.Data.v12.1.dll".
            if(!path.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase))
                path += ".dll";
            return path;
        }
    }
}

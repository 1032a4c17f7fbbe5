/*
 * Loads an assembly from a file path inside a separate application domain and records its full
 * name, version and the simple names of the assemblies it references. The class derives from
 * MarshalByRefObject, so a caller in another domain works with it through a proxy: it sets
 * AssemblyFile, calls Collect, then reads FullName, Version and References.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeCentral {
    public class AssemblyFileInfo : MarshalByRefObject {
        string assemblyFile = String.Empty;
        string fullName = String.Empty;
        Version version;
        List<string> references = new List<string>();

        public string AssemblyFile {
            get { return assemblyFile; }
            set { assemblyFile = value; }
        }
        public string FullName {
            get { return fullName; }
        }
        public Version Version {
            get { return version; }
        }
        public List<string> References {
            get { return references; }
        }
        /// <summary>
        /// Does nothing when AssemblyFile is null or empty, so results from an earlier call stay in
        /// place.
        /// </summary>
        public void Collect() {
            if (string.IsNullOrEmpty(AssemblyFile))
                return;
            AssemblyName assemblyName = new AssemblyName();
            assemblyName.CodeBase = AssemblyFile;
            // The domain check comes before Assembly.Load, so a call from any other domain never
            // loads the assembly into the current domain.
            if (AppDomain.CurrentDomain.FriendlyName != "AssemblyInfoCollector")
                throw new Exception(string.Format("This method should be called from the AssemblyInfoCollector domain only. Current domain is \"{0}\"",
                    AppDomain.CurrentDomain.FriendlyName));
            Assembly a = Assembly.Load(assemblyName);
            fullName = a.FullName;
            version = a.GetName().Version;
            AssemblyName[] refs = a.GetReferencedAssemblies();
            // The list is refilled on every call, its capacity preset to the reference count.
            references.Clear();
            References.Capacity = refs.Length;
            foreach (AssemblyName r in refs) {
                references.Add(r.Name);
            }
        }
        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the proxy stays usable for as long
        /// as the object lives.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }
    }
}

/*
 * Reads the version and public key token out of an assembly's full display name, compares dotted
 * version strings numerically, and loads an assembly file's raw bytes. IsVersionNewer tests a
 * given version against the version of the assembly that holds this helper.
 */
using System;
using System.IO;
using System.Reflection;

namespace DevExpress.CodeCentral.Helpers {
	public class AssemblyHelper {
		public static string AssemblyVersion {
			get { return GetAssemblyVersion(typeof(AssemblyHelper).Assembly); }
		}
		public static string GetAssemblyVersion(Assembly assembly) {
			return GetFullNamePart(assembly.FullName, "Version", "1.0.0.0");
		}
		public static string GetAssemblyPublicKeyToken(Assembly assembly) {
			return GetFullNamePart(assembly.FullName, "PublicKeyToken", String.Empty);
		}
		static string GetFullNamePart(string assemblyFullName, string part, string defaultValue) {
			string[] parts = assemblyFullName.Split(new char[] { ',' });
			string matchString = " " + part + "=";
			for(int i = 0; i < parts.Length; i++) {
				if(parts[i].StartsWith(matchString)) {
					return parts[i].Substring(matchString.Length);
				}
			}
			return defaultValue;
		}
		public static bool IsVersionNewer(string ver) {
			return CompareVersions(ver, AssemblyVersion) > 0;
		}
		public static int CompareVersions(string ver1, string ver2) {
			string[] parts1 = ver1.Split(new char[] { '.' });
			string[] parts2 = ver2.Split(new char[] { '.' });
			// Parts are compared as integers from left to right and the first unequal pair
			// decides, so "10.0" counts as newer than "9.0".
			for(int i = 0; i < parts1.Length; i++) {
				int v1 = Convert.ToInt32(parts1[i]);
				int v2 = Convert.ToInt32(parts2[i]);
				if(v1 != v2) {
					if(v1 > v2) return 1;
					if(v1 < v2) return -1;
				}
			}
			return 0;
		}
		public static byte[] LoadAssemblyRaw(string assemblyFile) {
			byte[] assemblyRaw;
			using(FileStream fs = new FileStream(assemblyFile, FileMode.Open, FileAccess.Read)) {
				assemblyRaw = new byte[fs.Length];
				fs.Read(assemblyRaw, 0, assemblyRaw.Length);
			}
			return assemblyRaw;
		}
	}
}

/*
 * Reads and writes the runner's settings and its ".dxsample" file association under
 * HKEY_CLASSES_ROOT. The handler key holds the open command, the samples folder and the IDE
 * version, and the extension key's default value points to the handler key. Writes need admin
 * rights, which IsAdmin probes by trying a write. The command classes check that before they
 * change anything.
 */
using System;
using System.Security;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec.Helpers {
	public class RegistrationHelper {
		const string DxSampleRunnerKeyName = "dxsample_runner";
		const string SampleFileDescription = "CYLEREL Code Central Sample";

		public static string DXSampleRunner {
			get {
				try {
					using(RegistryKey key = Registry.ClassesRoot.OpenSubKey(DxSampleRunnerKeyName + "\\shell\\open\\command")) {
						if(key == null)
							return null;
						string value = key.GetValue("") as string;
						// The command is stored as a quoted path followed by ` "%1"`, and the
						// getter strips the leading quote and that 6-character tail. For example,
						// `"C:\a.exe" "%1"` (15 chars) gives Substring(1, 8) = C:\a.exe. A value
						// of 7 or fewer chars gives null.
						if(string.IsNullOrEmpty(value) || value.Length - @""" ""%1""".Length - 1 <= 0)
							return null;
						return value.Substring(1, value.Length - @""" ""%1""".Length - 1);
					}
				} catch(SecurityException) {
					throw;
				} catch(Exception) {
					return null;
				}
			}
			set {
				using(RegistryKey key = EnsureSubKey(Registry.ClassesRoot, DxSampleRunnerKeyName + "\\shell\\open\\command")) {
					if(key == null)
						throw new SecurityException("Cannot register .dxsample handler.");
					key.SetValue("", @"""" + value + @""" ""%1""");
				}
			}
		}

		static string samplesFolder;
		public static string SamplesFolder {
			get {
				// The first non-empty value read is cached, while a null or empty value is read
				// from the registry again on each call.
				if(string.IsNullOrEmpty(samplesFolder)) {
					using(RegistryKey key = Registry.ClassesRoot.OpenSubKey(DxSampleRunnerKeyName)) {
						if(key == null)
							return null;
						samplesFolder = key.GetValue("SamplesFolder") as string;
					}
				}
				return samplesFolder;
			}
			set {
				using(RegistryKey key = EnsureSubKey(Registry.ClassesRoot, DxSampleRunnerKeyName)) {
					key.SetValue("SamplesFolder", value);
				}
			}
		}

		public static VisualStudioVersion VSVersion {
			get {
				using(RegistryKey key = Registry.ClassesRoot.OpenSubKey(DxSampleRunnerKeyName)) {
					if(key != null) {
						object value = key.GetValue("VSVersion");
						if(value != null)
							return (VisualStudioVersion)Enum.Parse(typeof(VisualStudioVersion), value.ToString());
					}
					// A missing key or value falls back to VS2008, and an unknown stored name
					// makes Enum.Parse throw.
					return VisualStudioVersion.VS2008;
				}
			}
			set {
				using(RegistryKey key = EnsureSubKey(Registry.ClassesRoot, DxSampleRunnerKeyName)) {
					key.SetValue("VSVersion", value.ToString());
				}
			}
		}

		public static bool IsAdmin {
			get {
				try {
					// Write access is probed by creating the handler key and adding and then
					// removing a throwaway value. Any exception counts as not admin.
					RegistryKey key = Registry.ClassesRoot.CreateSubKey(DxSampleRunnerKeyName);
					key.SetValue("FakeKey", "");
					key.DeleteValue("FakeKey");
					key.Close();
				} catch(Exception) {
					return false;
				}
				return true;
			}
		}

		public static bool IsVista {
			get { return Environment.OSVersion.Version.Major >= 6; }
		}

		public static void EnsureFileAssociationIsRegistered() {
			using(RegistryKey key = EnsureSubKey(Registry.ClassesRoot, ".dxsample")) {
				// Each default value is written only when it differs from the current one.
				if((key.GetValue("") as string) != DxSampleRunnerKeyName)
					key.SetValue("", DxSampleRunnerKeyName);
			}
			using(RegistryKey key = EnsureSubKey(Registry.ClassesRoot, DxSampleRunnerKeyName)) {
				if((key.GetValue("") as string) != SampleFileDescription)
					key.SetValue("", SampleFileDescription);
			}
		}
		public static bool EnsureSampleRunnerIsRegistered(string currentAppPath) {
			// When another path is registered, it is replaced unless that assembly loads and
			// AssemblyHelper.IsVersionNewer reports its version. In that case false is returned
			// and the existing registration stays. A registered path that cannot be loaded is
			// overwritten.
			if(DXSampleRunner != currentAppPath) {
				System.Reflection.Assembly runner = SafeReflectionOnlyAssemblyLoad(DXSampleRunner);
				if(runner != null) {
					string version = AssemblyHelper.GetAssemblyVersion(runner);
					if(AssemblyHelper.IsVersionNewer(version))
						return false;
				}
				DXSampleRunner = currentAppPath;
			}
			return true;
		}

		public static void ClearRegistration() {
			DeleteSubKey(Registry.ClassesRoot, ".dxsample");
			DeleteSubKey(Registry.ClassesRoot, DxSampleRunnerKeyName);
		}

		public static RegistryKey EnsureSubKey(RegistryKey key, string name) {
			// The key is opened writable first and created only when absent.
			RegistryKey subKey = key.OpenSubKey(name, true);
			if(subKey == null)
				subKey = key.CreateSubKey(name);
			return subKey;
		}
		public static void DeleteSubKey(RegistryKey key, string name) {
			// A missing key makes this a no-op. The probe handle is closed before the tree is
			// deleted.
			RegistryKey subkey = key.OpenSubKey(name);
			if(subkey != null) {
				subkey.Close();
				key.DeleteSubKeyTree(name);
			}
		}

		/// <summary>
		/// Returns null for a null or empty name and for any load failure, so an unusable
		/// registered path does not block registration.
		/// </summary>
		private static System.Reflection.Assembly SafeReflectionOnlyAssemblyLoad(string fileName) {
			try {
				if(String.IsNullOrEmpty(fileName))
					return null;
				return System.Reflection.Assembly.ReflectionOnlyLoadFrom(fileName);
			} catch {
				return null;
			}
		}
	}
}

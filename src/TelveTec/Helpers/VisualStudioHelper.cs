/*
 * Detects installed Visual Studio versions from the local machine registry and picks the one that
 * should open a sample. A version counts as installed when its registry key holds an InstallDir
 * whose devenv.exe exists, and InstalledVersions caches that scan once per instance.
 * CheckIfVisualStudioInstalled combines the stored user choice, the sample's supported IDEs and
 * message boxes to either settle on a version or refuse. Display names map both ways through the
 * static displayText table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.IO.IsolatedStorage;
using DevExpress.CodeCentral;
using System.Windows.Forms;

namespace TelveTec.Helpers {    
	public class VisualStudioHelper {
		/// <summary>
		/// A 64-bit process reads the 32-bit registration under Wow6432Node. Is64Bit goes by
		/// pointer size, so the choice follows the process rather than the operating system.
		/// </summary>
		const string VSRegKey32 = @"SOFTWARE\Microsoft\VisualStudio";
		const string VSRegKey64 = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio";
		const string MSSoftwareKey32 = @"SOFTWARE\Microsoft";
		const string MSSoftwareKey64 = @"SOFTWARE\Wow6432Node\Microsoft";

		const string VisualStudio2005 = "Microsoft Visual Studio 2005";
		const string VisualStudio2008 = "Microsoft Visual Studio 2008";
		const string VisualStudio2010 = "Microsoft Visual Studio 2010";
		static Dictionary<VisualStudioVersion, string> displayText;
		/// <summary>
		/// Shared instance created lazily on first read; the setter replaces it.
		/// </summary>
		static VisualStudioHelper active;

		static VisualStudioHelper() {
			displayText = new Dictionary<VisualStudioVersion, string>();
			displayText.Add(VisualStudioVersion.VS2005, VisualStudio2005);
			displayText.Add(VisualStudioVersion.VS2008, VisualStudio2008);
			displayText.Add(VisualStudioVersion.VS2010, VisualStudio2010);
		}
		public static VisualStudioHelper Active {
			get {
				if(active == null) { active = new VisualStudioHelper(); }
				return active;
			}
			set {
				if(Object.ReferenceEquals(value, active))
					return;
				active = value;
			}
		}

		protected bool Is64Bit {
			get { return IntPtr.Size == 8; }
		}
		protected string VSRegKey {
			get {
				if(!Is64Bit) return VSRegKey32;
				return VSRegKey64;
			}
		}
		protected string MSSoftwareRegKey {
			get {
				if(!Is64Bit) return MSSoftwareKey32;
				return MSSoftwareKey64;
			}
		}

		List<VisualStudioVersion> installedVersions;
		public List<VisualStudioVersion> InstalledVersions {
			get {
				if(installedVersions == null) {
					installedVersions = new List<VisualStudioVersion>();
					// Checks every enum member and sorts by enum value, so the last item is the
					// installed version that sorts last. The list is built only once, so later
					// installs go unseen by this instance.
					foreach(VisualStudioVersion version in Enum.GetValues(typeof(VisualStudioVersion))) {
						if(IsVersionInstalled(version)) {
							installedVersions.Add(version);
						}
					}
					installedVersions.Sort();
				}
				return installedVersions;
			}
		}
		public bool IsVSExpressInstalled {
			get {
				// Any registry failure, including a missing Microsoft key, is swallowed and
				// reported as false.
				try {
					using(RegistryKey key = Registry.LocalMachine.OpenSubKey(MSSoftwareRegKey)) {
						if(key == null)
							throw new Exception("MSSoftwareRegKey wasn't found");
						RegistryKey subKey = key.OpenSubKey("VWDExpress");
						if(subKey != null) {
							subKey.Close();
							return true;
						}
						subKey = key.OpenSubKey("VCSExpress");
						if(subKey != null) {
							subKey.Close();
							return true;
						}
						subKey = key.OpenSubKey("VBExpress");
						if(subKey != null) {
							subKey.Close();
							return true;
						}
					}
				} catch {
				}
				return false;
			}
		}

		#region Installed versions
		/// <summary>
		/// The key is closed in finally even when reading InstallDir throws.
		/// </summary>
		protected virtual bool IsVersionInstalled(string ver) {
			RegistryKey key = OpenVSKey(ver);
			if(key != null) {
				try {
					string sInstallDir = key.GetValue("InstallDir") as string;
					return !String.IsNullOrEmpty(sInstallDir) && File.Exists(GetDevEnvPath(sInstallDir));
				} finally {
					key.Close();
				}
			}
			return false;
		}
		public bool IsVersionInstalled(VisualStudioVersion version) {
			return IsVersionInstalled(ConvertVersionToString(version));
		}
		#endregion

		#region Conversion
		string ConvertVersionToString(VisualStudioVersion version) {
			switch(version) {
				case VisualStudioVersion.VS2005: return "8.0";
				case VisualStudioVersion.VS2008: return "9.0";
				case VisualStudioVersion.VS2010: return "10.0";
				default: throw new ArgumentException("Unknown version");
			}
		}
		public VisualStudioVersion ConvertStringToVersion(string str) {
			// Matches by substring, so any text that contains a product name resolves; the names
			// are checked in the order listed.
			if(str.Contains(VisualStudio2005)) return VisualStudioVersion.VS2005;
			if(str.Contains(VisualStudio2008)) return VisualStudioVersion.VS2008;
			if(str.Contains(VisualStudio2010)) return VisualStudioVersion.VS2010;
			throw new ArgumentException("Unknown version");
		}
		/// <summary>
		/// Throws KeyNotFoundException for an enum value that has no entry in displayText.
		/// </summary>
		public string GetDisplayText(VisualStudioVersion version) {
			return displayText[version];
		}
		public VisualStudioVersion GetVisualStudioVersionFromDisplayText(string text) {
			foreach(KeyValuePair<VisualStudioVersion, string> pair in displayText) {
				if(pair.Value == text)
					return pair.Key;
			}
			throw new ArgumentException("Unknown display text");
		}
		#endregion

		public string GetDevEnvPath(VisualStudioVersion version) {
			using(RegistryKey key = OpenVSKey(version)) {
				string sInstallDir = (string)key.GetValue("InstallDir");
				return GetDevEnvPath(sInstallDir);
			}
		}
		string GetDevEnvPath(string installDir) {
			return Path.Combine(installDir, "devenv.exe");
		}

		protected RegistryKey OpenVSKey(VisualStudioVersion ver) {
			return OpenVSKey(ConvertVersionToString(ver));
		}
		protected RegistryKey OpenVSKey(string ver) {
			return Registry.LocalMachine.OpenSubKey(VSRegKey + "\\" + ver);
		}

		#region Check
		public List<VisualStudioVersion> FilterByInstalledVersions(List<VisualStudioVersion> supportedVersions) {
			List<VisualStudioVersion> res = new List<VisualStudioVersion>();
			// Preserves the order of supportedVersions, which CheckIfVisualStudioInstalled relies
			// on when it takes the last entry.
			foreach(VisualStudioVersion ver in supportedVersions) {
				if(IsVersionInstalled(ver))
					res.Add(ver);
			}
			return res;
		}
		public bool TryGetVersionToUse(VisualStudioVersion selectedVersion, List<VisualStudioVersion> supportedVersions, out VisualStudioVersion versionToUse) {
			List<VisualStudioVersion> installedVersions = FilterByInstalledVersions(supportedVersions);
			// True only when the selected version is both supported and installed.
			if(installedVersions.Contains(selectedVersion)) {
				versionToUse = selectedVersion;
				return true;
			} else {
				versionToUse = VisualStudioVersion.VS2005;
				return false;
			}
		}
		public bool CheckIfVisualStudioInstalled(SampleConfig config, out VisualStudioVersion versionToUse) {
			// Step one: if the stored choice is not installed but something else is, the choice
			// switches to the installed version that sorts last in enum order.
			if(!IsVersionInstalled(RegistrationHelper.VSVersion) && InstalledVersions.Count > 0)
				RegistrationHelper.VSVersion = InstalledVersions[InstalledVersions.Count - 1]; // last VS				
			// Step two: when the stored choice is not an installed supported IDE, the last
			// installed entry of the sample's supported list is offered. E.g. with VS2008 stored,
			// supported [VS2010] and VS2010 installed, the user is asked to switch to VS2010. With
			// no supported IDE installed, a warning is shown and the method returns false.
			if(!TryGetVersionToUse(RegistrationHelper.VSVersion, config.SupportedIDEs, out versionToUse)) {
				List<VisualStudioVersion> installedVersions = FilterByInstalledVersions(config.SupportedIDEs);
				if(installedVersions.Count == 0) {
					WarnTheVSRequired(config.SupportedIDEs);
					return false;
				}
				versionToUse = installedVersions[installedVersions.Count - 1]; // last VS				
				// Declining refuses to open; accepting returns true without storing the new
				// version as the user's choice.
				if(!AskToChangeVS(RegistrationHelper.VSVersion, versionToUse))
					return false;
			}
			return true;
		}
		void WarnTheVSRequired(List<VisualStudioVersion> supportedIDEs) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("This sample requires one of these products to be installed on your system:");
			foreach(VisualStudioVersion ide in supportedIDEs) {
				sb.AppendLine(GetDisplayText(ide));
			}
			sb.AppendLine("You need to install one of them to open this sample.");
			// The Express note is added only when no supported full edition was found and an
			// Express product key exists.
			if(IsVSExpressInstalled) {
				sb.AppendLine("We detected that your system has only Visual Studio Express installed. This tool doesn't support Express editions yet. \r\n" + 
					"Please change the .dxsample file extension to .zip and extract the project manually.");
			}
			MessageBox.Show(sb.ToString(), "Incorrect Visual Studio version");
		}
		bool AskToChangeVS(VisualStudioVersion selectedVersion, VisualStudioVersion suggestedVersion) {
			StringBuilder sb = new StringBuilder();
			sb.Append("You have selected to open samples with ").Append(GetDisplayText(selectedVersion)).AppendLine(" which is not supported by this sample.");
			sb.Append("Would you like to use ").Append(GetDisplayText(suggestedVersion)).Append(" instead?");
			return MessageBox.Show(sb.ToString(), "Incorrect Visual Studio version", MessageBoxButtons.YesNo) == DialogResult.Yes;
		}
		#endregion
	}
}

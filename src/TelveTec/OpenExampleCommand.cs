/*
 * Opens a zipped sample in several steps: it reads the sample's sample.config, picks a product
 * version and unpacks the archive into the samples folder. It then converts the sample for the
 * installed version, prepares the solution and starts the IDE on it. Execute runs these steps in
 * order and stops at the first one that fails or that the user cancels. Configuration runs first
 * when no samples folder is registered, and that is also the only case that requires admin rights.
 * GetTargetFolder and UnpackSample both reject paths that resolve outside their root folder.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using TelveTec.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using DevExpress.CodeCentral.Helpers;


namespace TelveTec {
	public class OpenExampleCommand : PerformConfigurationCommand {
		string fileName;
		UpdateDownloader updateDownloader;

		public OpenExampleCommand(string fileName) {
			// A missing file is rejected here, so CreateCommand fails before any work is done.
			if(!File.Exists(fileName))
				throw new Exception("File " + fileName + " doesn't exist.");
			this.fileName = fileName;
		}
		protected string FileName { get { return fileName; } }
		protected UpdateDownloader UpdateDownloader {
			get {
				// Created on first use.
				if(updateDownloader == null)
					updateDownloader = new UpdateDownloader();
				return updateDownloader;
			}
		}
		public override bool RequiresAdminRights { get { return RequiresConfiguration; } }
		public override void Execute() {
			// PerformConfiguration returns false when the options dialog is cancelled, and that
			// ends the command.
			if(RequiresConfiguration && !PerformConfiguration())
				return;

			SampleConfig config = SampleConfig.LoadConfig(FileName, AssemblyHelper.AssemblyVersion);
			if(config == null) {
				MessageBox.Show("Invalid sample file!", "Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// A sample that needs a newer runner goes to the update process instead of being
			// opened.
			if(AssemblyHelper.IsVersionNewer(config.RequiredExampleRunnerVersion)) {
				UpdateDownloader.PerformUpdate(new string[]{FileName});
				return;
			}
			VisualStudioVersion visualStudioVersion;
			if(!VisualStudioHelper.Active.CheckIfVisualStudioInstalled(config, out visualStudioVersion))
				return;
			if(config.SupportedVersions.Count == 0) {
				MessageBox.Show("This example wasn't tested yet.");
                return;
            }
            
			string installedAndNotSupported = string.Empty;
            string installedVersion, targetFolder, openVersion;

			// The version is chosen in this order: an installed supported version, then an
			// installed unsupported one, then the last supported version. That last one is the
			// highest, because LoadConfig sorts the list in ascending order. For example, with
			// supported versions 1.1 and 1.2 and nothing installed, the sample opens as 1.2.
			installedVersion = DXHelper.GetInstalledVersion(config.SupportedVersions, config.Technology);
			if(string.IsNullOrEmpty(installedVersion))
				installedAndNotSupported = DXHelper.GetInstalledAndNotSupportedVersion(config.SupportedVersions, config.Technology);

			if(string.IsNullOrEmpty(installedVersion))
				openVersion = string.IsNullOrEmpty(installedAndNotSupported) ? config.SupportedVersions[config.SupportedVersions.Count - 1] : installedAndNotSupported;
			else
				openVersion = installedVersion;
            

			targetFolder = GetTargetFolder(RegistrationHelper.SamplesFolder, config.ProductName, openVersion, config.Name, config.ExampleID);
			if(string.IsNullOrEmpty(targetFolder))
				return;

			UnpackSample(FileName, config, targetFolder, openVersion);

			string prepareVersion = string.Empty;
			// Without an installed supported version, the user is warned and the sample is
			// converted for the installed unsupported version, if there is one. With nothing
			// installed, no conversion runs.
			if(string.IsNullOrEmpty(installedVersion)) {
				MessageBox.Show(GetWarnDXIsNotInstalledMessage(config), "The sample can't be compiled");
				prepareVersion = installedAndNotSupported;
			} else
				prepareVersion = installedVersion;
			if(!string.IsNullOrEmpty(prepareVersion)) {
				using(SampleConverter converter = new SampleConverter(targetFolder, prepareVersion, config.Technology))
					converter.ConvertSample();
			}

			SolutionHelper.PrepareSolutionFiles(targetFolder, visualStudioVersion, GetDescription(config),
				config.ExampleID, openVersion, config.KeepNUnitTests);

			SolutionHelper.CreateDescriptionFile(targetFolder, config.Name, config.Description, config.ExampleUrl);

			OpenSolution(targetFolder, visualStudioVersion);

			// Update files are cleared only after the solution has been started.
			UpdateDownloader.ClearUpdateFiles();
		}
		private string GetTargetFolder(string baseFolder, string productName, string version, string name, string exampleId) {
			// The name is capped at 80 chars plus "..." (83 in all), and then invalid file-name
			// characters become '_'.
			string folderName = !string.IsNullOrEmpty(exampleId) ? exampleId : name;
			if(folderName.Length > 80) folderName = folderName.Substring(0, 80) + "...";
			folderName = CorrectPathChars(folderName, Path.GetInvalidFileNameChars());

			string targetFolder = Path.Combine(Path.Combine(Path.Combine(baseFolder, productName), version), folderName);
			// The product name and version come from the sample file and could hold rooted or ".."
			// segments. This full-path prefix check rejects any result that lands outside the
			// samples folder.
			if(!Path.GetFullPath(targetFolder).StartsWith(GetRootPath(baseFolder), StringComparison.OrdinalIgnoreCase))
				throw new Exception("The sample file names a folder outside the samples folder: " + targetFolder);
			// If the user declines to overwrite, null is returned, which stops Execute.
			if(Directory.Exists(targetFolder))
				if(MessageBox.Show("This sample will be unpacked to the \"" + targetFolder + "\" folder. This folder already exists and its content will be overwritten.\n" +
					"Would you like to continue?", "Directory already exists", MessageBoxButtons.YesNo) == DialogResult.No)
					return null;
			return targetFolder;
		}

		/// <summary>
		/// Replaces each invalid character with '_', so the length stays the same.
		/// </summary>
		string CorrectPathChars(string name, char[] invalid) {
			System.Text.StringBuilder result = new StringBuilder(name.Length);
			for(int i = 0; i < name.Length; i++)
				if(Array.IndexOf(invalid, name[i]) >= 0)
					result.Append('_');
				else
					result.Append(name[i]);
			return result.ToString();
		}

		private string GetDescription(SampleConfig config) {
			return string.Format("DevExpress Code Central Example:\r\n{0}\r\n\r\n{1}\r\n\r\nYou can find sample updates and versions for different programming languages here:\r\n{2}",
				config.Name, TextFilesHelper.GetWrappedText(80, config.Description), config.ExampleUrl);
		}
		private void UnpackSample(string sampleFile, SampleConfig config, string targetFolder, string targetVersion) {
			using(ZipFile zip = new ZipFile(sampleFile)) {
				// The target folder is emptied or created first, so old files never mix with the
				// new ones.
				if(Directory.Exists(targetFolder))
					DirectoryHelper.ClearDirectory(targetFolder);
				else
					Directory.CreateDirectory(targetFolder);

				string rootPath = GetRootPath(targetFolder);

				for(int i = 0; i < zip.Count; i++) {
					ZipEntry entry = zip[i];
					// Directory entries and the sample.config entry itself are not written.
					if(!entry.IsFile || entry.Name == "sample.config")
						continue;
					string entryPath = Path.GetFullPath(Path.Combine(targetFolder, entry.Name));
					// An entry name such as "../x" resolves outside the folder and aborts the
					// unpack.
					if(!entryPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
						throw new Exception("The sample file contains an entry outside the target folder: " + entry.Name);
					Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
					using(Stream stream = zip.GetInputStream(i)) {
						using(FileStream file = new FileStream(entryPath, FileMode.Create, FileAccess.Write)) {
							byte[] data = new byte[4096];
							while(true) {
								// For an entry recorded with size 0, zero bytes are requested,
								// Read returns 0 and an empty file results.
								int size = stream.Read(data, 0, entry.Size != 0 ? data.Length : 0);
								if(size <= 0)
									break;
								file.Write(data, 0, size);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The full path of the folder ending in a separator: a path inside the folder starts with it.
		/// </summary>
		static string GetRootPath(string folder) {
			string rootPath = Path.GetFullPath(folder);
			// Appending the separator keeps a folder "C:\S" from matching a sibling such as
			// "C:\Samples2".
			if(!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !rootPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				rootPath += Path.DirectorySeparatorChar;
			return rootPath;
		}
		private string GetWarnDXIsNotInstalledMessage(SampleConfig config) {
			StringBuilder messageBuilder = new StringBuilder();
			List<string> installedVersions = DXHelper.GetInstalledVersions(config.Technology);
			// When versions are installed they are listed first, and then all supported versions
			// follow.
			if(installedVersions.Count == 0)
				messageBuilder.AppendLine("This example requires one of the following versions:");
			else {
				messageBuilder.Append("This sample wasn't yet tested against the version");
				if(installedVersions.Count > 1)
					messageBuilder.Append('s');
				messageBuilder.Append(" you have installed (");
				foreach(string version in installedVersions)
					messageBuilder.Append(DXHelper.GetPublicVersion(version, config.Technology)).Append(", ");
				// Drops the ", " after the last installed version, so "(A, B, " becomes "(A, B".
				messageBuilder.Length -= 2;
				messageBuilder.AppendLine("), and requires one of the following versions:");
			}
			// Supported versions are separated by commas, with a period after the last one.
			for(int i = 0; i < config.SupportedVersions.Count; i++)
				messageBuilder.Append(DXHelper.GetPublicVersion(config.SupportedVersions[i], config.Technology))
					.Append(i != config.SupportedVersions.Count - 1 ? ", " : ".");
			messageBuilder.Append("\nSo, we don't guarantee that you'll be able to compile it.");
			return messageBuilder.ToString();
		}

		private void OpenSolution(string sampleFolder, VisualStudioVersion versionToUse) {
			using(Process process = new Process()) {
				// Starts the IDE for the chosen version on the quoted path of the solution found
				// in the sample folder.
				process.StartInfo.FileName = VisualStudioHelper.Active.GetDevEnvPath(versionToUse);
				process.StartInfo.Arguments = "\"" + DirectoryHelper.FindSolutionFile(sampleFolder) +"\"";
				process.StartInfo.Verb = "open";
				process.Start();
			}
		}
	}
}

/*
 * Shows the options dialog that sets the samples folder and IDE version, and stores them through
 * RegistrationHelper. It runs alone when the program starts without arguments. It is also the base
 * of OpenExampleCommand, which calls PerformConfiguration when no samples folder is registered
 * yet.
 */
using System;
using System.Windows.Forms;
using System.IO;
using TelveTec.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using DevExpress.CodeCentral.Helpers;


namespace TelveTec {
	public class PerformConfigurationCommand : RunnerCommandBase {
		public override void Execute() {
			PerformConfiguration();
		}
		public override bool RequiresAdminRights { get { return true; } }
		protected bool RequiresConfiguration { get { return string.IsNullOrEmpty(RegistrationHelper.SamplesFolder); } }
		protected bool PerformConfiguration() {
			// Throws instead of prompting, because the settings are written under
			// HKEY_CLASSES_ROOT.
			if(!RegistrationHelper.IsAdmin)
				throw new UnauthorizedAccessException();
			using(OptionsForm options = new OptionsForm()) {
				string samplesPath = RegistrationHelper.SamplesFolder;
				VisualStudioVersion visualStudioVersion = RegistrationHelper.VSVersion;
				if(string.IsNullOrEmpty(samplesPath))
					samplesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Samples");
				if(options.Show(false, ref samplesPath, ref visualStudioVersion) == DialogResult.OK) {
					// Existing samples are copied only when the old folder exists, the path
					// changed and the user agrees.
					if(Directory.Exists(RegistrationHelper.SamplesFolder) && !object.Equals(samplesPath, RegistrationHelper.SamplesFolder) && 
						MessageBox.Show("Would you like to copy the downloaded samples to the new folder?", "Samples folder changed", MessageBoxButtons.YesNo) == DialogResult.Yes)
						DevExpress.CodeCentral.Helpers.DirectoryHelper.CopyFolder(RegistrationHelper.SamplesFolder, samplesPath, true);
					RegistrationHelper.SamplesFolder = samplesPath;
					RegistrationHelper.VSVersion = visualStudioVersion;
					return true;
				}
			}
			// A cancelled dialog returns false.
			return false;
		}
	}
}

/*
 * A concrete converter that runs the ProjectConverter tool for one product version over the sample
 * folder. It shows message-box warnings when the base class reports missing assemblies or a
 * missing Silverlight SDK.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeCentral.Helpers;
using DevExpress.CodeCentral;

namespace TelveTec.Helpers {
	public class SampleConverter : SampleConverterBase {
		readonly string version;
		readonly DXTechnology technology;
		protected override void OnMissingAssembliesFound(FileNotFoundException e) {
			MessageBox.Show("Some assemblies are missing (" + Path.GetFileName(e.FileName) + "). You might not be able to build this example.",
				"DevExpress Example Runner", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
		protected override void OnSystemWebSilverlightNotFound() {
			MessageBox.Show("This sample requires Silverlight SDK. You might not be able to build this example.",
				"DevExpress Example Runner", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
		protected override string ConvertDirectory() {
			string convert = DXHelper.GetProjectConverterFileName(Version);
			// A missing converter is tolerated only for Silverlight samples whose version starts
			// with "8."; otherwise the returned message makes ConvertSample stop before correcting
			// references.
			if(!File.Exists(convert)
				&& !(Technology == DXTechnology.Silverlight && Version.StartsWith("8."))) {
				string message = "Your current installation is missing the ProjectConverter tool. Please repair the installation.";
				MessageBox.Show(message,
					"DevExpress Example Runner", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return message;
			}
			// The tool also receives the public key token derived from the version.
			ProcessHelper.ConvertDirectory(SampleFolder, convert, DXHelper.GetDXDataPublicKeyToken(version), String.Empty);
			return String.Empty;
		}
		protected string Version { get { return version; } }
		protected DXTechnology Technology { get { return technology; } }
		public SampleConverter(string samplefolder, string version, DXTechnology technology)
			: base(samplefolder, new AssemblyResolver()) {
			this.version = version;
			this.technology = technology;
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using TelveTec.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelveTec.Tests {
	/// <summary>
	/// Installs the stand-ins of stubs/ once (IDE 2008 and 2010, suite 9.3.5 and 10.2.4) into the
	/// registry at MONO_REGISTRY_PATH, and sets the samples folder, as a configured machine has them.
	/// </summary>
	static class Installation {
		public static readonly string RepositoryRoot;
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "telvetec-tests-" + Guid.NewGuid().ToString("N"));

		static Installation() {
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(Path.Combine(dir, "stubs", "install.sh")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			RepositoryRoot = dir;
			Process install = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(dir, "stubs", "install.sh") + "\" \"" + Folder + "\"") { UseShellExecute = false });
			install.WaitForExit();
			Assert.Equal(0, install.ExitCode);
			RegistrationHelper.SamplesFolder = Path.Combine(Folder, "Samples");
		}
		public static string SamplesFolder { get { return RegistrationHelper.SamplesFolder; } }
		public static string TempFolder(string name) {
			string path = Path.Combine(Folder, name);
			if(Directory.Exists(path))
				Directory.Delete(path, true);
			Directory.CreateDirectory(path);
			return path;
		}
	}
}

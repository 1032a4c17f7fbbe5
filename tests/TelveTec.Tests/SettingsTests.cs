/*
 * Tests cover the configuration command end to end and the folder copy helper. The first test
 * deletes the samples folder and uses a polling timer to find the options dialog, pick the second
 * Visual Studio entry and accept it. It then checks the folder and the registry values. The second
 * test checks that nested files land under the destination.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeCentral.Helpers;
using Microsoft.Win32;
using Xunit;

namespace TelveTec.Tests {
	public class SettingsTests {
		[Fact]
		public void OkCreatesTheFolderAndSavesBothValues() {
			string folder = Installation.SamplesFolder;
			// Deleting first means the later existence check proves that the command created the
			// folder.
			if(Directory.Exists(folder))
				Directory.Delete(folder, true);
			// An empty argument list must yield the configuration command.
			RunnerCommandBase command = RunnerCommandBase.CreateCommand(new string[0]);
			Assert.IsType<PerformConfigurationCommand>(command);
			Installation.OnUIThread(delegate {
				using(Timer timer = new Timer()) {
					// The timer polls every 100 ms, and Tick returns until an OptionsForm is open.
					// It then stops, so the selection and click happen only once.
					timer.Interval = 100;
					timer.Tick += delegate {
						OptionsForm form = Application.OpenForms.OfType<OptionsForm>().FirstOrDefault();
						if(form == null)
							return;
						timer.Stop();
						ComboBox versions = (ComboBox)form.Controls["vsVersionList"];
						Assert.Equal(new object[] { "Microsoft Visual Studio 2008", "Microsoft Visual Studio 2010" }, versions.Items.Cast<object>());
						// Index 1 is the 2010 entry, which is checked below as VS2010.
						versions.SelectedIndex = 1;
						form.AcceptButton.PerformClick();
					};
					timer.Start();
					command.Execute();
				}
			});
			Assert.True(Directory.Exists(folder));
			using(RegistryKey key = Registry.ClassesRoot.OpenSubKey("dxsample_runner")) {
				Assert.Equal(folder, key.GetValue("SamplesFolder"));
				Assert.Equal("VS2010", key.GetValue("VSVersion"));
			}
		}

		[Fact]
		public void CopyFolderKeepsSubFoldersInsideTheDestination() {
			string source = Installation.TempFolder("copy-source");
			Directory.CreateDirectory(Path.Combine(source, "Sub1", "Deep"));
			File.WriteAllText(Path.Combine(source, "a.txt"), "a");
			File.WriteAllText(Path.Combine(source, "Sub1", "Deep", "b.txt"), "b");
			string destination = Path.Combine(Installation.Folder, "copy-destination");

			DirectoryHelper.CopyFolder(source, destination, true);

			Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "a.txt")));
			Assert.Equal("b", File.ReadAllText(Path.Combine(destination, "Sub1", "Deep", "b.txt")));
		}
	}
}

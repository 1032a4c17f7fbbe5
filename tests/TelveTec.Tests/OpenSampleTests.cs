/*
 * Exercises opening a .dxsample archive from end to end, and checks its parts separately: reading
 * sample.config, refusing archive paths that escape the target, and choosing the suite and IDE
 * versions. MakeSample builds archives on the fly, either by zipping the repository's sample
 * folder or by writing given name and content pairs. The tests rely on Installation's registry,
 * which holds suites 9.3.5 and 10.2.4 and IDEs 2008 and 2010. They also set
 * RegistrationHelper.VSVersion, which is shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DevExpress.CodeCentral.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using TelveTec.Helpers;
using Xunit;

namespace TelveTec.Tests {
	public class OpenSampleTests {
		static string SampleSource { get { return Path.Combine(Installation.RepositoryRoot, "stubs", "sample"); } }

		/// <summary>
		/// Entries alternate name and text. For example, ("sample.config", xml, "a.txt", "x")
		/// yields two archive entries.
		/// </summary>
		static string MakeSample(string name, string folder, params string[] entries) {
			string file = Path.Combine(Installation.Folder, name + ".dxsample");
			if(folder != null) {
				// Zips the whole folder recursively, with no file filter.
				new FastZip().CreateZip(file, folder, true, null);
				return file;
			}
			// Disposing the ZipOutputStream finishes the archive and closes the file.
			using(ZipOutputStream zip = new ZipOutputStream(File.Create(file))) {
				for(int i = 0; i < entries.Length; i += 2) {
					zip.PutNextEntry(new ZipEntry(entries[i]));
					byte[] data = Encoding.UTF8.GetBytes(entries[i + 1]);
					zip.Write(data, 0, data.Length);
				}
			}
			return file;
		}
		static string Read(string folder, string file) {
			return File.ReadAllText(Path.Combine(folder, file));
		}

		[Fact]
		public void OpensThePreparedSolutionInTheIde() {
			// The target is Samples/WinForms/<chosen version>/<example id>. It is deleted first so
			// files left by an earlier run cannot satisfy the checks.
			string target = Path.Combine(Installation.SamplesFolder, "WinForms", "10.2.4", "E1234");
			if(Directory.Exists(target))
				Directory.Delete(target, true);
			string log = Path.Combine(Installation.Folder, "VisualStudio", "10.0", "Common7", "IDE", "devenv.log");
			// Deleting a missing file does nothing. Clearing the log lets the wait below see only
			// this run's IDE start.
			File.Delete(log);
			// Fixes the IDE at 2010, whose formats the solution checks below expect (Format
			// Version 11.00).
			RegistrationHelper.VSVersion = VisualStudioVersion.VS2010;

			// A single .dxsample path as the argument selects the open-sample command.
			RunnerCommandBase.CreateCommand(new[] { MakeSample("E1234", SampleSource) }).Execute();

			string project = Read(target, "WinApp/WinApp.csproj");
			// The reference is rewritten to 10.2.4, the newest installed version the sample
			// supports.
			Assert.Contains("Include=\"DevExpress.Data.v10.2, Version=10.2.4.0,", project);
			Assert.Contains("DevExpress.DLL/DevExpress.Data.v10.2.dll</HintPath>", project);
			// Source control bindings and the NUnit reference and test file are stripped, because
			// this sample does not keep its tests.
			Assert.DoesNotContain("Scc", project);
			Assert.DoesNotContain("nunit", project);
			Assert.DoesNotContain("Tests.cs", project);
			Assert.Contains("ToolsVersion=\"4.0\"", project);
			Assert.False(File.Exists(Path.Combine(target, "WinApp", "Tests.cs")));
			// The web assembly is copied into Bin together with the Data assembly it references.
			Assert.True(File.Exists(Path.Combine(target, "WebSite", "Bin", "DevExpress.Web.v10.2.dll")));
			Assert.True(File.Exists(Path.Combine(target, "WebSite", "Bin", "DevExpress.Data.v10.2.dll")));
			// Source files get a header naming the example and its title.
			Assert.StartsWith("// DevExpress Code Central Example:" + Environment.NewLine + "// How to bind a form to a data source" + Environment.NewLine, Read(target, "WinApp/Form1.cs"));
			// The solution is renamed after the example id.
			Assert.False(File.Exists(Path.Combine(target, "Sample.sln")));
			string solution = Read(target, "E1234.sln");
			Assert.DoesNotContain("SourceCodeControl", solution);
			Assert.Contains("Format Version 11.00", solution);
			Assert.Contains("# Visual Studio 2010", solution);
			Assert.Contains("https://www.example.com/E1234", Read(target, "readme.htm"));
			// The IDE is started without waiting for it, so the test polls up to 100 times at 100
			// ms, about 10 seconds, for the log to appear.
			for(int i = 0; i < 100 && !File.Exists(log); i++)
				Thread.Sleep(100);
			// The IDE receives the prepared solution's path as its only argument.
			Assert.Equal(Path.Combine(target, "E1234.sln"), File.ReadAllText(log).Trim());
		}

		[Fact]
		public void SampleConfigIsReadFromTheArchive() {
			// The versions are given out of order. The last argument becomes
			// RequiredExampleRunnerVersion.
			SampleConfig config = SampleConfig.LoadConfig(MakeSample("config", null, "sample.config",
				"<SampleConfig><ExampleID>E1</ExampleID><Description/><SupportedVersions><Version>10.2.4</Version><Version>9.3.5</Version><Version>10.1.10</Version></SupportedVersions>" +
				"<SupportedIDEs><IDE>Microsoft Visual Studio 2010</IDE><IDE>Microsoft Visual Studio 2005</IDE></SupportedIDEs><Technology>XAF</Technology><KeepNUnitTests>True</KeepNUnitTests></SampleConfig>"), "1.2.3.4");
			Assert.Equal("E1", config.ExampleID);
			// An empty element reads as an empty string, not null.
			Assert.Equal("", config.Description);
			// Sorted numerically: 10.1.10 precedes 10.2.4 because the minor part 1 is less than 2,
			// and both follow 9.3.5.
			Assert.Equal(new[] { "9.3.5", "10.1.10", "10.2.4" }, config.SupportedVersions);
			Assert.Equal(new List<VisualStudioVersion> { VisualStudioVersion.VS2005, VisualStudioVersion.VS2010 }, config.SupportedIDEs);
			Assert.Equal(DXTechnology.XAF, config.Technology);
			Assert.True(config.KeepNUnitTests);
			Assert.Equal("1.2.3.4", config.RequiredExampleRunnerVersion);

			// An archive without sample.config gives null rather than an exception.
			Assert.Null(SampleConfig.LoadConfig(MakeSample("no-config", null, "readme.txt", "none"), "1.0.0.0"));
		}

		[Fact]
		public void AnEntryOutsideTheTargetFolderIsRefused() {
			string config = Read(SampleSource, "sample.config").Replace("E1234", "E666");
			// The entry name climbs two folders above the target.
			string sample = MakeSample("E666", null, "sample.config", config, "../../escaped.txt", "x");
			Exception e = Assert.Throws<Exception>(() => RunnerCommandBase.CreateCommand(new[] { sample }).Execute());
			Assert.Equal("The sample file contains an entry outside the target folder: ../../escaped.txt", e.Message);
			// The refusal leaves no file where the escaping entry would have landed.
			Assert.False(File.Exists(Path.Combine(Installation.SamplesFolder, "WinForms", "10.2.4", "escaped.txt")));

			// Changes the folder name the config gives, WinForms, to ../Outside, which would place
			// the sample outside the samples folder.
			sample = MakeSample("E667", null, "sample.config", config.Replace("E666", "E667").Replace(">WinForms<", ">../Outside<"), "a.txt", "x");
			e = Assert.Throws<Exception>(() => RunnerCommandBase.CreateCommand(new[] { sample }).Execute());
			Assert.StartsWith("The sample file names a folder outside the samples folder: ", e.Message);
			Assert.False(Directory.Exists(Path.Combine(Installation.Folder, "Outside")));
		}

		[Fact]
		public void TheNewestSupportedInstalledVersionIsChosen() {
			// Both listed versions are installed, so the newer one, 10.2.4, wins.
			Assert.Equal("10.2.4", DXHelper.GetInstalledVersion(new List<string> { "9.3.5", "10.2.4" }, DXTechnology.DXperience));
			// 10.2.5 is not installed, so the choice falls back to 9.3.5. The build number must
			// match exactly.
			Assert.Equal("9.3.5", DXHelper.GetInstalledVersion(new List<string> { "9.3.5", "10.2.5" }, DXTechnology.DXperience));
			Assert.Null(DXHelper.GetInstalledVersion(new List<string> { "10.2.5" }, DXTechnology.DXperience));
			// An empty list yields the newest installed version.
			Assert.Equal("10.2.4", DXHelper.GetInstalledVersion(new List<string>(), DXTechnology.DXperience));
			// None of the listed versions is installed, so the installed 10.2.4 is offered.
			Assert.Equal("10.2.4", DXHelper.GetInstalledAndNotSupportedVersion(new List<string> { "8.2.1", "10.2.5" }, DXTechnology.DXperience));
			// With only 11.1.2 listed, the result is an empty string. A 10.2 entry, with or
			// without a build, leads to 10.2.4.
			Assert.Equal("", DXHelper.GetInstalledAndNotSupportedVersion(new List<string> { "11.1.2" }, DXTechnology.DXperience));
			Assert.Equal("10.2.4", DXHelper.GetInstalledAndNotSupportedVersion(new List<string> { "10.2" }, DXTechnology.DXperience));
			// No XAF version is installed here, which gives null, unlike the empty string above.
			Assert.Null(DXHelper.GetInstalledAndNotSupportedVersion(new List<string> { "8.2.1" }, DXTechnology.XAF));
		}

		[Fact]
		public void TheIdeIsChosenAmongTheInstalledAndSupportedOnes() {
			VisualStudioHelper helper = VisualStudioHelper.Active;
			// These are the two IDEs Installation registers.
			Assert.Equal(new List<VisualStudioVersion> { VisualStudioVersion.VS2008, VisualStudioVersion.VS2010 }, helper.InstalledVersions);
			VisualStudioVersion version;
			Assert.True(helper.TryGetVersionToUse(VisualStudioVersion.VS2008, new List<VisualStudioVersion> { VisualStudioVersion.VS2008, VisualStudioVersion.VS2010 }, out version));
			Assert.Equal(VisualStudioVersion.VS2008, version);
			// The only supported IDE, 2005, is not installed.
			Assert.False(helper.TryGetVersionToUse(VisualStudioVersion.VS2005, new List<VisualStudioVersion> { VisualStudioVersion.VS2005 }, out version));

			SampleConfig config = new SampleConfig();
			config.SupportedIDEs.AddRange(new[] { VisualStudioVersion.VS2005, VisualStudioVersion.VS2010 });
			RegistrationHelper.VSVersion = VisualStudioVersion.VS2005;
			// The preferred 2005 is not installed, so the supported and installed 2010 is chosen
			// and written back to RegistrationHelper.VSVersion.
			Assert.True(helper.CheckIfVisualStudioInstalled(config, out version));
			Assert.Equal(VisualStudioVersion.VS2010, version);
			Assert.Equal(VisualStudioVersion.VS2010, RegistrationHelper.VSVersion);
			Assert.Equal(Path.Combine(Installation.Folder, "VisualStudio/10.0/Common7/IDE/devenv.exe"), helper.GetDevEnvPath(version));
		}
	}
}

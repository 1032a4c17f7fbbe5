/*
 * Checks the three steps that prepare a sample folder: removing NUnit tests from code and
 * projects, converting solution and project files to an older IDE's formats, and running the
 * console project converter. Each test writes its input into a fresh folder from
 * Installation.TempFolder, which first wipes anything left by earlier runs.
 */
using System.IO;
using System.Threading.Tasks;
using DevExpress.CodeCentral.Helpers;
using Xunit;

namespace TelveTec.Tests {
	public class PreparationTests {
		[Fact]
		public async Task TestsAreRemovedFromCSharpAndVBFilesAndProjects() {
			string folder = Installation.TempFolder("tests-removal");
			// Code.cs mixes kept code with a [SetUp()] attribute, a fully qualified fixture and
			// the NUnit using. Only class Code, without the attribute, should remain.
			File.WriteAllText(Path.Combine(folder, "Code.cs"), "using NUnit.Framework;\nnamespace A {\n\tpublic class Code {\n\t\t[SetUp()]\n\t\tpublic void Init() { }\n\t}\n\t[NUnit.Framework.TestFixture]\n\tpublic class CodeTests {\n\t\tvoid T() { if(true) { Assert.IsTrue(true); } }\n\t}\n}\n");
			// A VB file holding only a fixture, which should be deleted outright.
			File.WriteAllText(Path.Combine(folder, "Tests.vb"), "Imports NUnit.Framework\nNamespace A\n\t<TestFixture()> _\n\tPublic Class CodeTests\n\t\tSub T()\n\t\t\tAssert.AreEqual(1, 1)\n\t\tEnd Sub\n\tEnd Class\nEnd Namespace\n");
			// The Assert text sits inside a block comment. This file's result is not checked
			// below, but the removal must still finish within the time limit.
			File.WriteAllText(Path.Combine(folder, "Note.cs"), "namespace A {\n\t/* Checked by hand:\n\t   Assert.IsTrue holds for every note */\n}\n");
			File.WriteAllText(Path.Combine(folder, "A.vbproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Reference Include=\"nunit.framework, Version=2.4.8.0\" /><Reference Include=\"System\" />" +
				"<Compile Include=\"Tests.vb\" /><Compile Include=\"Code.vb\" /></ItemGroup></Project>");

			// Runs on a pool thread so a hang fails the test after 10 seconds instead of blocking
			// the run. WhenAny returns whichever task finished first.
			Task removal = Task.Run(() => TestRemoveHelper.RemoveTests(folder));
			Assert.Same(removal, await Task.WhenAny(removal, Task.Delay(10000)));

			Assert.Equal("namespace A {\n\tpublic class Code {\n\t\tpublic void Init() { }\n\t}\n}\n", File.ReadAllText(Path.Combine(folder, "Code.cs")));
			Assert.False(File.Exists(Path.Combine(folder, "Tests.vb")));
			string project = File.ReadAllText(Path.Combine(folder, "A.vbproj"));
			Assert.DoesNotContain("nunit", project);
			Assert.DoesNotContain("Tests.vb", project);
			Assert.Contains("Code.vb", project);
			Assert.Contains("System", project);
		}

		[Fact]
		public void SolutionAndProjectsAreConvertedToTheChosenIde() {
			string folder = Installation.TempFolder("ide-conversion");
			// The solution uses CRLF endings. The expected output changes only the two header
			// lines and keeps CRLF.
			File.WriteAllText(Path.Combine(folder, "A.sln"), "\r\nMicrosoft Visual Studio Solution File, Format Version 11.00\r\n# Visual Studio 2010\r\nGlobal\r\nEndGlobal\r\n");
			File.WriteAllText(Path.Combine(folder, "A.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><ProductVersion>10.0.30306.1</ProductVersion></PropertyGroup>" +
				"<Import Project=\"$(MSBuildExtensionsPath32)\\Microsoft\\VisualStudio\\v10.0\\WebApplications\\Microsoft.WebApplication.targets\" /><Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" /></Project>");

			// Converts down to 2005.
			VisualStudioConverter.CreateConverter(VisualStudioVersion.VS2005).ConvertFolder(folder);

			Assert.Equal("\r\nMicrosoft Visual Studio Solution File, Format Version 9.00\r\n# Visual Studio 2005\r\nGlobal\r\nEndGlobal\r\n", File.ReadAllText(Path.Combine(folder, "A.sln")));
			string project = File.ReadAllText(Path.Combine(folder, "A.csproj"));
			// 2005 maps to ToolsVersion 2.0, ProductVersion 8.0.50727 and the v8.0 WebApplications
			// path. The MSBuildToolsPath import stays unchanged.
			Assert.Contains("ToolsVersion=\"2.0\"", project);
			Assert.Contains("<ProductVersion>8.0.50727</ProductVersion>", project);
			Assert.Contains("\\Microsoft\\VisualStudio\\v8.0\\WebApplications\\", project);
			Assert.Contains("$(MSBuildToolsPath)\\Microsoft.CSharp.targets", project);
		}

		[Fact]
		public void TheConverterGetsTheFolderAndTheKeyToken() {
			string folder = Installation.TempFolder("converter");
			// The path comes from major.minor: 10.2.4 gives
			// Suite/v10.2/Components/Tools/DXperience. Backslashes are normalised before
			// comparing.
			string converter = DXHelper.GetProjectConverterFileName("10.2.4");
			Assert.Equal(Path.Combine(Installation.Folder, "Suite/v10.2/Components/Tools/DXperience/ProjectConverter-console.exe"), converter.Replace('\\', '/'));
			// A 9.3 reference with one token, expected to become 10.2.4 with the token passed
			// below.
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Register Assembly=\"DevExpress.Web.v9.3, Version=9.3.5.0, Culture=neutral, PublicKeyToken=0123456789abcdef\" %>");

			// An empty string means the converter ran and succeeded.
			Assert.Equal("", ProcessHelper.ConvertDirectory(folder + "\\", converter, "fedcba9876543210", ""));
			Assert.Equal("<%@ Register Assembly=\"DevExpress.Web.v10.2, Version=10.2.4.0, Culture=neutral, PublicKeyToken=fedcba9876543210\" %>", File.ReadAllText(Path.Combine(folder, "Default.aspx")));

			// On failure, the converter's own output comes back.
			Assert.Contains("The folder to convert was not found", ProcessHelper.ConvertDirectory(Path.Combine(folder, "missing"), converter, null, null));
			// A converter file that does not exist gives a message without starting any process.
			Assert.Equal("missing.exe doesn't exist.", ProcessHelper.ConvertDirectory(folder, "missing.exe", null, null));
			// Running "sleep 10" with a 1-second limit yields the timeout message.
			Assert.StartsWith("Console project converter failed to exit withing 1 seconds.", ProcessHelper.ExecuteProjectConverterConsole("sleep", "10", 1));
		}
	}
}

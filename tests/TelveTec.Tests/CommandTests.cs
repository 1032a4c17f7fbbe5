/*
 * Checks how command-line arguments select a runner command, and what the register and
 * version-listing commands read from or leave in the registry. The tests run on the registry
 * prepared by Installation. Each test that adds keys removes them in a finally block, so other
 * tests still see only the suite versions 9.3.5 and 10.2.4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeCentral.Helpers;
using Microsoft.Win32;
using TelveTec.Helpers;
using Xunit;

namespace TelveTec.Tests {
	public class CommandTests {
		/// <summary>
		/// A 64-bit runtime sees 32-bit installers' keys under Wow6432Node, which is where
		/// Installation's setup writes them.
		/// </summary>
		static readonly string SuiteKey = IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node\DevExpress\Components" : @"SOFTWARE\DevExpress\Components";

		public CommandTests() {
			// Reading Installation runs its static constructor, so the installation exists before
			// any test body runs.
			Assert.NotNull(Installation.SamplesFolder);
		}
		static string DefaultValue(string key) {
			// Reads the key's unnamed default value; a missing key gives null instead of throwing.
			using(RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(key))
				return subKey == null ? null : subKey.GetValue("") as string;
		}

		[Fact]
		public void RegisterAndUnregister() {
			RunnerCommandBase register = RunnerCommandBase.CreateCommand(new[] { "/i" });
			Assert.IsType<RegisterExampleRunnerCommand>(register);
			register.Execute();
			// Quoting both the runner path and %1 keeps paths with spaces as single arguments.
			Assert.Equal("\"" + Application.ExecutablePath + "\" \"%1\"", DefaultValue(@"dxsample_runner\shell\open\command"));
			Assert.Equal("dxsample_runner", DefaultValue(".dxsample"));
			Assert.Equal("CYLEREL Code Central Sample", DefaultValue("dxsample_runner"));

			RunnerCommandBase unregister = RunnerCommandBase.CreateCommand(new[] { "/u" });
			Assert.IsType<UnregisterExampleRunnerCommand>(unregister);
			unregister.Execute();
			// Unregistering removes the keys themselves, not just their values.
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".dxsample"));
			Assert.Null(Registry.ClassesRoot.OpenSubKey("dxsample_runner"));
			// Sets the samples folder back to the one Installation chose, for the tests that run
			// after this one.
			RegistrationHelper.SamplesFolder = Installation.SamplesFolder;
		}

		[Fact]
		public void ANewerRegisteredRunnerIsKeptAndAnOlderOneReplaced() {
			string newer = Path.Combine(Installation.Folder, @"Suite/v10.2/Components/Sources/DevExpress.DLL/DevExpress.Data.v10.2.dll");
			string older = Path.Combine(Installation.Folder, "VisualStudio/9.0/Common7/IDE/devenv.exe");
			try {
				RegistrationHelper.DXSampleRunner = newer;
				// False means the registered runner, being newer, was left in place.
				Assert.False(RegistrationHelper.EnsureSampleRunnerIsRegistered(Application.ExecutablePath));
				Assert.Equal(newer, RegistrationHelper.DXSampleRunner);

				RegistrationHelper.DXSampleRunner = older;
				// True means the older registration was replaced by the given executable.
				Assert.True(RegistrationHelper.EnsureSampleRunnerIsRegistered(Application.ExecutablePath));
				Assert.Equal(Application.ExecutablePath, RegistrationHelper.DXSampleRunner);
			} finally {
				// Runs even when an assertion fails, so the written command keys do not leak into
				// other tests.
				RegistrationHelper.DeleteSubKey(Registry.ClassesRoot, @"dxsample_runner\shell");
			}
		}

		[Fact]
		public void InstalledVersionsListsEachTechnology() {
			Assert.IsType<ShowDXVersionsListCommand>(RunnerCommandBase.CreateCommand(new[] { "/dx" }));
			// Versions are ordered numerically: 9.3.5 comes before 10.2.4, although "10" sorts
			// before "9" as text.
			Assert.Equal(new[] { "9.3.5", "10.2.4" }, DXHelper.GetInstalledVersions(DXTechnology.DXperience));
			Assert.Equal(new[] { "9.3.5", "10.2.4" }, DXHelper.GetInstalledVersions(DXTechnology.Silverlight));
			Assert.Empty(DXHelper.GetInstalledVersions(DXTechnology.XAF));

			// The 12.1 layout keeps the suite, XAF and Silverlight under one root.
			string key121 = SuiteKey.Replace("Components", @"DXperience\v12.1");
			try {
				using(RegistryKey key = Registry.LocalMachine.CreateSubKey(key121))
					key.SetValue("Build", "5");
				Assert.Equal(new[] { "9.3.5", "10.2.4", "12.1.5" }, DXHelper.GetInstalledVersions(DXTechnology.DXperience));
				Assert.Equal(new[] { "9.3.5", "10.2.4", "12.1.5" }, DXHelper.GetInstalledVersions(DXTechnology.Silverlight));
				Assert.Equal(new[] { "12.1.5" }, DXHelper.GetInstalledVersions(DXTechnology.XAF));
			} finally {
				Registry.LocalMachine.DeleteSubKeyTree(key121);
			}
		}

		[Fact]
		public void InstalledVersionsSkipWrongKeyNamesAndBuilds() {
			// Each name is wrong in one way: v11 lacks a minor part, x10.1 has the wrong prefix,
			// v10.x has a non-numeric minor, and v10.1 is well formed but its Build is "beta".
			string[] keys = { "v11", "x10.1", "v10.x", "v10.1" };
			try {
				foreach(string name in keys) {
					using(RegistryKey key = Registry.LocalMachine.CreateSubKey(SuiteKey + "\\" + name))
						key.SetValue("Build", name == "v10.1" ? "beta" : "1");
				}
				Assert.Equal(new[] { "9.3.5", "10.2.4" }, DXHelper.GetInstalledVersions(DXTechnology.DXperience));
			} finally {
				foreach(string name in keys)
					Registry.LocalMachine.DeleteSubKeyTree(SuiteKey + "\\" + name);
			}
		}

		[Fact]
		public void UnknownArgumentsAreRefused() {
			// Every argument appears quoted in the message, including one that contains a space.
			NotSupportedException e = Assert.Throws<NotSupportedException>(() => RunnerCommandBase.CreateCommand(new[] { "/x", "a b" }));
			Assert.Equal("Unknown command arguments (\"/x\" \"a b\")", e.Message);
		}
	}
}

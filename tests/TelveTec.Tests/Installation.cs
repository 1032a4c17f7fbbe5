using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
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
		/// <summary>
		/// Mono's WinForms hands every posted callback (a download's progress and end) to the thread
		/// that ran the process's first message loop, so each test that shows a form runs it on this
		/// one thread, as the program runs all of its forms on its main thread.
		/// </summary>
		public static void OnUIThread(Action action) {
			Exception error = null;
			using(ManualResetEventSlim done = new ManualResetEventSlim()) {
				uiWork.Add(delegate {
					try { action(); } catch(Exception e) { error = e; } finally { done.Set(); }
				});
				done.Wait();
			}
			if(error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}
		static readonly BlockingCollection<Action> uiWork = StartUIThread();
		static BlockingCollection<Action> StartUIThread() {
			BlockingCollection<Action> work = new BlockingCollection<Action>();
			Thread thread = new Thread(delegate() {
				foreach(Action action in work.GetConsumingEnumerable())
					action();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return work;
		}
		public static string TempFolder(string name) {
			string path = Path.Combine(Folder, name);
			if(Directory.Exists(path))
				Directory.Delete(path, true);
			Directory.CreateDirectory(path);
			return path;
		}
	}
}

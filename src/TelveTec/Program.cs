/*
 * Hooks assembly resolution for the embedded zip library, then builds a command from the arguments
 * and runs it. Any exception is shown in a message box.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Compression;

namespace TelveTec {
	static class Program {
		[STAThread]
		static void Main(string[] args) {
			try {
				System.Windows.Forms.Application.EnableVisualStyles();
				// This is registered before any command is created, so the zip library's types
				// resolve from the embedded resource.
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
				RunnerCommandBase command = RunnerCommandBase.CreateCommand(args);
				command.Execute();
			} catch(Exception e) {
				MessageBox.Show(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
			}
		}
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			if(args.Name.StartsWith("ICSharpCode")) {
				string name = args.Name;
				// Keeps the simple name before the first comma. A name with no comma yields null.
				int index = args.Name.IndexOf(',');
				if(index > 0)
					name = name.Substring(0, index);
				else
					return null;
				return LoadAssembly(name + ".dll.deflate");
			}
			return null;
		}
		private static Assembly LoadAssembly(string name) {
			// The resource name is this assembly's name, a dot, and then the requested name, such
			// as "ICSharpCode.SharpZipLib.dll.deflate".
			using(Stream stream = typeof(Program).Assembly.GetManifestResourceStream(typeof(Program).Assembly.GetName().Name + "." + name)) {
				if(stream == null)
					return null;

				byte[] lengthBytes = new byte[4];
				stream.Read(lengthBytes, 0, 4);
				// The first four bytes hold the uncompressed length, most significant byte first,
				// so 00 01 00 00 gives 65536. The deflate data follows.
				int length = (lengthBytes[0] << 24) | (lengthBytes[1] << 16) | (lengthBytes[2] << 8) | lengthBytes[3];
				byte[] assemblyData = new byte[length];
				using(DeflateStream deflate = new DeflateStream(stream, CompressionMode.Decompress))
					deflate.Read(assemblyData, 0, assemblyData.Length);
				return Assembly.Load(assemblyData);
			}
		}
	}
}

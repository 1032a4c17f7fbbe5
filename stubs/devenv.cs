// Stand-in for the IDE's devenv.exe, which can't run on this machine: it records the arguments
// it was started with as a line of devenv.log beside itself and exits. It does nothing else.
using System;
using System.IO;

class DevEnv {
	static void Main(string[] args) {
		File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devenv.log"), string.Join(" ", args) + Environment.NewLine);
	}
}

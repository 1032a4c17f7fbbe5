// Part of the stand-in installation: writes string values under HKEY_LOCAL_MACHINE of the
// registry in force (Mono's own, at MONO_REGISTRY_PATH), in the Wow6432Node view on a 64-bit
// runtime, where the IDE's and the suite's 32-bit installers put them.
// Usage: mono reg.exe "SOFTWARE\Key\SubKey" Name=Value...
using System;
using Microsoft.Win32;

class Reg {
	static void Main(string[] args) {
		string name = IntPtr.Size == 8 ? args[0].Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\") : args[0];
		using(RegistryKey key = Registry.LocalMachine.CreateSubKey(name)) {
			for(int i = 1; i < args.Length; i++) {
				int index = args[i].IndexOf('=');
				key.SetValue(args[i].Substring(0, index), args[i].Substring(index + 1));
			}
		}
	}
}

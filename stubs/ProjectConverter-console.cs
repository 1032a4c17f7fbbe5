// Stand-in for the component suite's console project converter (ProjectConverter-console.exe),
// which can't be had here. Its file version is the suite version it belongs to. Called as
// /R /S [/K:token] [/XV:version] "folder", it rewrites the suite's assembly references in the
// project, web, config and source files of the folder (and below it with /R) to its own version,
// and their PublicKeyToken to the /K: value when one is given.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

class ProjectConverter {
	static readonly string[] Patterns = { "*.csproj", "*.vbproj", "*.aspx", "*.ascx", "*.config", "*.skin", "*.cs", "*.vb" };

	static int Main(string[] args) {
		string folder = args.Length > 0 ? args[args.Length - 1] : null, token = null;
		bool recursive = false;
		for(int i = 0; i < args.Length - 1; i++) {
			if(args[i] == "/R")
				recursive = true;
			else if(args[i].StartsWith("/K:"))
				token = args[i].Substring(3);
		}
		if(folder == null || !Directory.Exists(folder)) {
			Console.WriteLine("The folder to convert was not found: " + folder);
			return 1;
		}
		Version version = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
		string major = version.Major + "." + version.Minor;
		foreach(string pattern in Patterns) {
			foreach(string file in Directory.GetFiles(folder, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)) {
				string content = File.ReadAllText(file);
				string result = Regex.Replace(content, @"(DevExpress(?:\.\w+)*?\.v)\d+\.\d+", "${1}" + major);
				result = Regex.Replace(result, @"(DevExpress(?:\.\w+)*\.v" + Regex.Escape(major) + @"(?:\.\w+)*,\s*Version=)[\d.]+", "${1}" + version);
				if(token != null)
					result = Regex.Replace(result, @"(DevExpress(?:\.\w+)*\.v" + Regex.Escape(major) + @"[^""<>]*?PublicKeyToken=)\w+", "${1}" + token);
				if(result != content)
					File.WriteAllText(file, result);
			}
		}
		return 0;
	}
}

/*
 * Joins arguments as space-separated quoted strings, so "a" and "b c" become "a" "b c". IsEmpty is
 * true when there are no arguments or when every argument is a switch starting with / or -.
 */
using System;
using System.Linq;
using System.Text;

namespace TelveTec.Helpers {
	public class ArgumentsHelper {
		public static string ArgsToString(string[] args) {
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < args.Length; i++) {
				sb.Append("\"").Append(args[i]).Append("\"");
				if(i != args.Length - 1) sb.Append(" ");
			}
			return sb.ToString();
		}
		public static bool IsEmpty(string[] args) {
			foreach(string arg in args) {
				if(String.IsNullOrEmpty(arg) || (arg[0] != '/' && arg[0] != '-'))
					return false;
			}
			return true;
		}
	}
}

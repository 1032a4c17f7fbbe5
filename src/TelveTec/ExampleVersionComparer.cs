/*
 * Orders dotted version strings part by part, comparing numerically where both parts parse as
 * integers, so "1.10" sorts after "1.9". A null or empty string sorts first. When all shared parts
 * are equal, the string with more parts is larger, so "1.2" comes before "1.2.1".
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelveTec {
	public class ExampleVersionComparer: IComparer<string> { 
		#region IComparer<string> Members
		public int Compare(string version1, string version2) {
			if(string.IsNullOrEmpty(version1))
				return string.IsNullOrEmpty(version2) ? 0 : -1;
			if(string.IsNullOrEmpty(version2))
				return 1;
			string[] parts1 = version1.Split('.');
			string[] parts2 = version2.Split('.');
			int minCount = parts1.Length < parts2.Length ? parts1.Length : parts2.Length;
			for(int i = 0; i < minCount; i++) {
				int value1 = 0, value2 = 0, result = 0;
				// If either part is not an integer, the two parts are compared as strings.
				if(!int.TryParse(parts1[i], out value1) || !int.TryParse(parts2[i], out value2))
					result = Comparer.Default.Compare(parts1[i], parts2[i]);
				else
					result = Comparer.Default.Compare(value1, value2);
				if(result != 0)
					return result;
			}
			if(parts2.Length != parts1.Length)
				return parts1.Length > parts2.Length ? 1 : -1;
			return 0;
		}
		#endregion
	}
}

/*
 * Static text utilities: whole-file reads, and writes that keep an existing file's encoding;
 * cutting marked spans out of strings; word wrapping; scans for whitespace or line breaks; and
 * serializing an XmlDocument without its XML declaration. The string methods pass positions as
 * indexes, and GetNextWord advances its index by ref so GetWrappedText can walk a text word by
 * word.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace DevExpress.CodeCentral.Helpers {
	public static class TextFilesHelper{
		public static string ReadToEnd(string file) {
			using(StreamReader reader = new StreamReader(file)) {
				return reader.ReadToEnd();
			}
		}
		/// <summary>
		/// StreamReader settles CurrentEncoding only after its first read, which is why one line is
		/// read before the encoding is returned.
		/// </summary>
		public static Encoding GetFileEncoding(string file) {
			using(StreamReader reader = new StreamReader(file)) {
				reader.ReadLine();
				return reader.CurrentEncoding;
			}
		}
		public static void WriteToEnd(string file, string content, Encoding encoding) {
			using(StreamWriter writer = new StreamWriter(file, false, encoding)) {
				writer.Write(content);
			}
		}
		/// <summary>
		/// A new file is written as ASCII, while an existing file is rewritten in the encoding
		/// detected from its current content.
		/// </summary>
		public static void WriteToEnd(string file, string content) {
			WriteToEnd(file, content, File.Exists(file) ? GetFileEncoding(file) : Encoding.ASCII);
		}
		public static string RemoveStringPart(string str, string startMark, string endMark) {
			return RemoveStringPart(str, startMark, endMark, 0);
		}
		public static string RemoveStringPart(string str, string startMark, string endMark, int startIndex) {
			int index = str.IndexOf(startMark, startIndex);
			if(index > 0) {
				// The end mark is searched for from the start mark, and the removed span runs
				// through the end of the end mark; e.g. "a[x]b" with marks "[" and "]" gives "ab".
				int endIndex = str.IndexOf(endMark, index);
				if(endIndex > index) {
					return RemoveStringPart(str, index, endIndex + endMark.Length);
				}
			}
			return str;
		}
		public static string RemoveStringPart(string str, int startIndex, int endIndex) {
			StringBuilder sb = new StringBuilder();
			sb.Append(str.Substring(0, startIndex));
			// An endIndex at or past the end drops the whole tail and keeps Substring in range.
			if(endIndex < str.Length) sb.Append(str.Substring(endIndex));
			return sb.ToString();
		}
		public static string RemoveStringPartAndEmptySpace(string content, string needle) {
			int index = content.IndexOf(needle);
			if(index >= 0) {
				// Removes the needle together with all whitespace after it, so a removed entry
				// leaves no blank gap.
				int end = FindNonEmptyChar(content, index + needle.Length, true);
				return RemoveStringPart(content, index, end);
			}
			return content;
		}
		public static string[] SplitIntoLines(string str) {
			string[] lines = str.Split(new char[] { '\n' });
			for(int i = 0; i < lines.Length; i++) lines[i] = lines[i].Trim();
			return lines;
		}
		public static string GetWrappedText(int lineWidth, string text) {
			int currentLineCount = 0;
			int startIndex = 0;
			StringBuilder sb = new StringBuilder();
			while(startIndex < text.Length) {
				string nextWord = GetNextWord(text, ref startIndex);
				if(nextWord == null) break;
				// Each word counts one extra for its trailing space; with width 10, "hello" uses
				// 6, so "world" (5 > 4) moves to a new line. A word longer than lineWidth is still
				// placed whole.
				if(nextWord.Length > lineWidth - currentLineCount) {
					sb.AppendLine();
					currentLineCount = 0;
				}
				sb.Append(nextWord).Append(" ");
				currentLineCount += nextWord.Length + 1;
			}
			return sb.ToString();
		}
		public static string GetNextWord(string str, ref int startIndex) {
			if(startIndex < 0 || startIndex >= str.Length) return null;
			string res = null;
			// Scanning starts one past startIndex, so a space sitting at startIndex is absorbed
			// into the word and removed by Trim.
			for(int i = startIndex + 1; i < str.Length; i++) {
				if(str[i] == ' ') {
					res = str.Substring(startIndex, i - startIndex).Trim();
					startIndex = i + 1;
					return res;
				}
			}
			res = str.Substring(startIndex).Trim();
			startIndex = str.Length;
			return res;
		}
		public static int FindNonEmptyChar(string str, int startIndex, bool next) {
			int newIndex = startIndex;
			// Stops at the first non-whitespace character or on leaving the string, so the result
			// can be -1 or str.Length.
			while(newIndex >= 0 && newIndex < str.Length && char.IsWhiteSpace(str[newIndex])) {
				if(next) newIndex++;
				else newIndex--;
			}
			return newIndex;
		}
		public static int FindLineBreak(string str, int startIndex, bool next) {
			int newIndex = startIndex;
			while(newIndex >= 0 && newIndex < str.Length && str[newIndex] != '\n') {
				if(next) newIndex++;
				else newIndex--;
			}
			return newIndex;
		}
		public static bool IsPartOfString(string needle, string str, int index) {
			if(index < 0 || (index + needle.Length > str.Length))
				return false;
			for(int i = 0; i < needle.Length; i++) {
				if(str[i + index] != needle[i])
					return false;
			}
			return true;
		}
		public static string SaveXmlWithoutDocDefinition(XmlDocument doc) {
			using(StringWriter w = new StringWriter()) {
				doc.Save(w);
				string content = w.ToString();
				int index = content.IndexOf("?>");
				if(index < 0) return content;
				while(index < content.Length && content[index] != '<') index++;
				return content.Substring(index);
			}
		}
	}
}

/*
 * Recursive file-system chores over a directory tree: deleting, emptying, copying, searching and
 * pruning. File deletion goes through SafeDeleteFile, which clears file attributes so read-only
 * files can be removed and retries once after a one-second pause. DeleteDirectory and
 * ClearDirectory call each other, so a delete walks down the tree removing files first and then
 * subfolders, while an optional exclude path stops the walk at one subtree. Searches walk every
 * subfolder and return full paths in the order Directory.GetFiles yields them, so the "first
 * match" helpers depend on that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DevExpress.CodeCentral.Helpers {
    public static class DirectoryHelper {
        static void SafeDeleteFileCore(string destFile) {
            // Resetting the attributes to Normal first lets File.Delete remove files marked
            // read-only.
            File.SetAttributes(destFile, FileAttributes.Normal);
            File.Delete(destFile);
        }
        public static void SafeDeleteFile(string destFile) {
            try {
                SafeDeleteFileCore(destFile);
            }
            catch {
                // One retry after a pause covers a file that is briefly held open; if the second
                // attempt also fails, its exception reaches the caller.
                Thread.Sleep(1000);
                SafeDeleteFileCore(destFile);
            }
        }
        public static void DeleteDirectory(string path) {
           DeleteDirectory(path, null);
        }
        public static void DeleteDirectory(string path, string excludePath) {
            if (string.IsNullOrEmpty(path)) return;
            if (!Directory.Exists(path)) return;
            if (!string.IsNullOrEmpty(excludePath)) {
                // Trailing backslashes are trimmed on both sides and case is ignored, so "C:\Out\"
                // and "c:\out" count as the same folder, which is then left untouched.
                if (excludePath.TrimEnd('\\').Equals(path.TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase))
                    return;
            }
            ClearDirectory(path, excludePath);
            if (!string.IsNullOrEmpty(excludePath)) {
                string excludeLowerCase = excludePath.TrimEnd('\\').ToLowerInvariant();
                // After clearing, the folder itself is kept when the exclude path contains its
                // path, so the ancestors of the excluded folder survive; for example, with exclude
                // "C:\a\b\keep", deleting "C:\a" leaves "C:\a" and "C:\a\b" in place.
                if (excludeLowerCase.Contains(path.TrimEnd('\\').ToLowerInvariant()))
                    return;
            }
            Directory.Delete(path);
        }
        public static void ClearDirectory(string path) {
            ClearDirectory(path, null);
        }
        /// <summary>
        /// Files are removed before subfolders; each subfolder goes to DeleteDirectory, which
        /// clears it recursively and then removes it unless the exclude path protects it.
        /// </summary>
        public static void ClearDirectory(string path, string excludePath) {
            if (string.IsNullOrEmpty(path)) return;
            if (!Directory.Exists(path)) return;
            string[] files = Directory.GetFiles(path);
            foreach (string file in files) {
                SafeDeleteFile(file);
            }
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs) {
                DeleteDirectory(dir, excludePath);
            }
        }
        /// <summary>
        /// Callers get an empty folder either way: a missing one is created, and an existing one is
        /// emptied but kept.
        /// </summary>
        public static void EnsureDirectoryEmpty(string path) {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            else
                ClearDirectory(path);
        }
        public static void CopyFolder(string srcFolder, string destFolder, bool recursively) {
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);
            string[] files = Directory.GetFiles(srcFolder);
            string destFile;
            foreach (string file in files) {
                destFile = Path.Combine(destFolder, Path.GetFileName(file));
                // An existing target is deleted through SafeDeleteFile first, so a read-only copy
                // does not make the overwrite fail.
                if (File.Exists(destFile))
                    SafeDeleteFile(destFile);
                File.Copy(file, destFile, true);
            }
            if (recursively) {
                string[] dirs = Directory.GetDirectories(srcFolder);
                foreach (string dir in dirs) {
                    // Skipping the subfolder that is the destination itself stops a copy into a
                    // folder nested inside the source from copying into itself.
                    if (!DirsEqual(dir, destFolder)) {
                        // The relative name is the subfolder path with the source prefix and one
                        // separator removed; for example, source "C:\a" and subfolder "C:\a\b"
                        // give length 4, then 5, leaving "b" to append to the destination.
                        int length = srcFolder.Length;
                        if (dir[length] == Path.DirectorySeparatorChar) length++;
                        CopyFolder(dir, Path.Combine(destFolder, dir.Substring(length)), true);
                    }
                }
            }
        }
        public static string FindSolutionFile(string path) {
            // Returns the first solution found anywhere under the folder, or an empty string when
            // there is none or the folder is missing.
            List<string> solutions = GetFiles(path, "*.sln");
            return solutions != null && solutions.Count > 0 ? solutions[0] : string.Empty;
        }
        public static List<string> FindProjectFiles(string path) {
            List<string> result = new List<string>();
            if (!Directory.Exists(path)) return result;
            result.AddRange(GetFiles(path, "*.csproj"));
            result.AddRange(GetFiles(path, "*.vbproj"));
            return result;
        }
        public static List<string> GetFiles(string path) {
            return GetFiles(path, "*");
        }
        public static List<string> GetFiles(string path, string searchPattern) {
            if (!Directory.Exists(path)) return null;
            // Several patterns may be joined with ';', for example "*.cs;*.vb"; each pattern is
            // searched over the whole tree in turn, so the results are grouped by pattern.
            string[] patterns = searchPattern.Split(';');
            List<string> result = new List<string>();
            for (int i = 0; i < patterns.Length; i++) {
                GetFilesCore(path, patterns[i], result);
            }
            return result;
        }
        static void GetFilesCore(string path, string searchPattern, List<string> result) {
            // Files in the current folder come before those in its subfolders, which are searched
            // through GetFiles with this single pattern.
            result.AddRange(Directory.GetFiles(path, searchPattern));
            string[] subDirs = Directory.GetDirectories(path);
            for (int i = 0; i < subDirs.Length; i++)
                result.AddRange(GetFiles(subDirs[i], searchPattern));
        }
        public static string FindFile(string path, string searchPattern) {
            List<string> files = GetFiles(path, searchPattern);
            // Unlike FindSolutionFile, a miss here yields null.
            return files != null && files.Count > 0 ? files[0] : null;
        }
        public static bool DirsEqual(string dir1, string dir2) {
            // Only one trailing separator is removed and case is ignored; no other normalization
            // happens, so relative and absolute forms of the same folder compare unequal.
            dir1 = RemoveTrailingPathDelimiter(dir1);
            dir2 = RemoveTrailingPathDelimiter(dir2);
            return string.Equals(dir1, dir2, StringComparison.InvariantCultureIgnoreCase);
        }
        public static string RemoveTrailingPathDelimiter(string path) {
            if (path.Length > 0 && path[path.Length - 1] == Path.DirectorySeparatorChar)
                return path.Substring(0, path.Length - 1);
            return path;
        }
        public static bool IsEmpty(string path) {
            return Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0;
        }
        public static void RemoveEmptyDirs(string targetFolder, bool recursive) {
            string[] dirs = Directory.GetDirectories(targetFolder);
            foreach (string dir in dirs) {
                // With recursive set, children are pruned first, so a folder holding only empty
                // folders becomes empty and is then deleted in the same pass.
                if (recursive)
                    RemoveEmptyDirs(dir, true);
                if (IsEmpty(dir))
                    Directory.Delete(dir);
            }
        }
    }
}

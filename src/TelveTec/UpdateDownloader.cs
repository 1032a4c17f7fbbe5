/*
 * Updates the running executable: after the user agrees, it downloads the new build to a temporary
 * file, swaps it in place of the current executable and starts it with the same arguments. The old
 * executable is kept beside it under a ".beforeUpdate" name until ClearUpdateFiles removes it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using TelveTec.Helpers;

namespace TelveTec {
    public class UpdateDownloader {
        /// <summary>
        /// A relative name, so the download lands in the current working directory.
        /// </summary>
        const string UpdateTempFileName = "TelveTec.exe.update";

        protected string BeforeUpdateFile { get { return Application.ExecutablePath + ".beforeUpdate"; } }

        public bool PerformUpdate(params string[] args) {
            if (MessageBox.Show("This sample requires a newer version of TelveTec. Would you like to download it?", 
                "Current version is no longer valid", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                // Declining or a failed download returns false and leaves the current executable
                // untouched.
                if (!DownloadUpdate(UpdateTempFileName))
                    return false;
                InstallUpdate(UpdateTempFileName);
                StartNewerRunner(Application.ExecutablePath, args);
                return true;
            } else
                return false;
        }
        public void ClearUpdateFiles() {
            if (File.Exists(BeforeUpdateFile))
                File.Delete(BeforeUpdateFile);
        }
        void InstallUpdate(string updateFile) {
            if (File.Exists(BeforeUpdateFile))
                File.Delete(BeforeUpdateFile);
            // The running executable is renamed rather than overwritten, which frees its path for
            // the new file; any earlier backup is deleted first because File.Move fails when the
            // target exists.
            File.Move(Application.ExecutablePath, BeforeUpdateFile);
            File.Move(updateFile, Application.ExecutablePath);
        }
        bool DownloadUpdate(string target) {
            using(DownloadForm form = new DownloadForm())
                return form.Download(Properties.Settings.Default.DownloadUrl, target) == DialogResult.OK;
        }
        void StartNewerRunner(string fileName, string[] args) {
            Process proc = new Process();
            proc.StartInfo.FileName = fileName;
            proc.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            for (int i = 0; i < args.Length; i++)
                proc.StartInfo.Arguments += "\"" + args[i] + "\"" + (i != args.Length - 1 ? " " : "");
            proc.Start();
        }
    }
}

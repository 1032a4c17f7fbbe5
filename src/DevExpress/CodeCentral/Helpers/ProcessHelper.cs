/*
 * Runs external programs with a timeout in seconds and reports the result either as a bool or, for
 * the project converter, as an error message where an empty string means success. ConvertDirectory
 * builds the converter's command line and chooses a runner by the converter's file version. Builds
 * older than 9.3 are driven through their window: MainWindowFinder locates the main window, then a
 * tall edit child used as the output pane, then polls its text while closing any modal dialogs.
 * Newer builds run as a console process whose standard output is captured. Each GUI wait phase
 * gets its own full timeout, and the loops count only sleep time, so real elapsed time can exceed
 * the nominal timeout.
 */
using System.Diagnostics;
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeCentral.Helpers {
    public class ProcessHelper {
        /// <summary>
        /// Measured in seconds; ConvertDirectory passes it to both converter runners.
        /// </summary>
        const int ProjectConverterTimout = 300;
        public static bool ExecuteExternalProgram(string program, string args, int timeout) {
            Process proc = new Process();
            proc.StartInfo.Verb = "open";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.FileName = program;
            proc.StartInfo.Arguments = args;
            // Output is not redirected here and the exit code is ignored, so true only means the
            // process ended before the timeout.
            return WaitForProcess(proc, timeout);
        }

        public static bool ExecuteExternalProgram(string program, string args, int timeout, out string output, out string error) {
            return ExecuteExternalProgram(program, args, timeout, null, out output, out error);
        }

        public static bool ExecuteExternalProgram(string program, string args, int timeout, string workingDirectory, out string output, out string error) {
            Process proc = new Process();
            proc.StartInfo.Verb = "open";
            proc.StartInfo.FileName = program;
            proc.StartInfo.Arguments = args;
            if (!string.IsNullOrEmpty(workingDirectory))
                proc.StartInfo.WorkingDirectory = workingDirectory;
            // Returns false both on timeout and on a nonzero exit code, but output and error are
            // filled in either way.
            if (!WaitForProcess(proc, timeout, out output, out error))
                return false;
            if (proc.ExitCode != 0)
                return false;
            return true;
        }
        public static string ExecuteProjectConverter(string program, string args, int timeout) {
            Process proc = new Process();
            proc.StartInfo.Verb = "open";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.FileName = program;
            proc.StartInfo.Arguments = args;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if(!proc.Start()) 
                return "ProjectConverter (" + proc.StartInfo.FileName + ") was not started.";
            MainWindowFinder finder = new MainWindowFinder();
            IntPtr handle = IntPtr.Zero;
            int time = 0;
            int interval = 50;
            // Polls every 50 ms against a budget of timeout*1000 ms; for example, 300 s allows at
            // most 6000 polls.
            while (time < timeout * 1000 && handle == IntPtr.Zero) {
                handle = finder.FindConverterMainWindow(proc);
                Thread.Sleep(interval);
                time += interval;
            }
            if(handle == IntPtr.Zero) {
                proc.Kill();                
                return "ProjectConverter failed to create main window within " + timeout + " seconds.";
            }
            IntPtr outputWindow = IntPtr.Zero;
            time = 0;
            while(time < timeout * 1000 && outputWindow == IntPtr.Zero) {
                outputWindow = FindOutputWindow(finder, handle);
                Thread.Sleep(interval);
                time += interval;
            }
            if(outputWindow == IntPtr.Zero) {
                proc.Kill();
                return "ProjectConverter failed to create output window within " + timeout + " seconds.";
            }
            if(!WaitForConvertionComplete(outputWindow, finder, timeout, proc)) {
                proc.Kill();
                return "ProjectConverter failed to convert the project within " + timeout + " seconds.";
            }
            // The converter is killed even on success, once its output window has reported
            // completion.
            proc.Kill();
            return string.Empty;
        }
        public static string ExecuteProjectConverterConsole(string program, string args, int timeout) {
            Process proc = new Process();
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.FileName = program;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.Arguments = args;
            if(!proc.Start()) 
                return "Console project converter (" + proc.StartInfo.FileName + ") was not started.";
            // Starting the read before waiting keeps the child from blocking on a full output
            // pipe; Result then waits for the stream to close.
            Task<string> output = proc.StandardOutput.ReadToEndAsync();
            if(!proc.WaitForExit(timeout * 1000)) {
                proc.Kill();
                return "Console project converter failed to exit withing " + timeout + " seconds." + Environment.NewLine + output.Result;
            }
            // A nonzero exit returns the captured output as the error message; a zero exit returns
            // an empty string whatever was printed.
            if (proc.ExitCode != 0)
                return output.Result;
            return string.Empty;
        }
        static bool WaitForConvertionComplete(IntPtr outputWindow, MainWindowFinder finder, int timeout, Process proc) {
            int time = 0;
            int interval = 50;
            while (time < timeout * 1000) {
                // Success is detected only by this text appearing in the output window.
                if (finder.GetWindowText(outputWindow).Contains("Conversion complete"))
                    return true;
                // Any modal window of the process is closed on each poll, so a prompt cannot stall
                // the conversion until the timeout.
                IntPtr modal = finder.FindModalWindow(proc);
                if (modal != IntPtr.Zero)
                    finder.CloseWindow(modal);
                Thread.Sleep(interval);
                time += interval;
            }
            return false;
        }
        static IntPtr FindOutputWindow(MainWindowFinder finder, IntPtr parent) {
            List<IntPtr> allWindows = finder.GetChildWindows(parent);
            foreach(IntPtr wnd in allWindows) {
                // The output pane is the first child whose class name contains "EDIT." and whose
                // client area is at least 200 pixels high, which sets it apart from smaller edit
                // boxes.
                if(finder.GetClassName(wnd).Contains("EDIT.")) {
                    if(finder.GetClientRect(wnd).Height >= 200)
                        return wnd;
                }
            }
            return IntPtr.Zero;
        }
        static bool WaitForProcess(Process proc, int timeout) {
            proc.Start();
            if(!proc.WaitForExit(timeout * 1000)) {
                proc.Kill();
                return false;
            }
            return true;
        }
        static bool WaitForProcess(Process proc, int timeOut, out string output, out string errors) {
            string outstring = string.Empty;
            string errorstring = string.Empty;
            // Redirection requires UseShellExecute to be false, so this overload forces it
            // whatever the caller set.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;

            DataReceivedEventHandler onOutputDataReceived = new DataReceivedEventHandler(
               delegate(object sender, DataReceivedEventArgs e) {
                   // Lines arrive on pool threads without terminators, so each is appended with
                   // CRLF; a null Data marks the end of the stream.
                   if (e.Data != null) outstring += e.Data + "\r\n";
               });
            DataReceivedEventHandler onErrorDataReceived = new DataReceivedEventHandler(
               delegate(object sender, DataReceivedEventArgs e) {
                   if (e.Data != null) errorstring += e.Data + "\r\n";
               });

            proc.OutputDataReceived += onOutputDataReceived;
            proc.ErrorDataReceived += onErrorDataReceived;
            try {
                proc.Start();
            } catch (Win32Exception we) {
                // This particular pair of error codes is reported as FileNotFoundException naming
                // the program; any other start failure is rethrown.
                if (we.NativeErrorCode == 3 && we.ErrorCode == -2147467259)
                    throw new FileNotFoundException("File not found: " + proc.StartInfo.FileName);
                throw we;
            }

            // Asynchronous reading has to begin after Start and before the wait, otherwise the
            // handlers never fire.
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            bool exited = proc.WaitForExit(timeOut * 1000);
            // After a successful timed wait, the parameterless WaitForExit also waits until the
            // redirected streams are drained, so output and errors are complete before they are
            // copied out.
            if (!exited)
                proc.Kill();
            else
                proc.WaitForExit();
            output = outstring;
            errors = errorstring;
            return exited;
        }
        public static string ConvertDirectory(string folder, string converterPath, string publicKeyToken, string xafVersion) {
            if (string.IsNullOrEmpty(folder)) 
                throw new ArgumentException("folder");
            if(!File.Exists( converterPath ) )
                return converterPath + " doesn't exist.";
            // Removing a trailing backslash keeps the quoted path from ending in \", which would
            // escape the closing quote on the command line.
            if (folder[folder.Length-1] == '\\')
                folder = folder.Substring(0, folder.Length-1);
            StringBuilder args = new StringBuilder();
            args.Append("/R /S ");
            if (!string.IsNullOrEmpty(publicKeyToken))
                args.Append("/K:").Append(publicKeyToken).Append(" ");
            if (!string.IsNullOrEmpty(xafVersion))
                args.Append("/XV:").Append(xafVersion).Append(" ");

            Version converterVersion = new Version(FileVersionInfo.GetVersionInfo(converterPath).FileVersion);
            // Only that exact build gets the /codecentral switch.
            if (converterVersion == new Version("9.2.5.0"))
                args.Append("/codecentral ");

            // For example, folder "C:\s\" with token "abc" and no XAF version gives: /R /S /K:abc
            // "C:\s".
            args.Append("\"").Append(folder).Append("\"");
            // The comparison is by Version, so 9.2.x builds use the window-driven runner, and 9.3
            // or later use the console one.
            if (converterVersion < new Version("9.3"))
                return ExecuteProjectConverter(converterPath, args.ToString(), ProjectConverterTimout);
            return ExecuteProjectConverterConsole(converterPath, args.ToString(), ProjectConverterTimout);
        }
    }
}

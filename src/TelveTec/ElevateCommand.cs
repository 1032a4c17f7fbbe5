/*
 * Relaunches the running executable with the same arguments under the "runas" verb, so a command
 * that needs admin rights runs in an elevated process. RunnerCommandBase.CreateCommand puts this
 * command in place of one that needs rights the process lacks. It needs no rights itself, so it is
 * never replaced in turn.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using TelveTec.Helpers;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec {
	public class ElevateCommand : RunnerCommandBase {
		private const int ElevateAbortedCode = 1223; //ERROR_CANCELLED
		string[] args;
		public ElevateCommand(string[] args) {
			this.args = args;
		}
		protected string[] Args { get { return args; } }
		public override void Execute() {
			Elevate(Args);
		}
		public override bool RequiresAdminRights { get { return false; } }

		protected void Elevate(string[] args) {
			// On Windows before major version 6 there is no elevation prompt, so the user is only
			// told to rerun the application as an administrator.
			if(!RegistrationHelper.IsVista) {
				MessageBox.Show("Please run the CYLEREL CodeCentral Example Runner application (logged in as an administrator) and initiate the config process.");
				return;
			}
			Process process = new Process();
			process.StartInfo.FileName = Application.ExecutablePath;
			process.StartInfo.Arguments = ArgumentsHelper.ArgsToString(args);
			process.StartInfo.Verb = "runas"; //Vista Elevation
			try {
				process.Start();
			} catch(System.ComponentModel.Win32Exception exc) {
				// Code 1223 means the user declined the elevation prompt, and the command then
				// ends quietly. Any other start failure goes on to the message box in Main.
				if(exc.NativeErrorCode == ElevateAbortedCode)
					return;
				else
					throw exc;
			}
		}
	}
}

/*
 * Removes the extension and handler keys from HKEY_CLASSES_ROOT. Admin rights are required, so
 * CreateCommand elevates first.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using TelveTec.Helpers;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec {
	public class UnregisterExampleRunnerCommand : RunnerCommandBase {
		public override void Execute() {
			RegistrationHelper.ClearRegistration();
		}
		public override bool RequiresAdminRights { get { return true; } }
	}
}

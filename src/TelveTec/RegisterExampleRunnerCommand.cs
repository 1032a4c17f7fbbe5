/*
 * Records this executable as the sample handler, keeping a newer registered runner, and then maps
 * the ".dxsample" extension to it. It needs admin rights.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using TelveTec.Helpers;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec {
	public class RegisterExampleRunnerCommand : RunnerCommandBase {
		public override void Execute() {
			RegistrationHelper.EnsureSampleRunnerIsRegistered(Application.ExecutablePath);
			RegistrationHelper.EnsureFileAssociationIsRegistered();
		}
		public override bool RequiresAdminRights { get { return true; } }
	}
}

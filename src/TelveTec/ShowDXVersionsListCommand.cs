/*
 * Shows one message that lists, for each technology value, its installed versions separated by
 * commas, or "None" when there are none. It needs no admin rights.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using TelveTec.Helpers;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec {
	public class ShowDXVersionsListCommand : RunnerCommandBase {
		public override void Execute() {
			StringBuilder sb = new StringBuilder("The following versions are installed on your system:\n");
			foreach(DXTechnology dxTech in Enum.GetValues(typeof(DXTechnology))) {
				System.Collections.Generic.List<string> versions = DXHelper.GetInstalledVersions(dxTech);
				sb.Append(dxTech).Append(": ");
				for(int i = 0 ; i < versions.Count ; i++) {
					sb.Append(versions[i]);
					if(i != versions.Count - 1)
						sb.Append(",");
				}
				if(versions.Count == 0)
					sb.Append("None");
				sb.AppendLine();
			}
			MessageBox.Show(sb.ToString());
		}
		public override bool RequiresAdminRights { get { return false; } }
	}
}

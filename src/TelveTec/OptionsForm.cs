/*
 * A settings dialog for the download folder and the Visual Studio version, handing values in and
 * out through ref parameters. Show fills the controls, lists only installed versions, runs the
 * form modally and writes values back only on OK. The Save button creates the folder before it
 * lets the dialog close, so a returned folder exists.
 */
using System;
using System.Windows.Forms;
using TelveTec.Helpers;
using System.IO;
namespace TelveTec {
    public partial class OptionsForm: Form {
        public OptionsForm() {
            InitializeComponent();
        }
        /// <summary>
        /// firstTime only changes the captions; the ref values change only when the dialog returns
        /// OK.
        /// </summary>
        public DialogResult Show(bool firstTime, ref string folder, ref VisualStudioVersion vsVersion) {
            if (firstTime) {
                this.buttonSave.Text = "Open Sample";
                this.Text = "Open Sample";
            } else {
                buttonSave.Text = "OK";
                this.Text = "DX CodeCentral Example Runner Settings";
            }
            buttonCancel.Height = buttonSave.Height;
            this.textFolder.Text = folder;
            PrepareVersionsList(vsVersion);
            // When no installed version is found, a warning is shown, but the dialog still opens
            // with an empty list.
            if (vsVersionList.Items.Count == 0) {
                if (VisualStudioHelper.Active.IsVSExpressInstalled) {
                    MessageBox.Show("We detected that your system has only Visual Studio Express installed. This tool doesn't support Express editions yet. \r\nPlease download the .dxsample file using Save As..., change its extension to .zip and extract the project manually.");
                } else
                    MessageBox.Show("You don't have any version of Visual Studion installed on your system. You should install one to open our samples.");
            }
            DialogResult result = this.ShowDialog();
            if (result == DialogResult.OK) {
                folder = textFolder.Text;
                // The version is left as passed when nothing is selected, which happens when the
                // list is empty.
                if (vsVersionList.SelectedIndex >= 0)
                    vsVersion = VisualStudioHelper.Active.GetVisualStudioVersionFromDisplayText(vsVersionList.SelectedItem.ToString());
            }
            return result;
        }
        private void PrepareVersionsList(VisualStudioVersion selectedVersion) {
            vsVersionList.Items.Clear();
            int selectedIndex = 0;
            // Versions appear in enum declaration order; the item matching selectedVersion is
            // preselected, or the first listed one when that version is not installed.
            foreach (VisualStudioVersion version in Enum.GetValues(typeof(VisualStudioVersion))) {
                if (VisualStudioHelper.Active.IsVersionInstalled(version)) {
                    vsVersionList.Items.Add(VisualStudioHelper.Active.GetDisplayText(version));
                    if (version == selectedVersion)
                        selectedIndex = vsVersionList.Items.Count - 1;
                }
            }
            if (vsVersionList.Items.Count > 0)
                vsVersionList.SelectedIndex = selectedIndex;
        }
        private void buttonChange_Click(object sender, EventArgs e) {
            folderBrowserDialog1.SelectedPath = textFolder.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                textFolder.Text = folderBrowserDialog1.SelectedPath;
        }
        private void buttonSave_Click(object sender, EventArgs e) {
            
            // If creating the folder throws, the dialog stays open with focus on the path box.
            if (!Directory.Exists(textFolder.Text)) {
                try {
                    Directory.CreateDirectory(textFolder.Text);
                } catch {
                    MessageBox.Show("This folder can't be created.");
                    textFolder.Focus();
                    return;
                }
            }
            // Setting DialogResult closes the modal form and makes ShowDialog return OK; Cancel is
            // handled by the button's own DialogResult.
            this.DialogResult = DialogResult.OK;
        }
    }
}

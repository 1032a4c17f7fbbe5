/*
 * Shows a modal dialog while a WebClient downloads one URL to a file, with a progress bar and a
 * cancel button. Download stores the URL and target, wires the events and shows the dialog. The
 * Shown handler starts the transfer only once the dialog is on screen. Completion sets
 * DialogResult, which closes the dialog, lets Download return, and disposes the client.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace TelveTec {
    public partial class DownloadForm: Form {
        WebClient client;
        string url;
        string target;
        public DownloadForm() {
            InitializeComponent();
        }
        public DialogResult Download(string url, string target) {
            this.url = url;
            this.target = target;
            labelFile.Text = url;
            using (client = new WebClient()) {
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                return this.ShowDialog();
            }
        }
        private void DownloadForm_Shown(object sender, EventArgs e) {
            client.DownloadFileAsync(new Uri(url), target);
        }
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            progressBar.Value = e.ProgressPercentage;
        }
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            if (e.Error != null && !e.Cancelled)
                MessageBox.Show("The download failed: " + e.Error.Message, "Download", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // OK only for a finished, error-free transfer. A cancel gives Cancel with no message
            // box.
            this.DialogResult = e.Error == null && !e.Cancelled ? DialogResult.OK : DialogResult.Cancel;
        }
        private void buttonCancel_Click(object sender, EventArgs e) {
            client.CancelAsync();
        }
    }
}

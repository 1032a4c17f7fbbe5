/*
 * Serves 300000 seeded random bytes from a local HttpListener on a separate thread, then checks
 * that DownloadForm returns OK and saves exactly those bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TelveTec.Tests {
	public class DownloadTests {
		[Fact]
		public void DownloadBringsTheWholeFile() {
			byte[] content = new byte[300000];
			new Random(1).NextBytes(content);
			// The port falls between 49152 and 59151, since Next(10000) yields 0 to 9999.
			int port = 49152 + new Random().Next(10000);
			using(HttpListener listener = new HttpListener()) {
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				Thread server = new Thread(delegate() {
					HttpListenerContext context = listener.GetContext();
					context.Response.ContentLength64 = content.Length;
					context.Response.OutputStream.Write(content, 0, content.Length);
					context.Response.Close();
				});
				server.Start();
				string target = Path.Combine(Installation.Folder, "TelveTec.exe.update");
				// The dialog runs on Installation's single UI thread, where WebClient's progress
				// and completion callbacks arrive.
				Installation.OnUIThread(delegate {
					using(DownloadForm form = new DownloadForm())
						Assert.Equal(DialogResult.OK, form.Download("http://127.0.0.1:" + port + "/TelveTec.exe", target));
				});
				server.Join();
				Assert.Equal(content, File.ReadAllBytes(target));
			}
		}
	}
}

/*
 * Sample form that holds a DataSource.
 */
using System.Windows.Forms;
using DevExpress.Data;

namespace WinApp {
	public class Form1 : Form {
		DataSource source = new DataSource();
	}
}

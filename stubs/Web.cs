// Stand-in for one of the component suite's assemblies (DevExpress.Web.vX.Y.dll), built by
// install.sh; it references the Data stand-in, as the suite's web assemblies do.
namespace DevExpress.Web {
	public class WebControl {
		public DevExpress.Data.DataSource Source = new DevExpress.Data.DataSource();
	}
}

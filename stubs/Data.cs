// Stand-in for one of the component suite's assemblies (DevExpress.Data.vX.Y.dll), built by
// install.sh for each suite version it lays out; the Web stand-in references it.
namespace DevExpress.Data {
	public class DataSource {
		public string Name = "stand-in";
	}
}

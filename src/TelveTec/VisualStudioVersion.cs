/*
 * IDE releases a sample can support or be converted to.
 */
namespace TelveTec {
	public enum VisualStudioVersion {
		VS2005,
		VS2008,
		VS2010
	}
}

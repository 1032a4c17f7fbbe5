/*
 * Product families whose installed versions are looked up separately.
 */
namespace DevExpress.CodeCentral.Helpers {
    public enum DXTechnology {
        DXperience,
        XAF,
        Silverlight
    }
}

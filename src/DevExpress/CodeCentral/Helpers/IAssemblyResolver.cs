/*
 * Maps an assembly name, given a boolean application flag, to a string.
 */
namespace DevExpress.CodeCentral.Helpers {
    public interface IAssemblyResolver {
        string Resolve(string assemblyName, bool slApplication);
    }
}

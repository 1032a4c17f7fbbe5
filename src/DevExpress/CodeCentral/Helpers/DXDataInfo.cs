/*
 * Read-only holder for the DevExpress.Data public key token and the NUnit assembly it references,
 * filled by DXHelper.GetDXDataInfo.
 */
namespace DevExpress.CodeCentral.Helpers {
    public class DXDataInfo {
        string publicKeyToken;
        string nunitFullName;

        public DXDataInfo(string publicKeyToken, string nunitFullName) {
            this.publicKeyToken = publicKeyToken;
            this.nunitFullName = nunitFullName;
        }

        public string PublicKeyToken {
            get { return publicKeyToken; }
        }

        public string NUnitFullName {
            get { return nunitFullName; }
        }
        /// <summary>
        /// An empty name means no NUnit reference was found.
        /// </summary>
        public bool ReferenceNUnit {
            get { return !string.IsNullOrEmpty(NUnitFullName); }
        }
 
    }
    
}

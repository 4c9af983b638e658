/*
 * Holds the authority information access strings: the issuer location and the OCSP responder URL.
 */
namespace TelneLia.Service.PKI.Model
{
    public class CertificateAuthorityInfoAccess
    {
        public string IssuerAddress { get; set; }
        public string OCSPUrl { get; set; }
    }
}

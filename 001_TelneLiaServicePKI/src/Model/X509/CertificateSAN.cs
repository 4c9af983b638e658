/*
 * Pairs one subject alternative name string with its kind: email, domain, IP or None.
 */
namespace TelneLia.Service.PKI.Model.X509
{
    public enum SANType
    {
        None = 0,
        Email = 1,
        Domain = 2,
        IP = 3
    }
    public class CertificateSAN
    {
        public string SAN { get; set; }

        public SANType Type { get; set; }
    }
}

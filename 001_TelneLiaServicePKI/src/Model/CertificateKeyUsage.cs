/*
 * Wraps a BouncyCastle KeyUsage value with a criticality flag that defaults to false.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace TelneLia.Service.PKI.Model
{
    public class CertificateKeyUsage
    {
        public KeyUsage CUseage { get; set; }

        public bool IsCritical { get; set; } = false;

    }
}

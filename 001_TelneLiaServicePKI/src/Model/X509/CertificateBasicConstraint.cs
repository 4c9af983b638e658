/*
 * Basic constraints settings: a CA flag and a criticality flag, both false by default.
 */
using Org.BouncyCastle.Asn1.X509;

namespace TelneLia.Service.PKI.Model.X509
{
    public class CertificateBasicConstraint
    {
        public bool IsCA { get; set; } = false;

        public bool IsCritical { get; set; } = false;
    }
}

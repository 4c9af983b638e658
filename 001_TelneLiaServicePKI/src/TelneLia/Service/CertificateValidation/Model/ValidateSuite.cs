/*
 * Pairs a raw certificate encoding with its trust-validation result.
 */
namespace TelneLia.Service.CertificateValidation.Model
{
    public class ValidateSuite
    {
        public byte[] CertRaw { get; set; }

        public TrustEnum ValidateResult { get; set; }


    }
}

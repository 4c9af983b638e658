/*
 * Labels for certificate trust outcomes: trusted by one source or by the system, doubly trusted,
 * untrusted, unknown, or needing a recheck.
 */
namespace TelneLia.Service.CertificateValidation.Model
{
    public enum TrustEnum
    {
        TrustedByBranenor = 0,
        TrustedBySystem = 1,
        DoubleTrusted = 2,
        NoTrust = 3,
        UnKnown = 4,
        NeedReCheck = 5,
    }
}

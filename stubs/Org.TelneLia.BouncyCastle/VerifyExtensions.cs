// Stand-in for the maker's BouncyCastle build: the Verify overloads it added to X509Certificate
// and X509Crl, whose flag tells a signature made in an HSM; the signature is checked with the key alone.
using Org.BouncyCastle.Crypto;

namespace Org.BouncyCastle.X509
{
    public static class TelneLiaVerifyExtensions
    {
        public static void Verify(this X509Certificate certificate, AsymmetricKeyParameter key, bool isSM2SignWithHSM)
        {
            certificate.Verify(key);
        }

        public static void Verify(this X509Crl crl, AsymmetricKeyParameter key, bool isSM2SignWithHSM)
        {
            crl.Verify(key);
        }
    }
}

/*
 * Checks every signer of a CMS/PKCS#7 signature against one certificate: the first signer that
 * fails, or any exception, gives false, while a CMS with no signers at all gives true.
 */
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;

namespace TelneLia.Service.PKI
{
    public class Signer
    {
        public static bool VerifyPKCS7Signature(CmsSignedData cms, X509Certificate certificate)
        {
            try
            {
                foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
                {
                    if (!signer.Verify(certificate))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

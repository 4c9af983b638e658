/*
 * Enumerations for encryption algorithm choice and for X.509 key usage flags, numbered as their
 * bit positions.
 */
namespace TelneLia.Service.PKI
{
    public enum EncryptionAg
    {
        ECDSA= 0,
        RSA = 1,
        SM2 = 2
    }
    internal enum X509KeyUsageBits
    {
        DigitalSignature = 0,
        NonRepudiation = 1,
        KeyEncipherment = 2,
        DataEncipherment = 3,
        KeyAgreement = 4,
        KeyCertSign = 5,
        CrlSign = 6,
        EncipherOnly = 7,
        DecipherOnly = 8
    }
}

/*
 * Builds a PEM-encoded PKCS#10 certificate request from a key pair, and reads the public key back
 * out of such a request. The PEM-string and key overloads both lead into GenerateSingle with its
 * default subject. A failed build or verification returns an empty string instead of throwing.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using System;

namespace TelneLia.Service.PKI
{
    public class PKCS10
    {
        public static string Generate(string keyPem, string pKeyPem, Func<byte[], byte[]> GenareateSianture = null,EncryptionAg alg=EncryptionAg.RSA)
        {
            var key = PKIHelper.ReadKey(keyPem);
            var pkey = PKIHelper.ReadKey(pKeyPem);
            return Generate(key, pkey,alg, GenareateSianture);
        }

        public static string Generate(AsymmetricKeyParameter key, AsymmetricKeyParameter pKey, EncryptionAg alg=EncryptionAg.RSA,Func<byte[],byte[]> GenareateSianture=null)
        {
            return GenerateSingle(key, pKey, GenareateSianture,alg);
        }

        public static string GenerateSingle(AsymmetricKeyParameter privateKey, AsymmetricKeyParameter publicKey, Func<byte[], byte[]> GenareateSianture = null, EncryptionAg alg = EncryptionAg.RSA, string sj = "CN=Branenor")
        {
            try
            {
                var x509Name = new X509Name(sj);
                // RSA selects SHA256withRSA and any other alg selects SM3WITHSM2; a supplied
                // callback receives only the data to sign, and the other two arguments are
                // dropped.
                Pkcs10CertificationRequest csr = new Pkcs10CertificationRequest(new Asn1TelneLiaSignatureFactory(alg == EncryptionAg.RSA ? "SHA256withRSA" : "SM3WITHSM2", GenareateSianture == null ? null : (p, data, a) => GenareateSianture(data), null, privateKey), x509Name, publicKey, (Asn1Set)null);
                // This verification fails when the signature was not made by the private key that
                // matches publicKey.
                if (csr.Verify(publicKey))
                {
                    return PKIHelper.PemWriter(csr);
                }
            }
            catch
            {
                return string.Empty;
            }
            return string.Empty;
        }

        public static AsymmetricKeyParameter GetPublicKeyFromCSR(string csr)
        {
            // If the PEM holds anything other than a certification request, this cast throws
            // InvalidCastException.
            Pkcs10CertificationRequest req = (Pkcs10CertificationRequest)PKIHelper.PemReader(csr);
            return req.GetPublicKey();
        }
    }
}

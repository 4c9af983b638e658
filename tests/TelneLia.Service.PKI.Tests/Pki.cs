/*
 * Builds the test PKI through the library's own X509Generator: RSA and SM2 key pairs, certificate
 * parameters, certificates signed through a delegate, PKCS#12 bundles and free loopback ports.
 * CaKey and Ca form one shared root, created on first use of the class, that the other tests use
 * as their issuer.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using TelneLia.Service.PKI.X509;

namespace TelneLia.Service.PKI.Tests
{
    /// <summary>Keys, certificates and PFXs made through the library's own X509Generator.</summary>
    public static class Pki
    {
        /// <summary>
        /// Static initializers run in textual order, so CaKey exists before Ca is issued; the root
        /// is signed with its own pair.
        /// </summary>
        public static readonly AsymmetricCipherKeyPair CaKey = Rsa();
        public static readonly X509Certificate Ca = Issue(Params("CN=Test Root CA,O=Test", CaKey.Public, ca: true), CaKey);

        public static AsymmetricCipherKeyPair Rsa()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            return generator.GenerateKeyPair();
        }

        public static AsymmetricCipherKeyPair Sm2()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, new SecureRandom()));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Fits the generator's signing callback and ignores its parameter array. The name picks
        /// SM3withSM2 only when it equals SM3WITHSM2 in any letter case; every other name signs
        /// with SHA256withRSA, so sha384WithRSA still gives SHA-256.
        /// </summary>
        public static Func<object[], byte[], string, byte[]> SignWith(AsymmetricKeyParameter key) => (parameters, data, algorithm) =>
        {
            ISigner signer = SignerUtilities.GetSigner(algorithm.ToUpperInvariant() == "SM3WITHSM2" ? "SM3withSM2" : "SHA256withRSA");
            signer.Init(true, key);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        };

        public static X509Parameters Params(string subject, AsymmetricKeyParameter publicKey, X509Certificate issuer = null,
            bool ca = false, int keyUsage = KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment, CertAlgType alg = CertAlgType.RSA)
        {
            // For a CA the keyUsage argument is ignored: the usage becomes keyCertSign plus
            // cRLSign and basic constraints turn critical. Otherwise IsCA is false and the
            // constraint is non-critical. Validity is 30 days.
            return new X509Parameters
            {
                Subject = subject,
                Issuer = issuer,
                CAlg = alg,
                Pkey = publicKey,
                CBasicConstraint = new CertificateBasicConstraint { IsCA = ca, IsCritical = ca },
                CKeyUsage = new CertificateKeyUsage { CUseage = new KeyUsage(ca ? KeyUsage.KeyCertSign | KeyUsage.CrlSign : keyUsage) },
                CPerid = new CertificatePeriod { Unit = CertificatePeriodUnit.Day, Total = 30 },
                isSM2SignWithHSM = false
            };
        }

        public static X509Certificate Issue(X509Parameters parameters, AsymmetricCipherKeyPair signerKey)
        {
            // The certificate's own key comes from the parameters and signerKey only signs, so a
            // root passes its own pair and a leaf passes the CA's.
            return new X509Generator(parameters, SignWith(signerKey.Private)).Generate();
        }

        public static byte[] Pfx(AsymmetricKeyParameter key, params X509Certificate[] chain)
        {
            var store = new Pkcs12Store();
            // One key entry under the alias key, with the chain in the order given, so callers put
            // the signer certificate first; the password is always pass.
            store.SetKeyEntry("key", new AsymmetricKeyEntry(key), Array.ConvertAll(chain, c => new X509CertificateEntry(c)));
            var stream = new MemoryStream();
            store.Save(stream, "pass".ToCharArray(), new SecureRandom());
            return stream.ToArray();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a port, and the listener is stopped before returning
            // so the caller can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The TSA's signing certificate: critical timeStamping EKU, as RFC 3161 asks.</summary>
        public static (AsymmetricCipherKeyPair key, X509Certificate cert) TsaSigner()
        {
            var key = Rsa();
            var parameters = Params("CN=Test TSA,O=Test", key.Public, Ca);
            parameters.CExKeyUsage = new CertificateExtendKeyUsage { ExUseage = new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping), IsCritical = true };
            return (key, Issue(parameters, CaKey));
        }
    }
}

// Issues a CA and a TSA certificate through X509Generator with a signing delegate of its own,
// gets a timestamp from the local TSA stand-in and validates it.
using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using TelneLia.Service.PKI.TSA;
using TelneLia.Service.PKI.X509;

var keyGen = new RsaKeyPairGenerator();
keyGen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
// Both pairs are 2048-bit RSA from one generator; only caKey reaches the signing delegate, while
// tsaKey's private half goes into the PFX for the responder.
AsymmetricCipherKeyPair caKey = keyGen.GenerateKeyPair(), tsaKey = keyGen.GenerateKeyPair();

// The delegate is where an HSM would sign: here the CA's key in memory.
Func<object[], byte[], string, byte[]> signWithCa = (parameters, data, algorithm) =>
{
    // The delegate ignores its parameters and algorithm arguments and always signs SHA256withRSA
    // with the CA key, so it fits only issuers with an RSA key.
    ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
    signer.Init(true, caKey.Private);
    signer.BlockUpdate(data, 0, data.Length);
    return signer.GenerateSignature();
};

// No Issuer is set and Pkey is caKey.Public, so the delegate signs the root with the root's own
// key.
X509Certificate ca = new X509Generator(new X509Parameters
{
    Subject = "CN=Example Root CA,O=Example,C=CN",
    CAlg = CertAlgType.RSA,
    Pkey = caKey.Public,
    CBasicConstraint = new CertificateBasicConstraint { IsCA = true, IsCritical = true },
    CKeyUsage = new CertificateKeyUsage { CUseage = new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign), IsCritical = true },
    CPerid = new CertificatePeriod { Unit = CertificatePeriodUnit.Year, Total = 10 },
}, signWithCa).Generate();

// Issuer = ca chains this certificate to the root; RFC 3161 requires a TSA certificate to carry
// the timestamping extended key usage marked critical, as set below.
X509Certificate tsa = new X509Generator(new X509Parameters
{
    Issuer = ca,
    Subject = "CN=Example TSA,O=Example,C=CN",
    CAlg = CertAlgType.RSA,
    Pkey = tsaKey.Public,
    CBasicConstraint = new CertificateBasicConstraint(),
    CKeyUsage = new CertificateKeyUsage { CUseage = new KeyUsage(KeyUsage.DigitalSignature), IsCritical = true },
    CExKeyUsage = new CertificateExtendKeyUsage { ExUseage = new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping), IsCritical = true },
    CPerid = new CertificatePeriod { Unit = CertificatePeriodUnit.Year, Total = 1 },
}, signWithCa).Generate();
Console.WriteLine($"issued {tsa.SubjectDN} under {ca.SubjectDN}");

var store = new Pkcs12Store();
// The key entry carries its chain leaf first, TSA then CA, so the responder can find the signing
// certificate and its issuer.
store.SetKeyEntry("tsa", new AsymmetricKeyEntry(tsaKey.Private), new[] { new X509CertificateEntry(tsa), new X509CertificateEntry(ca) });
var pfx = new MemoryStream();
store.Save(pfx, "example".ToCharArray(), new SecureRandom());

// The password must match the one the PFX was saved with above; disposing the responder at the end
// closes its listener.
using var responder = LocalResponders.LocalResponder.Tsa(pfx.ToArray(), "example", 18318);
byte[] digest = SHA256.HashData("a document"u8);
// The OID names SHA-256 and must agree with the hash used for the digest.
byte[] response = new TimeStampRequestProvider(digest, "2.16.840.1.101.3.4.2.1", true, responder.Url).Request();
X509Certificate signer = null;
// signer starts null and is filled by reference from the token; its SubjectDN is printed only when
// validation succeeds.
bool valid = TimeStampValidateProvider.ValidateTimestampToken(response, out DateTime time, ref signer);
Console.WriteLine(valid ? $"timestamp valid: {time:u}, signed by {signer.SubjectDN}" : "timestamp invalid");

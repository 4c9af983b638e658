/*
 * Round-trips the issuing side of the PKI service. PKCS10 builds certificate requests from PEM
 * strings, key objects or a signing callback, and Pki.Issue makes certificates that are checked
 * with PKIHelper.ValidateUsingParent. CRLGenerator builds CRLs that chain on a previous list, and
 * PKIHelper reads keys back from PEM and PFX. Each test makes its own keys; the test CA in Pki is
 * the one thing shared between them.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI.CRL;
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using CrlEntry = TelneLia.Service.PKI.Model.CrlEntry;
using Xunit;

namespace TelneLia.Service.PKI.Tests
{
    public class IssuingTests
    {
        [Fact]
        public void CsrFromRsaKeyPemsCarriesThePublicKey()
        {
            var key = Pki.Rsa();
            // The key pair goes in as PEM strings, and a PEM request comes out.
            string csr = PKCS10.Generate(PKIHelper.PemWriter(key.Private), PKIHelper.PemWriter(key.Public));

            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", csr);
            Assert.Equal(key.Public, PKCS10.GetPublicKeyFromCSR(csr));
            // The parsed request verifies with the same public key, so it was signed with the
            // matching private key.
            Assert.True(((Pkcs10CertificationRequest)PKIHelper.PemReader(csr)).Verify(key.Public));
        }

        [Fact]
        public void CsrSignedBySm2KeyOrByTheCallback()
        {
            var sm2 = Pki.Sm2();
            // The SM2 overload takes the key objects and the algorithm directly.
            string sm2Csr = PKCS10.Generate(sm2.Private, sm2.Public, EncryptionAg.SM2);
            Assert.Equal(sm2.Public, PKCS10.GetPublicKeyFromCSR(sm2Csr));

            var rsa = Pki.Rsa();
            int calls = 0;
            // Counts the calls to show that the callback signs exactly once when no private key is
            // given.
            Func<byte[], byte[]> external = data => { calls++; return Pki.SignWith(rsa.Private)(null, data, "SHA256withRSA"); };
            Assert.NotEmpty(PKCS10.Generate(null, rsa.Public, EncryptionAg.RSA, external));
            Assert.Equal(1, calls);

            // A callback whose signature does not match the public key gives no request.
            Assert.Equal(string.Empty, PKCS10.Generate(null, rsa.Public, EncryptionAg.RSA, data => Pki.SignWith(Pki.Rsa().Private)(null, data, "")));
            // The PEM holds a certificate, so reading it as a request fails with
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => PKCS10.GetPublicKeyFromCSR(PKIHelper.PemWriter(Pki.Ca)));
        }

        [Fact]
        public void IssuesEveryExtensionUnderTheIssuer()
        {
            var key = Pki.Rsa();
            var parameters = Pki.Params("CN=leaf,O=Test", key.Public, Pki.Ca);
            parameters.CExKeyUsage = new CertificateExtendKeyUsage { ExUseage = new ExtendedKeyUsage(KeyPurposeID.IdKPClientAuth) };
            parameters.CPolicys = new CertificatePolicys { PolicyOid = new List<string> { "1.2.3" }, PolicyCPSOid = "1.2.4", PolicyCPSUrl = "http://cps.test" };
            parameters.CPerid = new CertificatePeriod { EndDate = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
            var cert = Pki.Issue(parameters, Pki.CaKey);

            // The leaf validates against its issuer but not the other way round, and a null parent
            // gives false rather than an exception.
            Assert.True(PKIHelper.ValidateUsingParent(Pki.Ca, cert));
            Assert.False(PKIHelper.ValidateUsingParent(cert, Pki.Ca));
            Assert.False(PKIHelper.ValidateUsingParent(null, cert));
            Assert.Equal(Pki.Ca.SubjectDN, cert.IssuerDN);
            // The end date set in CPerid becomes NotAfter.
            Assert.Equal(new DateTime(2030, 1, 1), cert.NotAfter);
            Assert.True(cert.GetExtendedKeyUsage().Contains(KeyPurposeID.IdKPClientAuth.Id));
            // BouncyCastle's GetBasicConstraints gives -1 for a certificate that is not a CA, so
            // the leaf is an end entity while the test CA is a CA.
            Assert.Equal(-1, cert.GetBasicConstraints());
            Assert.True(Pki.Ca.GetBasicConstraints() >= 0);
            // With indices 1 and 0, the CPS OID from PolicyCPSOid comes back.
            Assert.Equal("1.2.4", CertificateUtil.GetCertificatePolicyId(cert, 1, 0));
            // A self-signed CA validates against itself.
            Assert.True(PKIHelper.ValidateUsingParent(Pki.Ca, Pki.Ca));
        }

        [Fact]
        public void IssuesSm2CertificatesAndRefusesAWrongSigner()
        {
            var caKey = Pki.Sm2();
            var ca = Pki.Issue(Pki.Params("CN=SM2 CA", caKey.Public, ca: true, alg: CertAlgType.SM2), caKey);
            // The SM2 leaf is signed with the CA's SM2 key.
            var leaf = Pki.Issue(Pki.Params("CN=SM2 leaf", Pki.Sm2().Public, ca, alg: CertAlgType.SM2), caKey);

            // The leaf carries the signature algorithm id expected for SM2 issuing.
            Assert.Equal("1.2.156.10197.1.501", leaf.SigAlgOid);
            Assert.True(PKIHelper.ValidateUsingParent(ca, leaf));
            // Issuing with a key that does not belong to the issuer throws an Exception.
            Assert.Throws<Exception>(() => Pki.Issue(Pki.Params("CN=x", Pki.Rsa().Public, Pki.Ca), Pki.Rsa()));
        }

        [Fact]
        public void CrlCarriesItsEntriesThePreviousCrlAndItsNumber()
        {
            // Builds CRL parameters for a CRL issued by the test CA and valid for seven days, with
            // the given entries, previous CRL and CRL number.
            CrlGenParameters Parameters(List<CrlEntry> entries, X509Crl previous, long number) => new CrlGenParameters
            {
                Issuer = Pki.Ca, ExpiredDays = 7, CertificateList = entries, PreviousCrl = previous, CrlNumber = number,
                CAlg = CertAlgType.RSA, isSM2SignWithHSM = false
            };
            // The first CRL revokes serial 11 as number 1; the second lists serial 12 and names
            // the first as its previous CRL.
            var first = new CRLGenerator(Parameters(new List<CrlEntry> { new CrlEntry { SerialNumber = BigInteger.ValueOf(11), RovocationTime = DateTime.UtcNow, Reason = CrlReason.KeyCompromise } }, null, 1),
                Pki.SignWith(Pki.CaKey.Private)).Generate();
            var second = new CRLGenerator(Parameters(new List<CrlEntry> { new CrlEntry { SerialNumber = BigInteger.ValueOf(12), RovocationTime = DateTime.UtcNow } }, first, 2),
                Pki.SignWith(Pki.CaKey.Private)).Generate();

            // BouncyCastle's Verify throws if the signature does not match the CA key.
            second.Verify(Pki.Ca.GetPublicKey());
            // The second CRL carries serial 11 from the first as well as its own 12, but not 13.
            Assert.NotNull(second.GetRevokedCertificate(BigInteger.ValueOf(11)));
            Assert.NotNull(second.GetRevokedCertificate(BigInteger.ValueOf(12)));
            Assert.Null(second.GetRevokedCertificate(BigInteger.ValueOf(13)));
            // The CRL number extension is decoded from its octet string and reads 2.
            Assert.Equal(BigInteger.Two, DerInteger.GetInstance(X509ExtensionUtilities.FromExtensionValue(second.GetExtensionValue(X509Extensions.CrlNumber))).Value);
            // Signing with a key other than the issuer's makes Generate throw.
            Assert.Throws<Exception>(() => new CRLGenerator(Parameters(new List<CrlEntry>(), null, 3), Pki.SignWith(Pki.Rsa().Private)).Generate());
        }

        [Fact]
        public void ReadsKeysAndChainsFromPemAndPfx()
        {
            var key = Pki.Rsa();
            // ReadKey gives back a private or a public key, depending on the PEM it reads.
            Assert.Equal(key.Private, PKIHelper.ReadKey(PKIHelper.PemWriter(key.Private)));
            Assert.Equal(key.Public, PKIHelper.ReadKey(PKIHelper.PemWriter(key.Public)));
            var leaf = Pki.Issue(Pki.Params("CN=pfx", key.Public, Pki.Ca), Pki.CaKey);

            AsymmetricKeyParameter read = null;
            List<X509Certificate> chain = null;
            // With password pass, the PFX yields the private key and a chain of the leaf first,
            // then the CA.
            Assert.True(PKIHelper.GetKeyPairFromP12(Pki.Pfx(key.Private, leaf, Pki.Ca), "pass", ref read, ref chain));
            Assert.Equal(key.Private, read);
            Assert.Equal(new[] { leaf, Pki.Ca }, chain);
            // A wrong password throws rather than returning false.
            Assert.ThrowsAny<Exception>(() => PKIHelper.GetKeyPairFromP12(Pki.Pfx(key.Private, leaf), "wrong", ref read, ref chain));
        }
    }
}

/*
 * Issues certificates from the shared test CA in Pki with chosen subject names, alternative names,
 * access URLs, policies and key usages, then checks that CertificateUtil reads each of them back.
 * Levels for the two policy schemes, wildcard matching, usable types and SM2 or VP recognition are
 * pinned down case by case. One test sets the static BranenorClientRoots.V5Issuer and resets it to
 * null at its end, because a static value is seen by every test in the process.
 */
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using Xunit;

namespace TelneLia.Service.PKI.Tests
{
    public class CertificateUtilTests
    {
        /// <summary>
        /// Issues a leaf under Pki.Ca, signed with Pki.CaKey, carrying the given list of policy
        /// OIDs.
        /// </summary>
        private static X509Certificate WithPolicies(params string[] oids)
        {
            var key = Pki.Rsa();
            var parameters = Pki.Params("CN=Policy Holder", key.Public, Pki.Ca);
            parameters.CPolicys = new CertificatePolicys { PolicyOid = new List<string>(oids) };
            return Pki.Issue(parameters, Pki.CaKey);
        }

        [Fact]
        public void InspectsAnIssuedCertificate()
        {
            var key = Pki.Rsa();
            var parameters = Pki.Params("CN=www.example.com,O=Example Org,OU=A,OU=B", key.Public, Pki.Ca);
            // The SAN is one comma-separated string, and GetSAN splits it into two entries in the
            // given order.
            parameters.CSAN = new CertificateSAN { SAN = "www.example.com,*.example.org", Type = SANType.Domain };
            parameters.CAIA = new CertificateAuthorityInfoAccess { IssuerAddress = "http://aia.test/ca.cer", OCSPUrl = "http://ocsp.test" };
            parameters.CCrl = new CertificateCrl { URL = "http://crl.test/ca.crl" };
            parameters.CPolicys = new CertificatePolicys { PolicyOid = new List<string> { "1.2.3.4" } };
            var cert = Pki.Issue(parameters, Pki.CaKey);

            Assert.Equal(new List<string> { "www.example.com", "*.example.org" }, CertificateUtil.GetSAN(cert));
            Assert.True(CertificateUtil.CheckSSLContainsDomainInSAN(cert, "www.example.com"));
            // a.example.org matches through the *.example.org entry.
            Assert.True(CertificateUtil.CheckSSLContainsDomainInSAN(cert, "a.example.org"));
            Assert.Equal("http://crl.test/ca.crl", CertificateUtil.GetCRLURL(cert));
            Assert.Equal("http://ocsp.test", CertificateUtil.GetOCSPURL(cert));
            Assert.Equal("http://aia.test/ca.cer", CertificateUtil.GetAIAURL(cert));
            // With indices 0 and 0, the first policy OID is returned.
            Assert.Equal("1.2.3.4", CertificateUtil.GetCertificatePolicyId(cert, 0, 0));
            Assert.Equal(40, CertificateUtil.GetSubjectKeyID(cert).Length);
            // The leaf's authority key id equals the CA's subject key id, which ties the leaf to
            // its issuer.
            Assert.Equal(CertificateUtil.GetSubjectKeyID(Pki.Ca), CertificateUtil.GetAuthrityKeyID(cert));
            int keyType = 0;
            Assert.Equal(CertificateUtil.GetSubjectKeyID(Pki.Ca), CertificateUtil.GetAuthrityKey(cert, ref keyType));
            // For this leaf, GetAuthrityKey also reports key type 1 through its ref argument.
            Assert.Equal(1, keyType);
            Assert.Equal("Example Org", CertificateUtil.AnalysisCertificateSubject(cert)["O"]);
            // Repeated OU parts are joined with a comma in the order they appear in the subject.
            Assert.Equal("A,B", CertificateUtil.AnalysisCertificateSubject(cert)["OU"]);
            Assert.Equal("Test Root CA", CertificateUtil.AnalysisCertificateIssuer(cert)["CN"]);
            // Pki.Params with no keyUsage argument gives a certificate usable for both signing and
            // encryption.
            Assert.Equal(CertUsableType.SignatureAndEncryption, CertificateUtil.GetCertificateUsableType(cert));
            Assert.False(CertificateUtil.IsSM2(cert.GetEncoded()));
            Assert.False(CertificateUtil.IsVP(cert.GetEncoded()));
            // No such extension was added, so GetCT gives null.
            Assert.Null(CertificateUtil.GetCT(cert));
        }

        [Fact]
        public void WildcardStandsForOneLabelOnly()
        {
            var key = Pki.Rsa();
            var parameters = Pki.Params("CN=wild", key.Public, Pki.Ca);
            parameters.CSAN = new CertificateSAN { SAN = "*.example.com", Type = SANType.Domain };
            var cert = Pki.Issue(parameters, Pki.CaKey);

            // The wildcard matches one label: a.example.com passes, while a deeper name and the
            // bare domain fail.
            Assert.True(CertificateUtil.CheckSSLContainsDomainInSAN(cert, "a.example.com"));
            Assert.False(CertificateUtil.CheckSSLContainsDomainInSAN(cert, "a.b.example.com"));
            Assert.False(CertificateUtil.CheckSSLContainsDomainInSAN(cert, "example.com"));
            // The CA carries no alternative names, so nothing matches.
            Assert.False(CertificateUtil.CheckSSLContainsDomainInSAN(Pki.Ca, "a.example.com"));
        }

        [Fact]
        public void BraneNorLevelFollowsThePolicyOid()
        {
            Assert.Equal(3, CertificateUtil.GetBraneNorLevel(WithPolicies("1.3.6.1.4.1.50775.13"), out CertAlgType rsa));
            Assert.Equal(CertAlgType.RSA, rsa);
            // The level comes from a recognised OID anywhere in the list, here the second one,
            // which also sets the algorithm to SM2.
            Assert.Equal(4, CertificateUtil.GetBraneNorLevel(WithPolicies("1.9.9", "1.2.156.150570.14"), out CertAlgType sm2));
            Assert.Equal(CertAlgType.SM2, sm2);
            // An unrecognised OID, or no policies at all as on the CA, gives level 1.
            Assert.Equal(1, CertificateUtil.GetBraneNorLevel(WithPolicies("1.9.9"), out CertAlgType unknown));
            Assert.Equal(CertAlgType.Unknown, unknown);
            Assert.Equal(1, CertificateUtil.GetBraneNorLevel(Pki.Ca, out _));
        }

        [Fact]
        public void V5IssuerRuleNeedsTheConfiguredIssuer()
        {
            var v5Key = Pki.Rsa();
            // Builds a self-signed CA, then a leaf under it with a policy OID.
            var v5 = Pki.Issue(Pki.Params("CN=BraneNor Secure Email CA V5", v5Key.Public, ca: true), v5Key);
            var key = Pki.Rsa();
            var parameters = Pki.Params("CN=mail user", key.Public, v5);
            parameters.CPolicys = new CertificatePolicys { PolicyOid = new List<string> { "1.3.6.1.4.1.50775.12" } };
            var cert = Pki.Issue(parameters, v5Key);

            // The leaf stays at level 2 while V5Issuer is unset or is another CA. The level
            // becomes 5, with the algorithm left Unknown, when V5Issuer is this leaf's own issuer.
            BranenorClientRoots.V5Issuer = null;
            Assert.Equal(2, CertificateUtil.GetBraneNorLevel(cert, out _));
            BranenorClientRoots.V5Issuer = Pki.Ca;
            Assert.Equal(2, CertificateUtil.GetBraneNorLevel(cert, out _));
            BranenorClientRoots.V5Issuer = v5;
            Assert.Equal(5, CertificateUtil.GetBraneNorLevel(cert, out CertAlgType alg));
            Assert.Equal(CertAlgType.Unknown, alg);
            // Resets the static setting so later tests see it unset.
            BranenorClientRoots.V5Issuer = null;
            // The list of issuer authority keys includes this entry.
            Assert.Contains("5623daa51206d02b57e576c2bdc88c37a0c5bb919c1a39fb4bcbca1b6eace4a8", BranenorClientRoots.BranenorIssueIntermediasAuthorityKeys);
        }

        [Fact]
        public void SslLevelFollowsTheValidationPolicy()
        {
            // The SSL level follows the policy OID wherever it sits in the list, and the overload
            // taking encoded bytes gives the same kind of result.
            Assert.Equal(1, CertificateUtil.GetSSLLevel(WithPolicies("2.23.140.1.2.1")));
            Assert.Equal(3, CertificateUtil.GetSSLLevel(WithPolicies("1.9.9", "2.23.140.1.2.2")));
            Assert.Equal(4, CertificateUtil.GetSSLLevel(WithPolicies("2.23.140.1.1").GetEncoded()));
            // Without a recognised OID, the level is -1.
            Assert.Equal(-1, CertificateUtil.GetSSLLevel(WithPolicies("1.9.9")));
            Assert.Equal(-1, CertificateUtil.GetSSLLevel(Pki.Ca));
        }

        [Fact]
        public void UsableTypeCountsSignatureAndEnciphermentOnly()
        {
            // Issues a leaf with the given key usage bits and reads its usable type.
            CertUsableType TypeFor(int usage) =>
                CertificateUtil.GetCertificateUsableType(Pki.Issue(Pki.Params("CN=usage", Pki.Rsa().Public, Pki.Ca, keyUsage: usage), Pki.CaKey));

            Assert.Equal(CertUsableType.Signature, TypeFor(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
            Assert.Equal(CertUsableType.Encryption, TypeFor(KeyUsage.KeyEncipherment));
            // NonRepudiation on its own does not make the certificate usable for signing.
            Assert.Equal(CertUsableType.None, TypeFor(KeyUsage.NonRepudiation));
        }

        [Fact]
        public void RecognisesSm2AndVpCertificates()
        {
            var sm2Key = Pki.Sm2();
            // Builds a self-signed SM2 CA with this subject name and an SM2 user certificate under
            // it.
            var vpCa = Pki.Issue(Pki.Params("CN=BraneNor Secure Email CA  [Run by the Issuer]", sm2Key.Public, ca: true, alg: CertAlgType.SM2), sm2Key);
            var user = Pki.Issue(Pki.Params("CN=user", Pki.Sm2().Public, vpCa, alg: CertAlgType.SM2), sm2Key);

            Assert.True(CertificateUtil.IsSM2(user));
            // The SM2 user under this CA is recognised as VP, while an RSA leaf under the test CA
            // is not.
            Assert.True(CertificateUtil.IsVP(user.GetEncoded()));
            Assert.False(CertificateUtil.IsVP(Pki.Issue(Pki.Params("CN=user", Pki.Rsa().Public, Pki.Ca), Pki.CaKey).GetEncoded()));
        }
    }
}

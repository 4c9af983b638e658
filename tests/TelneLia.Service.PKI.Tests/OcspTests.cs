/*
 * Tests the OCSP code from both sides. OCSPRequestProvider builds requests for leaves issued by
 * the shared test CA, and OCSPGenerator reads the certificate IDs back out of those bytes and
 * signs a response through a signing delegate. CheckValid or IsRevoke then judge the answer. Most
 * tests turn a request's IDs into results with Results and hand the generated response straight to
 * a provider built for the same leaf and CA. Only IsRevoke goes over HTTP, to a LocalResponder on
 * a loopback port.
 */
using System;
using System.Collections.Generic;
using LocalResponders;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.OCSP;
using Xunit;

namespace TelneLia.Service.PKI.Tests
{
    public class OcspTests
    {
        /// <summary>
        /// Issues an end-entity certificate under the shared test CA whose authority information
        /// access carries the given OCSP URL, so a provider built from it knows where to ask.
        /// </summary>
        private static X509Certificate Leaf(string ocspUrl)
        {
            var parameters = Pki.Params("CN=ocsp leaf", Pki.Rsa().Public, Pki.Ca);
            parameters.CAIA = new CertificateAuthorityInfoAccess { IssuerAddress = "http://aia.test/ca.cer", OCSPUrl = ocspUrl };
            return Pki.Issue(parameters, Pki.CaKey);
        }

        /// <summary>
        /// Turns every certificate ID in an encoded request into a result with the given status,
        /// dated a minute back and valid an hour ahead, so the response falls inside its validity
        /// window when checked.
        /// </summary>
        private static List<BusinessOCSPCheckResult> Results(byte[] request, CertificateStatus status) =>
            OCSPGenerator.GetCertificateIDs(request).ConvertAll(id => new BusinessOCSPCheckResult
            {
                certificateID = id, status = status, ThisUpdate = DateTime.UtcNow.AddMinutes(-1), NextUpdate = DateTime.UtcNow.AddHours(1)
            });

        [Fact]
        public void ResponderReadsTheRequestAndSignsTheResponse()
        {
            var leaf = Leaf("http://127.0.0.1:1/");
            byte[] request = new OCSPRequestProvider(leaf, Pki.Ca).Generate().GetEncoded();

            // The request carries two IDs and the first names the leaf by serial; bytes that are
            // not an OCSP request give null rather than an exception.
            var ids = OCSPGenerator.GetCertificateIDs(request);
            Assert.Equal(2, ids.Count);
            Assert.Equal(leaf.SerialNumber, ids[0].SerialNumber);
            Assert.Null(OCSPGenerator.GetCertificateIDs(new byte[] { 1, 2, 3 }));

            // Signed with the CA key through the delegate, the response must verify against the
            // CA's public key and pass CheckValid for the same leaf.
            OcspResp response = OCSPGenerator.Generate(Results(request, CertificateStatus.Good), Pki.Ca, null, Pki.SignWith(Pki.CaKey.Private));
            Assert.Equal(OcspRespStatus.Successful, response.Status);
            Assert.True(((BasicOcspResp)response.GetResponseObject()).Verify(Pki.Ca.GetPublicKey()));
            CertificateStatus status = null;
            Assert.True(new OCSPRequestProvider(leaf, Pki.Ca).CheckValid(response, ref status));

            // A signing delegate that throws does not surface as an exception: Generate returns a
            // response whose status is InternalError.
            OcspResp failed = OCSPGenerator.Generate(Results(request, CertificateStatus.Good), Pki.Ca, null, (p, d, a) => throw new InvalidOperationException());
            Assert.Equal(OcspRespStatus.InternalError, failed.Status);
        }

        [Fact]
        public void IsRevokeAsksTheCertificatesOwnOcspUrl()
        {
            int port = Pki.FreePort();
            var revokedLeaf = Leaf($"http://127.0.0.1:{port}/");
            var goodLeaf = Leaf($"http://127.0.0.1:{port}/");
            // The responder signs with the CA key from the PFX and lists only revokedLeaf's serial
            // as revoked; both leaves point at the same URL, so only the serial tells them apart.
            using (LocalResponder.Ocsp(Pki.Pfx(Pki.CaKey.Private, Pki.Ca), "pass", port, new[] { revokedLeaf.SerialNumber }))
            {
                Assert.True(new OCSPRequestProvider(revokedLeaf, Pki.Ca).IsRevoke());
                Assert.False(new OCSPRequestProvider(goodLeaf, Pki.Ca).IsRevoke());
            }
            // No answer is no proof that the certificate is good.
            Assert.True(new OCSPRequestProvider(goodLeaf, Pki.Ca).IsRevoke());
        }

        [Fact]
        public void CheckValidRefusesAResponseSignedByAStranger()
        {
            var leaf = Leaf("http://127.0.0.1:1/");
            byte[] request = new OCSPRequestProvider(leaf, Pki.Ca).Generate().GetEncoded();
            var strangerKey = Pki.Rsa();
            // A self-signed CA outside the test chain: its response is refused even though it
            // carries the right certificate IDs.
            var stranger = Pki.Issue(Pki.Params("CN=Stranger", strangerKey.Public, ca: true), strangerKey);
            var provider = new OCSPRequestProvider(leaf, Pki.Ca);
            CertificateStatus status = null;

            Assert.False(provider.CheckValid(OCSPGenerator.Generate(Results(request, CertificateStatus.Good), stranger, null, Pki.SignWith(strangerKey.Private)), ref status));
            // The CA's certificate with a key that is not the CA's: the signature fails.
            Assert.False(provider.CheckValid(OCSPGenerator.Generate(Results(request, CertificateStatus.Good), Pki.Ca, null, Pki.SignWith(strangerKey.Private)), ref status));
            // A response for another certificate of the same CA.
            byte[] otherRequest = new OCSPRequestProvider(Leaf("http://127.0.0.1:1/"), Pki.Ca).Generate().GetEncoded();
            // Correctly signed by the CA, but the IDs belong to another leaf, so the response does
            // not answer this provider's request.
            Assert.False(provider.CheckValid(OCSPGenerator.Generate(Results(otherRequest, CertificateStatus.Good), Pki.Ca, null, Pki.SignWith(Pki.CaKey.Private)), ref status));
            Assert.False(provider.CheckValid((System.IO.Stream)null, ref status));
            // After every refusal above, status is still null, so a refused response leaves it
            // unset.
            Assert.Null(status);
            // Update times are UTC (the tests run in UTC+8): a response made an hour from now is refused.
            var ahead = Results(request, CertificateStatus.Good);
            ahead[0].ThisUpdate = DateTime.UtcNow.AddHours(1);
            ahead[0].NextUpdate = DateTime.UtcNow.AddHours(2);
            Assert.False(provider.CheckValid(OCSPGenerator.Generate(ahead, Pki.Ca, null, Pki.SignWith(Pki.CaKey.Private)), ref status));
        }

        [Fact]
        public void DelegatedSignerNeedsTheOcspSigningUsage()
        {
            var leaf = Leaf("http://127.0.0.1:1/");
            byte[] request = new OCSPRequestProvider(leaf, Pki.Ca).Generate().GetEncoded();
            var signerKey = Pki.Rsa();
            var withUsage = Pki.Params("CN=OCSP signer", signerKey.Public, Pki.Ca);
            withUsage.CExKeyUsage = new CertificateExtendKeyUsage { ExUseage = new Org.BouncyCastle.Asn1.X509.ExtendedKeyUsage(Org.BouncyCastle.Asn1.X509.KeyPurposeID.IdKPOcspSigning) };
            var delegated = Pki.Issue(withUsage, Pki.CaKey);
            // Same key and same CA as the delegated signer; the only difference is the missing
            // OCSP signing usage.
            var plain = Pki.Issue(Pki.Params("CN=not a signer", signerKey.Public, Pki.Ca), Pki.CaKey);
            CertificateStatus status = null;

            Assert.False(new OCSPRequestProvider(leaf, Pki.Ca).CheckValid(OCSPGenerator.Generate(Results(request, CertificateStatus.Good), plain, null, Pki.SignWith(signerKey.Private)), ref status));
            // CheckValid returns true for a revoked answer: true means the response is acceptable,
            // and the certificate's state comes back through status.
            Assert.True(new OCSPRequestProvider(leaf, Pki.Ca).CheckValid(OCSPGenerator.Generate(Results(request, new RevokedStatus(DateTime.UtcNow, 1)), delegated, null, Pki.SignWith(signerKey.Private)), ref status));
            Assert.IsType<RevokedStatus>(status);
        }
    }
}

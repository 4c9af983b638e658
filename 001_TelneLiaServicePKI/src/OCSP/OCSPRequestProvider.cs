/*
 * Checks whether a certificate is revoked by asking the OCSP responder named in the certificate,
 * then validates the answer before trusting it. The constructor stores the certificate and its
 * issuer (parent) and reads the OCSP URL once. IsRevoke builds a SHA-1 request, posts it and
 * passes the reply stream to CheckValid. CheckValid chooses the response signer, checks that the
 * signer is authorized, verifies the signature, and then checks the time fields and the
 * certificate ID of the first single response. Every negative result or exception in IsRevoke
 * counts as revoked.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using System;

namespace TelneLia.Service.PKI.OCSP
{
    public class OCSPRequestProvider
    {
        private X509Certificate certificate;
        private X509Certificate parent;
        string ocspUrl = String.Empty;
        public OCSPRequestProvider(X509Certificate _certificate, X509Certificate _parent)
        {
            certificate = _certificate;
            parent = _parent;
            ocspUrl = CertificateUtil.GetOCSPURL(certificate);
        }

        /// <summary>
        /// Returns false only when the reply passes CheckValid and the status is not a
        /// RevokedStatus. BouncyCastle reports good as a null status, so good returns false, and an
        /// unknown status also returns false.
        /// </summary>
        public bool IsRevoke()
        {
            try
            {
                var certID = new CertificateID(CertificateID.HashSha1, parent, certificate.SerialNumber);
                OcspReqGenerator ocspReqGen = new OcspReqGenerator();
                ocspReqGen.AddRequest(certID);

                
                // Generate request
                byte[] requestBytes = ocspReqGen.Generate().GetEncoded();
                var stream = WebRequster.Post(ocspUrl, requestBytes, WebRequster.OCSP_REQUEST, "", "", 30000);
                CertificateStatus status = null;
                if (CheckValid(stream, ref status))
                {
                    return status is RevokedStatus;
                }

                // A reply that is missing or fails any check counts as revoked.
                return true;
            }
            catch (Exception)
            {
                // Exceptions, whether from the network, from parsing or from building the ID, also
                // count as revoked.
                return true;
            }
        }

        /// <summary>
        /// Builds a request holding two entries made from the same issuer and serial number, and
        /// returns null if building it throws.
        /// </summary>
        public OcspReq Generate()
        {
            try
            {
                var certID = new CertificateID(CertificateID.HashSha1, parent, certificate.SerialNumber);
                var certID2 = new CertificateID(CertificateID.HashSha1, parent, certificate.SerialNumber);
                OcspReqGenerator ocspReqGen = new OcspReqGenerator();
                ocspReqGen.AddRequest(certID);
                ocspReqGen.AddRequest(certID2);

                return ocspReqGen.Generate();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null stream gives false; malformed bytes throw from the OcspResp constructor rather
        /// than returning false.
        /// </summary>
        public bool CheckValid(System.IO.Stream stream,ref CertificateStatus status)
        {
            if (stream == null)
            {
                return false;
            }

            OcspResp response = new OcspResp(stream);
            return CheckValid(response, ref status);
        }

        /// <summary>
        /// The checks run in order, and status is assigned only on the path that returns true, so a
        /// false result leaves the caller's status as it was.
        /// </summary>
        public bool CheckValid(OcspResp response, ref CertificateStatus status)
        {
            if (response == null)
            {
                return false;
            }
            if (response.Status != OcspRespStatus.Successful)
            {
                return false;
            }
            BasicOcspResp basicResponse = (BasicOcspResp)response.GetResponseObject();
            if (basicResponse == null)
            {
                return false;
            }
            // When the response embeds certificates, the first one is taken as the signer;
            // otherwise the issuer is assumed to have signed.
            X509Certificate signerCert = parent;
            if (basicResponse.GetCerts() != null && basicResponse.GetCerts().Length > 0)
            {
                signerCert = basicResponse.GetCerts()[0];
            }

            // Authorization is checked before the signature, so only the key of an accepted signer
            // is used for verification.
            if (!ValidateSignerAuthorization(parent, signerCert))
            {
                return false;
            }

            if (!ValidateResponseSignature(basicResponse, signerCert.GetPublicKey()))
            {
                return false;
            }

            // Only the first single response is examined, because the loop returns on it; an empty
            // list falls through to false.
            foreach (var singleResp in basicResponse.Responses)
            {
                if (!ValidateNextUpdate(singleResp))
                {
                    return false;
                }
                if (!ValidateThisUpdate(singleResp))
                {
                    return false;
                }
                if (!ValidateCertificateId(parent, certificate, singleResp.GetCertID()))
                {
                    return false;
                }

                status = (CertificateStatus)singleResp.GetCertStatus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The issuer itself is always accepted. A delegated signer must name the issuer as its
        /// issuer, carry a valid signature from the issuer's key, be within its validity period
        /// now, and list the OCSP signing extended key usage.
        /// </summary>
        private bool ValidateSignerAuthorization(X509Certificate issuerCert, X509Certificate signerCert)
        {
            if (issuerCert.Equals(signerCert))
            {
                return true;
            }

            if (!issuerCert.SubjectDN.Equivalent(signerCert.IssuerDN))
            {
                return false;
            }

            try
            {
                // Verify throws on a bad signature, and the catch turns that into false.
                signerCert.Verify(issuerCert.GetPublicKey());
            }
            catch (Exception)
            {
                return false;
            }

            if (!signerCert.IsValidNow)
            {
                return false;
            }

            var extendedKeyUsage = signerCert.GetExtendedKeyUsage();
            // An absent extension (null) fails in the same way as an extension that lacks the OCSP
            // signing OID.
            if (extendedKeyUsage == null || !extendedKeyUsage.Contains(KeyPurposeID.IdKPOcspSigning.Id))
            {
                return false;
            }

            return true;
        }

        private bool ValidateResponseSignature(BasicOcspResp response, Org.BouncyCastle.Crypto.AsymmetricKeyParameter signerKey)
        {
            if (!response.Verify(signerKey))
            {
                return false;
            }

            return true;
        }


        /* RFC 6960
           The interval of time, from the thisUpdate time, in which the status
           will be next updated.  If nextUpdate is not set, the responder
           indicates that newer revocation information is available all the
           time.
        */

        private bool ValidateNextUpdate(SingleResp resp)
        {
            if (resp.NextUpdate != null)
            {
                // Equality also fails: a nextUpdate exactly equal to the current UTC tick is
                // treated as stale.
                if (resp.NextUpdate.Value.Ticks <= DateTime.UtcNow.Ticks)
                {
                    return false;// 证书将在 {0} 过期
                }
            }

            return true;
        }

        private bool ValidateThisUpdate(SingleResp resp)
        {
            // There is no allowance for clock skew, so a thisUpdate even one tick ahead of the
            // local UTC clock rejects the response.
            if (resp.ThisUpdate > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }

        private bool ValidateCertificateId(X509Certificate issuerCert, X509Certificate eeCert, CertificateID certificateId)
        {

            // The expected ID is rebuilt with SHA-1, and only the serial number and the issuer
            // name hash are compared. A responder that hashed the name with another algorithm
            // therefore fails the name comparison.
            var expectedCertificateId = new CertificateID(CertificateID.HashSha1, issuerCert, eeCert.SerialNumber);
            if (!expectedCertificateId.SerialNumber.Equals(certificateId.SerialNumber))
            {
                return false;
            }

            if (!Arrays.AreEqual(expectedCertificateId.GetIssuerNameHash(), certificateId.GetIssuerNameHash()))
            {
                return false;
            }
            return true;
        }
    }
}

/*
 * Builds OCSP responses with BouncyCastle. GetCertificateIDs parses a DER-encoded OCSP request
 * into the certificate IDs it asks about. Generate turns per-certificate check results into a
 * signed response with status successful. No private key is passed in: the signature comes from a
 * caller-supplied delegate wrapped in Asn1TelneLiaSignatureFactory, and the signer certificate
 * supplies the responder key and the embedded certificate.
 */
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace TelneLia.Service.PKI.OCSP
{
    public class OCSPGenerator
    {
        /// <summary>
        /// Returns one CertificateID per request entry, in request order. Any parse failure yields
        /// null rather than an empty list, so callers must check for null.
        /// </summary>
        public static List<CertificateID> GetCertificateIDs(byte[] ocspRequest)
        {
            try
            {
                OcspReq req = new OcspReq(ocspRequest);
                List<CertificateID> ids = new List<CertificateID>();
                foreach (Req request in req.GetRequestList())
                {
                    ids.Add(request.GetCertID());
                }
                return ids;
            }
            catch
            {
                return null;
            }
        }

        public static OcspResp Generate(List<BusinessOCSPCheckResult> queryResult, X509Certificate signer,
            object[] parameters, Func<object[], byte[], string, byte[]> signDelegate)
        {
            try
            {
                // The responder ID is built from the signer's public key, not from its name.
                BasicOcspRespGenerator basicOcspRespGenerator = new BasicOcspRespGenerator(signer.GetPublicKey());
                foreach (BusinessOCSPCheckResult response in queryResult)
                {
                    // Null means no single-response extensions. The status object is passed
                    // through unchanged, and in BouncyCastle a null status encodes as good.
                    basicOcspRespGenerator.AddResponse(response.certificateID, response.status, response.ThisUpdate, response.NextUpdate, null);
                }
                // The algorithm name follows the signer's key type, and the delegate must produce
                // a signature of that kind.
                string signTypeOid = CertificateUtil.IsSM2(signer) ? "SM3WITHSM2" : "SHA256WithRSAEncryption";
                BasicOcspResp basicOcspResp = basicOcspRespGenerator.Generate(
                    new Asn1TelneLiaSignatureFactory(signTypeOid, signDelegate, parameters, null),
                    new X509Certificate[] { signer }, DateTime.Now);
                OCSPRespGenerator ocspRespGenerator = new OCSPRespGenerator();
                return ocspRespGenerator.Generate(OCSPRespGenerator.Successful, basicOcspResp);
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by the sign delegate, becomes a response with
                // status internalError and no body, so callers receive a response object instead
                // of an exception.
                return new OcspResp(new OcspResponse(new OcspResponseStatus(OcspResponseStatus.InternalError), null));
            }
        }
    }
}

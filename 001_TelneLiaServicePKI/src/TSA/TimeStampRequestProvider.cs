/*
 * Builds RFC 3161 timestamp requests over a 32-byte message digest. Request also posts the request
 * to a timestamp server and returns the re-encoded reply. The four-argument constructor stores the
 * digest, digest algorithm OID, certificate-request flag and server URL used by Request and
 * GenerateRequest. GetRequest takes its values as arguments instead. Every request carries a nonce
 * derived from the current time and tick count.
 */
using System;
using System.Linq;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1;
using System.IO;

namespace TelneLia.Service.PKI.TSA
{
    public class TimeStampRequestProvider
    {
        /// <summary>
        /// Must be exactly 32 bytes, for example a SHA-256 or SM3 digest, or every build method
        /// throws.
        /// </summary>
        private byte[] messageImprint;
        /// <summary>
        /// Algorithm OID string given to the request generator. It must name the algorithm that
        /// produced messageImprint.
        /// </summary>
        private string alg;
        private string tsaUrl;
        private bool isNeedCertificateChain;
        /// <summary>
        /// Leaves every field unset. Request and GenerateRequest then fail on messageImprint, so
        /// with this constructor only GetRequest is usable.
        /// </summary>
        public TimeStampRequestProvider()
        {
        }
        public TimeStampRequestProvider(byte[] messageImprint, string alg, bool isNeedCertificateChain, string tsaUrl)
        {
            this.messageImprint = messageImprint;
            this.alg = alg;
            this.tsaUrl = tsaUrl;
            this.isNeedCertificateChain = isNeedCertificateChain;
        }

        public byte[] Request()
        {
            try
            {
                // 32 is the only length accepted, so a 20-byte digest is rejected here before any
                // network traffic.
                if (messageImprint.Length != 32)
                {
                    throw new Exception("The length of parameter(alg) is error.");
                }
                TimeStampRequestGenerator requestGenerator = new TimeStampRequestGenerator();
                // When true, the server is asked to include its signing certificate in the token.
                requestGenerator.SetCertReq(isNeedCertificateChain);
                // Nonce is clock ticks plus milliseconds since system start. It is sent inside the
                // request so a response can later be matched to it.
                BigInteger nonce = BigInteger.ValueOf(DateTime.Now.Ticks + Environment.TickCount);
                byte[] requestBytes = requestGenerator.Generate(alg, messageImprint, nonce).GetEncoded();

                // Sends a POST with the timestamp-query content type, no credentials and a 60,000
                // ms timeout. A non-200 reply comes back as null.
                var responseStream = WebRequster.Post(tsaUrl, requestBytes,
                        WebRequster.TIMESTAMP_REQUEST, "", "", 60000);
                if (responseStream == null)
                {
                    return null;
                }
                // Copies the whole HTTP body into memory in 1 KB chunks before parsing.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, bytesRead);
                    }
                    // Parsing throws on bytes that are not a timestamp response. The caller
                    // therefore gets a parsed and re-encoded response, null, or an exception.
                    TimeStampResponse timeStampResponse =
                    new TimeStampResponse(memoryStream.ToArray());
                    return timeStampResponse.GetEncoded();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the same request as Request without sending it, so the caller can post the
        /// encoded bytes itself.
        /// </summary>
        public byte[] GenerateRequest()
        {
            try
            {
                if (messageImprint.Length != 32)
                {
                    throw new Exception("The length of parameter(alg) is error.");
                }
                TimeStampRequestGenerator requestGenerator = new TimeStampRequestGenerator();
                requestGenerator.SetCertReq(isNeedCertificateChain);
                BigInteger nonce = BigInteger.ValueOf(DateTime.Now.Ticks + Environment.TickCount);
                return requestGenerator.Generate(alg, messageImprint, nonce).GetEncoded();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The parameters shadow the fields of the same names, so the constructor values play no
        /// part here.
        /// </summary>
        public byte[] GetRequest(byte[] messageImprint, bool isNeedCertificateChain, string alg)
        {
            try
            {
                if (messageImprint.Length != 32)
                {
                    throw new Exception("The length of parameter(alg) is error.");
                }
                TimeStampRequestGenerator requestGenerator = new TimeStampRequestGenerator();
                requestGenerator.SetCertReq(isNeedCertificateChain);
                BigInteger nonce = BigInteger.ValueOf(DateTime.Now.Ticks + Environment.TickCount);
                return requestGenerator.Generate(alg, messageImprint, nonce).GetEncoded();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

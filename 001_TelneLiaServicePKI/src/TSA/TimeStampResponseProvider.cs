/*
 * Acts as a timestamp authority. It parses an RFC 3161 request, signs a token over the request's
 * digest with a held key and certificate, and returns the encoded response. The key and
 * certificates come either from PKCS#12 bytes or directly as key, certificate and store. Rfc3161
 * records the generation time, serial, imprint and outcome into Information, which callers read
 * after the call. A non-empty externalMessage makes Rfc3161 return a rejection carrying that text
 * instead of a token.
 */
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using System;
using System.Collections.Generic;
using System.IO;

namespace TelneLia.Service.PKI.TSA
{
    public class TimeStampResponseProvider
    {

        /// <summary>
        /// 生成时间戳的信息
        /// </summary>
        public TimeStampOutInformation Information { get; set; } = new TimeStampOutInformation();
        /// <summary>
        /// DER-encoded request, parsed again on every Rfc3161 call.
        /// </summary>
        private byte[] request;
        /// <summary>
        /// Certificates embedded in every issued token.
        /// </summary>
        private IX509Store store;
        private AsymmetricKeyParameter key;
        private X509Certificate certificate;
        /// <summary>
        /// When non-empty, forces a rejection response carrying this text.
        /// </summary>
        private string externalMessage;

        /// <summary>
        /// timestammp 
        /// </summary>
        /// <param name="request">rfc 3161 请求包</param>
        /// <param name="pfx">pfx文件字节数组</param>
        /// <param name="pwd">密码</param>
        /// <param name="externalMessage">人为控制返回的错误信息</param>
        public TimeStampResponseProvider(byte[] request, byte[] pfx, string pwd, string externalMessage)
        {
            try
            {
                this.request = request;
                this.externalMessage = externalMessage;
                List<X509Certificate> cas = null;
                // cas[0] becomes the signing certificate and the whole list becomes the embedded
                // store. Any failure, including a wrong password, surfaces as the same format
                // exception.
                if (PKIHelper.GetKeyPairFromP12(pfx, pwd, ref key, ref cas))
                {
                    certificate = cas[0];
                    store = X509StoreFactory.Create("Certificate/Collection",
                                    new X509CollectionStoreParameters(cas));
                }
                else
                {
                    throw new Exception();
                }
            }
            catch
            {
                throw new Exception("The formart of timestamp request data is error.");
            }
        }

        /// <summary>
        /// timestammp 
        /// </summary>
        /// <param name="request">rfc 3161 请求包</param>
        /// <param name="store">签名证书链</param>
        /// <param name="key">签名私钥</param>
        /// <param name="certificate">签名证书</param>
        /// <param name="externalMessage">人为控制返回的错误信息</param>
        public TimeStampResponseProvider(byte[] request, IX509Store store, AsymmetricKeyParameter key, X509Certificate certificate, string externalMessage = "")
        {
            try
            {
                this.request = request;
                this.store = store;
                this.key = key;
                this.certificate = certificate;
                this.externalMessage = externalMessage;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 生成时间戳
        /// </summary>
        public byte[] Rfc3161()
        {
            //返回时间戳的时间
            DateTime utcNow = DateTime.UtcNow;
            Information.GenTime = utcNow;
            //生成时间戳
            byte[] serialBytes = new byte[16];
            // Serial is 128 random bits. The sign argument 1 keeps it non-negative, so a first
            // byte of 0xFF still gives a positive number.
            new SecureRandom().NextBytes(serialBytes);

            BigInteger serialNumber = new BigInteger(1, serialBytes);
            // ToByteArray adds a leading zero byte when the top bit is set, so the stored hex is
            // 32 or 34 characters long.
            Information.ResponseSerialNumber = Hex.ToHexString(serialNumber.ToByteArray());

            TimeStampRequest timeStampRequest = new TimeStampRequest(request);
            Information.MessageImprint = timeStampRequest.GetMessageImprintDigest();
            // The token's policy OID is chosen by the signing certificate's key type.
            string oid = CertificateUtil.IsSM2(certificate) ? "1.2.156.150775.3.4.3" : "1.3.6.1.4.1.50775.3.4.3";
            // The signer digest OID is taken from the request's imprint algorithm, so a SHA-256
            // imprint gets a SHA-256 signer digest.
            TimeStampTokenGenerator tokenGenerator = new TimeStampTokenGenerator(key, certificate, timeStampRequest.MessageImprintAlgOid, oid);
            // Declared accuracy is 1 s, 500 ms and 100 µs together.
            tokenGenerator.SetAccuracySeconds(1);
            tokenGenerator.SetAccuracyMillis(500);
            tokenGenerator.SetAccuracyMicros(100);
            tokenGenerator.SetCertificates(store);

            // The request's imprint algorithm is checked against TspAlgorithms.Allowed when
            // Generate runs.
            TimeStampResponseGenerator tokenResponseGenerator = new TimeStampResponseGenerator(tokenGenerator, TspAlgorithms.Allowed);
            // When set, no token is produced. The response has status rejection with failure info
            // notAuthorized, and the request's nonce plays no part.
            if (!string.IsNullOrEmpty(externalMessage))
            {
                var failResponse = tokenResponseGenerator.GenerateFailResponse(
                PkiStatus.Rejection, PkiFailureInfo.NotAuthorized, externalMessage);

                Information.IsSucess = false;

                return failResponse.GetEncoded();
            }

            var response = tokenResponseGenerator.Generate(timeStampRequest, serialNumber, utcNow);
            // Checks the response against the request (nonce, imprint, certificate request) and
            // throws on a mismatch, so a mismatching response is never returned.
            response.Validate(timeStampRequest);
            // True only when a token was issued, so a rejection from Generate leaves it false.
            Information.IsSucess = response.TimeStampToken != null;

            return response.GetEncoded();
        }
    }
}

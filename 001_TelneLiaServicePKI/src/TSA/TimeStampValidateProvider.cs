/*
 * Checks timestamp tokens and responses. The ValidateTimestampToken overloads verify a token's
 * signature and report its generation time plus the certificate used, either a caller-supplied one
 * or the signer certificate embedded in the token. The byte[] overload parses a response first,
 * and the DateTime? overload wraps the DateTime one. BussinessValidateTimestampToken checks a
 * response step by step against an expected digest or the original request and a caller-held
 * verifier store. It reports the first failing step as a numeric status. The validation methods
 * catch their own exceptions and report failure through the return value.
 */
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using System;
using System.IO;

namespace TelneLia.Service.PKI.TSA
{
    public class TimeStampValidateProvider
    {

        /// <param name="tsaCert">如果传空，则表示使用时间戳中的签名证书。这是一个引用</param>
        public static bool ValidateTimestampToken(byte[] response, out DateTime time, ref X509Certificate tsaCert)
        {
            time = DateTime.MinValue;
            try
            {
                return ValidateTimestampToken(new TimeStampResponse(response).TimeStampToken, out time, ref tsaCert);
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        public static bool ValidateTimestampToken(TimeStampToken tst, out DateTime time, ref X509Certificate tsaCert)
        {
            time = DateTime.MinValue;
            try
            {
                if (tst == null)
                {
                    return false;
                }

                //获取时间戳的证书，包含签名证书
                var signerCerts = tst.GetCertificates("Collection").GetMatches(tst.SignerID);
                X509Certificate cert = null;
                foreach (X509Certificate signerCert in signerCerts)
                {
                    if (signerCert != null)
                    {
                        cert = signerCert;
                        break;
                    }
                }

                // A caller-supplied certificate overrides any embedded one, so the token is
                // verified against it even when the token carries its own.
                if (tsaCert != null)
                {
                    cert = tsaCert;
                }

                // With no embedded match and no supplied certificate there is nothing to verify
                // against.
                if (cert == null && tsaCert == null)
                {
                    return false;
                }
                //验证数据完整性
                tst.Validate(cert);
                // The token's GenTime is converted to local time before it is returned.
                time = tst.TimeStampInfo.GenTime.ToLocalTime();
                // On success the ref argument holds the certificate actually used, so the caller
                // learns the embedded signer.
                tsaCert = cert;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }


        /// <summary>
        /// On failure time holds DateTime.MinValue, not null, so a null check cannot detect
        /// failure.
        /// </summary>
        public static bool ValidateTimestampToken(TimeStampToken tsr, out DateTime? time, ref X509Certificate tsaCert)
        {
            time = DateTime.MinValue;
            if (ValidateTimestampToken(tsr, out DateTime genTime, ref tsaCert))
            {
                time = genTime;
                return true;
            }

            return false;
        }


        /// <summary>
        /// 业务系统验证时间戳的正确性
        /// 验证步骤：
        /// 1、比对签名数据的hash是否和时间戳中的哈希值一致
        /// 2、比对报文和时间戳响应包中的nonce值
        /// 3、使用业务系统自己集成的可验证时间戳手续的证书链验证时间戳的签名数据
        /// </summary>
        public static bool BussinessValidateTimestampToken(string hash, byte[] request, byte[] response, IX509Store verifyers, out int status)
        {
            // Status values set here: 0 success, 1 unexpected exception, 3 imprint neither 20 nor
            // 32 bytes, 4 request, response or token unreadable, 5 imprint mismatch, 6 signature
            // or request match failed, 7 no verifier certificate.
            try
            {
                byte[] imprint = null;
                TimeStampRequest timeStampRequest = null;
                // A non-empty hex hash takes precedence, and then the request is never parsed, so
                // the nonce check at the end is skipped. Hex that decodes to no bytes leaves
                // imprint null, which ends in status 1.
                if (!string.IsNullOrEmpty(hash))
                {
                    using (var ms = new MemoryStream())
                    {
                        if (new HexEncoder().DecodeString(hash, ms) > 0)
                        {
                            imprint = ms.ToArray();
                        }
                    }

                }
                else
                {
                    try
                    {
                        timeStampRequest = new TimeStampRequest(request);
                        imprint = timeStampRequest.GetMessageImprintDigest();
                    }
                    catch
                    {
                        status = 4;
                        return false;
                    }
                }

                TimeStampResponse timeStampResponse = null;
                try
                {
                    timeStampResponse = new TimeStampResponse(response);
                }
                catch
                {
                    status = 4;
                    return false;

                }

                TimeStampToken token = timeStampResponse.TimeStampToken;

                if (token == null)
                {
                    status = 4;
                    return false;
                }
                //2 验证哈希值的长度和响应包请求包中的哈希值是否一致
                if (imprint.Length != 20 && imprint.Length != 32)
                {
                    status = 3;
                    return false;
                }

                // Compares the expected digest with the digest the token actually signed.
                if (!BytesEqual(imprint, token.TimeStampInfo.GetMessageImprintDigest()))
                {
                    status = 5;
                    return false;
                }

                //3 验证证书
                if (verifyers == null)
                {
                    status = 7;
                    return false;
                }

                var signerCerts = verifyers.GetMatches(token.SignerID);
                X509Certificate certificate = null;
                foreach (X509Certificate signerCert in signerCerts)
                {
                    if (signerCert != null)
                    {
                        certificate = signerCert;
                        break;
                    }
                }
                if (certificate == null)
                {
                    status = 7;
                    return false;
                }
                try
                {
                    if (timeStampRequest != null)
                    {
                        // Runs only when the request was parsed. It checks the response's nonce,
                        // imprint and certificate inclusion against that request.
                        timeStampResponse.Validate(timeStampRequest);
                    }
                    token.Validate(certificate);
                }
                catch
                {
                    status = 6;
                    return false;
                }

                status = 0;
                return true;
            }
            catch (Exception ex)
            {
                status = 1;
                return false;
            }
        }

        /// <summary>
        /// Returns true only for two arrays of equal length and equal bytes. Two nulls compare as
        /// unequal.
        /// </summary>
        public static bool BytesEqual(byte[] a, byte[] b)
        {
            if (a == null && b == null)
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}

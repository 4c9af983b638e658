/*
 * Obtains RFC 3161 time-stamp tokens and reads trusted times back out of them, using BouncyCastle.
 * GenerateTimeStampToken wraps the caller's bytes, used as a SHA-256 digest, into a request with a
 * random nonce. It posts the request to the given TSA address and returns the validated token's
 * encoding, or null on any failure. GetTimeFromTimestampToken parses a token and finds the
 * signer's certificate by serial number through GetVerifyCertificate. It returns the generation
 * time only when the signature verifies. GetVerifyCertificate checks two embedded certificates,
 * then a process-wide cache, then downloads from TsaCertificateBaseUrl, and keeps downloads that
 * chain to a trusted root.
 */
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Math;
using System;
using TelneLia.Service.PKI;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace TelneLia.Bussiness.TSA
{
    public class TimeStampHelper
    {
        /// <summary>
        /// Base address that unknown TSA signing certificates are downloaded from.
        /// </summary>
        public static string TsaCertificateBaseUrl { get; set; } = "http://tsa.timestamp-authority.example/cer/";

        /// <summary>
        /// Downloaded TSA certificates keyed by their full download URL, shared by all callers for
        /// the life of the process; the code here only adds entries and never removes them.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, X509Certificate> TsaCertificateCache = new System.Collections.Concurrent.ConcurrentDictionary<string, X509Certificate>();

        /// <summary>
        /// First of two embedded signer certificates, parsed once when the class is first used; a
        /// token whose signer serial matches it needs no download.
        /// </summary>
        static X509Certificate rsaCertificate = (X509Certificate)PKIHelper.PemReader("-----BEGIN CERTIFICATE-----\r\nMIIEjzCCA3egAwIBAgIQR88yUNWHl9dio3xNIJ+44TANBgkqhkiG9w0BAQsFADBT\r\nMQswCQYDVQQGEwJDTjEjMCEGA1UECgwaTWVTaW5jZSBUZWNobm9sb2d5IExpbWl0\r\nZWQxHzAdBgNVBAMMFk1lU2luY2UgVFNBIFNpZ25pbmcgQ0EwHhcNMTgwNTE1MDUy\r\nODM4WhcNMjYwNTE1MDUyODM4WjBZMQswCQYDVQQGEwJDTjEjMCEGA1UECgwaTWVT\r\naW5jZSBUZWNobm9sb2d5IExpbWl0ZWQxJTAjBgNVBAMMHE1lU2luY2UgVGltZSBT\r\ndGFtcGluZyBTaWduZXIwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDH\r\nSEWwoUkfccZXY5aZMB3/UYsjrGqNiDLhHlf259fMoQ+ue3lisdPcSuGNHfulxhxx\r\nEOqkssTyrR6kATKDLUX/q+F6VApNalNUpqD62BV7J1but4usFMrHeMkFQtjpA3zN\r\nQAnOeUG8xYvUBstDigYv0YF5wINsV82xcOIjHdXnf1b09LaAk3hV8FkkoFr539sz\r\nBUbDqXszhj9UBa+OWmky3J7DVpflfnkJ2sstmK8zJVc29K9sFerp4CvzCEoaCSYB\r\n2S3FFXkkLEjQj5mnh8pfjq6FmRENnr5SIBLw8dUttEamRUd8i+xiBxUK+RyEpOMo\r\nlSC/rG6JL3HaecsjIYLBAgMBAAGjggFXMIIBUzAOBgNVHQ8BAf8EBAMCB4AwFgYD\r\nVR0lAQH/BAwwCgYIKwYBBQUHAwgwCQYDVR0TBAIwADAdBgNVHQ4EFgQU0zbNcT8N\r\nw/BihCMwFkdZxX/nGJ4wHwYDVR0jBBgwFoAUT7+A/7/M8T6kyim/Q6RvEzebZJ4w\r\nYgYIKwYBBQUHAQEEVjBUMCMGCCsGAQUFBzABhhdodHRwOi8vb2NzcC5tZXNpbmNl\r\nLmNvbTAtBggrBgEFBQcwAoYhaHR0cDovL2FpYS5tZXNpbmNlLmNvbS9tcy10c2Eu\r\nY2VyMDIGA1UdHwQrMCkwJ6AloCOGIWh0dHA6Ly9jcmwubWVzaW5jZS5jb20vbXMt\r\ndHNhLmNybDBGBgNVHSAEPzA9MDsGCysGAQQBg4xXAwQDMCwwKgYIKwYBBQUHAgEW\r\nHmh0dHA6Ly93d3cubWVzaW5jZS5jb20vcG9saWN5LzANBgkqhkiG9w0BAQsFAAOC\r\nAQEANSh85+Oc+RBC1WY5Te4kNgRlQDYivdtIuJkaFqgbbS0khav9GCVBC4gGgAxS\r\nEORZwqbb0mXoW7AUgR7LhsEVT5ZMpFJJh36XTrfMTnjnhoyDBQQLqCGA0Oy9OPjQ\r\nH7+aGeSTVp7/AzjbX5bHOBO893ym3lpWYg2zuDkXfZ6dvblqVDpjSHDfN9bI9oHn\r\n7KVg0jIAeuKGTde9DkNOLzly0ZoZWNqQjcCeebxUbbqty5+wjU5qaYk/a57R+iCP\r\nLEzEvjmLF11cQjRXfUFeoeGTn5eoS0wt5OyfcUZYy5L+e6W72zEUinVr6UjN+cr1\r\nFPdUEoCLBwYmsAiLnualdI1WTg==\r\n-----END CERTIFICATE-----");
        /// <summary>
        /// Second embedded signer certificate, matched the same way before any cache lookup or
        /// download.
        /// </summary>
        static X509Certificate sm2Certificate = (X509Certificate)PKIHelper.PemReader("-----BEGIN CERTIFICATE-----\r\nMIIDDzCCAregAwIBAgIRAI10U5if1+yQ+4Jjz3DijxIwCgYIKoEcz1UBg3UwVzEL\r\nMAkGA1UEBhMCQ04xIzAhBgNVBAoMGk1lU2luY2UgVGVjaG5vbG9neSBMaW1pdGVk\r\nMSMwIQYDVQQDDBpNZVNpbmNlIFRTQSBTaWduaW5nIENBIFNNMjAeFw0xOTA0MDgw\r\nNjE4MThaFw0zMDA0MDgwNjE4MThaMFwxCzAJBgNVBAYTAkNOMSMwIQYDVQQKDBpN\r\nZVNpbmNlIFRlY2hub2xvZ3kgTGltaXRlZDEoMCYGA1UEAwwfTWVTaW5jZSBTTTIg\r\nVGltZXN0YW1waW5nIFNpZ25lcjBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABBRW\r\nn6PjRUbqTwSHUYJllRf3Hx6MtmTC7W5HmMAFVO68VNpB9VFaPMhgo7wK0dNB/CoB\r\nIh72m0C8i7s3fKuQRLmjggFdMIIBWTAfBgNVHSMEGDAWgBSoOM7iq1XglVuoNv+N\r\nHAF2PWpjJTAdBgNVHQ4EFgQUwl6Kgzu7F/t6EnJPvIH3kbhkL+owNgYDVR0fBC8w\r\nLTAroCmgJ4YlaHR0cDovL2NybC5tZXNpbmNlLmNvbS9tcy1zbTItdHNhLmNybDBm\r\nBggrBgEFBQcBAQRaMFgwIwYIKwYBBQUHMAGGF2h0dHA6Ly9vY3NwLm1lc2luY2Uu\r\nY29tMDEGCCsGAQUFBzAChiVodHRwOi8vYWlhLm1lc2luY2UuY29tL21zLXNtMi10\r\nc2EuY2VyMEQGA1UdIAQ9MDswOQYJKoEciZgqCAQDMCwwKgYIKwYBBQUHAgEWHmh0\r\ndHA6Ly93d3cubWVzaW5jZS5jb20vcG9saWN5LzAMBgNVHRMBAf8EAjAAMA4GA1Ud\r\nDwEB/wQEAwIHgDATBgNVHSUEDDAKBggrBgEFBQcDCDAKBggqgRzPVQGDdQNGADBD\r\nAh840OzvCqhwD2Pg0Gnu+8PA05zJZN9fm6zl2NB6+sjwAiBcwflobS0w4E0Vhe7T\r\nuSJz+5nrV2c63mU0978rBHQeMQ==\r\n-----END CERTIFICATE-----");

        public static byte[] GenerateTimeStampToken(byte[] requestByte, string tasUrl)
        {
            byte[] timeStampToken = null;

            try
            {
                var tsqGenerator = new TimeStampRequestGenerator();
                // The TSA is asked not to embed its certificate, so verification later has to find
                // the signer certificate by serial number.
                tsqGenerator.SetCertReq(false);

                //
                // nonce is optional
                // 用来对比来的结果是不是对应得上当前的请求的结果
                //
                BigInteger nonce = new BigInteger(64, new SecureRandom());
                // The second argument becomes the message imprint as given, so requestByte must
                // already be a SHA-256 digest of 32 bytes.
                var timeStampRequest = tsqGenerator.Generate(TspAlgorithms.Sha256, requestByte, nonce);

                // The parameter is reused to hold the DER-encoded request that gets sent; the
                // caller's digest is not needed after this.
                requestByte = timeStampRequest.GetEncoded();

                var responseStream = WebRequster.Post(tasUrl, requestByte, WebRequster.TIMESTAMP_REQUEST, "", "", 5000);
                // No response from the post yields null, the same result as any other failure.
                if (responseStream == null)
                {
                    return null;
                }

                System.IO.MemoryStream responseBytes = new System.IO.MemoryStream();
                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                // Copies the whole response in 1024-byte chunks until Read returns 0.
                while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    responseBytes.Write(buffer, 0, bytesRead);
                }

                var timeStampResp = new TimeStampResponse(responseBytes.ToArray());
                // Throws when the response does not answer this request; any exception here or on
                // the next line ends in the catch, which returns null.
                timeStampResp.Validate(timeStampRequest);


                timeStampToken = timeStampResp.TimeStampToken.GetEncoded();

            }
            catch (Exception ex)
            {
                
                return null;
            }
            return timeStampToken;
        }


        /// <summary>
        /// Returns true only when the signer certificate is found and the signature verifies; on
        /// every false return, time stays DateTime.MinValue and tsaCert stays null.
        /// </summary>
        public static bool GetTimeFromTimestampToken(byte[] timeStampToken, out DateTime? time, out X509Certificate tsaCert)
        {
            time = DateTime.MinValue;
            tsaCert = null;
            try
            {
                var cms = new CmsSignedData(timeStampToken);
                var tst = new TimeStampToken(cms);
                // The serial is turned into lowercase hex of its two's-complement bytes, so serial
                // 255 gives bytes 00 FF and the key "00ff".
                X509Certificate signerCert = GetVerifyCertificate(Hex.ToHexString(tst.SignerID.SerialNumber.ToByteArray()));
                if (signerCert == null)
                {
                    return false;
                }
                else
                {
                    // The signature is checked against the looked-up certificate, not against any
                    // certificate carried inside the token.
                    if (Signer.VerifyPKCS7Signature(cms, signerCert))
                    {
                        // GenTime is converted to this machine's local time zone before it is
                        // returned.
                        time = tst.TimeStampInfo.GenTime.ToLocalTime();
                        tsaCert = signerCert;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Resolves a lowercase hex serial, made the same way as in GetTimeFromTimestampToken, to a
        /// certificate. Returns null when there is no match, the download fails, the certificate
        /// does not chain, or anything throws.
        /// </summary>
        private static X509Certificate GetVerifyCertificate(string signerSerialNumber)
        {
            try
            {


                // Both sides use the same BigInteger-to-hex conversion, so any leading sign byte
                // appears on both and the strings compare equal.
                if (Hex.ToHexString(rsaCertificate.SerialNumber.ToByteArray()) == signerSerialNumber)
                {
                    return rsaCertificate;
                }

                if (Hex.ToHexString(sm2Certificate.SerialNumber.ToByteArray()) == signerSerialNumber)
                {
                    return sm2Certificate;
                }

                // Example: serial hex "00ff" becomes TsaCertificateBaseUrl followed by "00FF.cer".
                var url = TsaCertificateBaseUrl + signerSerialNumber.ToUpperInvariant() + ".cer";

                // A cache hit skips both the download and the chain check, because only
                // certificates that passed that check are stored.
                if (TsaCertificateCache.ContainsKey(url))
                {
                    return TsaCertificateCache[url];
                }

                var certByte = WebRequster.Get(url,"","",3000);

                if (certByte == null)
                {
                    return null;
                }

                var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certByte);

                // A downloaded certificate is taken only when it chains to a root this machine trusts.
                using (var chain = new System.Security.Cryptography.X509Certificates.X509Chain())
                {
                    // Revocation is not checked, so a chain is accepted without consulting CRLs or
                    // OCSP.
                    chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                    // The BouncyCastle certificate is re-encoded to DER and loaded as a .NET
                    // certificate so the platform chain engine can evaluate it.
                    if (!chain.Build(System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(cert.GetEncoded())))
                    {
                        return null;
                    }
                }

                // Two concurrent lookups may both download; TryAdd keeps whichever entry lands
                // first, and each caller still returns its own parsed copy.
                if (!TsaCertificateCache.ContainsKey(url))
                {
                    TsaCertificateCache.TryAdd(url, cert);
                }
                return cert;
            }
            catch
            {
                return null;
            }
        }
    }
}

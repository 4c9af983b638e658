/*
 * Runs the timestamp client, responder and validators against each other. The static Signer and
 * TsaPfx share one TSA key and certificate, issued by the test CA, across all tests. Each test
 * instance starts its own LocalResponder on a fresh loopback port and disposes it afterwards.
 * Requests come from TimeStampRequestProvider for a SHA-256 digest and are answered either by that
 * responder over HTTP or by TimeStampResponseProvider in process. TimeStampValidateProvider,
 * TimeStampHelper or BouncyCastle's TimeStampResponse then check them. Throwaway HttpListeners
 * stand in as a certificate server and capture request headers.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LocalResponders;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using TelneLia.Bussiness.TSA;
using TelneLia.Service.PKI.TSA;
using Xunit;

namespace TelneLia.Service.PKI.Tests
{
    public class TimeStampTests : IDisposable
    {
        /// <summary>
        /// The id-sha256 object identifier, passed as the request's hash algorithm; the digest must
        /// have SHA-256's 32 bytes to match it.
        /// </summary>
        private const string Sha256 = "2.16.840.1.101.3.4.2.1";
        private static readonly (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key, X509Certificate cert) Signer = Pki.TsaSigner();
        /// <summary>
        /// The key goes first, then the chain: TSA certificate, then CA, under the password pass
        /// that every test uses.
        /// </summary>
        private static readonly byte[] TsaPfx = Pki.Pfx(Signer.key.Private, Signer.cert, Pki.Ca);
        /// <summary>
        /// An instance field, so each test gets a responder of its own, which Dispose stops.
        /// </summary>
        private readonly LocalResponder tsa = LocalResponder.Tsa(TsaPfx, "pass", Pki.FreePort());
        private readonly byte[] digest = SHA256.HashData("document"u8);

        public void Dispose() => tsa.Dispose();

        /// <summary>
        /// A collection store used as the set of certificates a response may be verified against.
        /// </summary>
        private static IX509Store Store(params X509Certificate[] certs) =>
            X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(certs));

        [Fact]
        public void ClientGetsAResponseThatValidates()
        {
            // The true flag asks for the signer certificate inside the token; the certless request
            // below passes false.
            byte[] response = new TimeStampRequestProvider(digest, Sha256, true, tsa.Url).Request();

            X509Certificate tsaCert = null;
            // tsaCert goes in null and comes back as the certificate taken from the token; the
            // returned time is compared with local time.
            Assert.True(TimeStampValidateProvider.ValidateTimestampToken(response, out DateTime time, ref tsaCert));
            Assert.Equal(Signer.cert, tsaCert);
            Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(digest, new TimeStampResponse(response).TimeStampToken.TimeStampInfo.GetMessageImprintDigest());
            // A TSA certificate passed in is the one the token must be signed with.
            X509Certificate stranger = Pki.TsaSigner().cert;
            Assert.False(TimeStampValidateProvider.ValidateTimestampToken(response, out DateTime _, ref stranger));

            // A token without certificates validates with the TSA certificate passed in, and not without it.
            byte[] certless = new TimeStampRequestProvider(digest, Sha256, false, tsa.Url).Request();
            X509Certificate passed = Signer.cert, none = null;
            Assert.True(TimeStampValidateProvider.ValidateTimestampToken(certless, out DateTime _, ref passed));
            Assert.False(TimeStampValidateProvider.ValidateTimestampToken(certless, out DateTime _, ref none));
            Assert.False(TimeStampValidateProvider.ValidateTimestampToken(new byte[] { 1 }, out DateTime _, ref none));
            Assert.False(TimeStampValidateProvider.ValidateTimestampToken((TimeStampToken)null, out DateTime? noTime, ref none));
            // A 20-byte digest under the SHA-256 OID throws, and Assert.Throws requires exactly
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => new TimeStampRequestProvider(new byte[20], Sha256, true, tsa.Url).Request());
        }

        [Fact]
        public void HelperTokenCarriesItsTimeAndSigner()
        {
            byte[] token = TimeStampHelper.GenerateTimeStampToken(digest, tsa.Url);
            Assert.NotNull(token);
            // An address with no TSA behind it gives null instead of throwing.
            Assert.Null(TimeStampHelper.GenerateTimeStampToken(digest, "http://127.0.0.1:1/"));

            // The TSA certificate is unknown to the helper, so it is fetched from the configured address.
            string serial = Hex.ToHexString(Signer.cert.SerialNumber.ToByteArray()).ToUpperInvariant();
            using var certificates = new HttpListener();
            string baseUrl = $"http://127.0.0.1:{Pki.FreePort()}/cer/";
            certificates.Prefixes.Add(baseUrl);
            certificates.Start();
            Task.Run(async () =>
            {
                while (certificates.IsListening)
                {
                    var context = await certificates.GetContextAsync();
                    byte[] body = context.Request.Url.AbsolutePath == $"/cer/{serial}.cer" ? Signer.cert.GetEncoded() : new byte[0];
                    context.Response.StatusCode = body.Length > 0 ? 200 : 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // This is a static setting, so the address stays in place after this test ends.
            TimeStampHelper.TsaCertificateBaseUrl = baseUrl;

            // The downloaded certificate is taken only once it chains to a root this machine trusts.
            Assert.False(TimeStampHelper.GetTimeFromTimestampToken(token, out _, out _));
            using var roots = new System.Security.Cryptography.X509Certificates.X509Store(
                System.Security.Cryptography.X509Certificates.StoreName.Root, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            // The CA goes into the current user's root store only for the one call that needs it,
            // and finally removes it even when the assertion fails.
            roots.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
            var root = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(Pki.Ca.GetEncoded());
            roots.Add(root);
            DateTime? time;
            X509Certificate tsaCert;
            try
            {
                Assert.True(TimeStampHelper.GetTimeFromTimestampToken(token, out time, out tsaCert));
            }
            finally
            {
                roots.Remove(root);
            }
            Assert.Equal(Signer.cert, tsaCert);
            Assert.InRange(time.Value, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.False(TimeStampHelper.GetTimeFromTimestampToken(new byte[] { 5 }, out _, out _));
        }

        [Fact]
        public void ResponderSignsFromPfxOrKeyAndRejectsWithTheExternalMessage()
        {
            byte[] request = new TimeStampRequestProvider(digest, Sha256, false, null).GenerateRequest();

            // An empty last argument means success; any other text makes the provider reject,
            // using that text as the status string, as the rejecting case shows.
            var fromPfx = new TimeStampResponseProvider(request, TsaPfx, "pass", "");
            var response = new TimeStampResponse(fromPfx.Rfc3161());
            // BouncyCastle's Validate throws when the response does not match the request, so
            // getting past it is the check.
            response.Validate(new TimeStampRequest(request));
            Assert.True(fromPfx.Information.IsSucess);
            Assert.Equal(digest, fromPfx.Information.MessageImprint);

            var fromKey = new TimeStampResponseProvider(request, Store(Signer.cert), Signer.key.Private, Signer.cert);
            new TimeStampResponse(fromKey.Rfc3161()).TimeStampToken.Validate(Signer.cert);

            var rejecting = new TimeStampResponseProvider(request, TsaPfx, "pass", "quota exceeded");
            var rejected = new TimeStampResponse(rejecting.Rfc3161());
            Assert.Equal((int)PkiStatus.Rejection, rejected.Status);
            Assert.Equal("quota exceeded", rejected.GetStatusString());
            Assert.Null(rejected.TimeStampToken);
            Assert.False(rejecting.Information.IsSucess);
            // Both a wrong PFX password and a PFX holding only a certificate and no key throw from
            // the constructor.
            Assert.Throws<Exception>(() => new TimeStampResponseProvider(request, TsaPfx, "wrong", ""));
            var certificateOnly = new Org.BouncyCastle.Pkcs.Pkcs12Store();
            certificateOnly.SetCertificateEntry("tsa", new Org.BouncyCastle.Pkcs.X509CertificateEntry(Signer.cert));
            var pfx = new MemoryStream();
            certificateOnly.Save(pfx, "pass".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
            Assert.Throws<Exception>(() => new TimeStampResponseProvider(request, pfx.ToArray(), "pass", ""));
        }

        [Fact]
        public void BusinessValidationStatusCodes()
        {
            var provider = new TimeStampRequestProvider(digest, Sha256, false, null);
            byte[] request = provider.GenerateRequest();
            byte[] response = new TimeStampResponseProvider(request, TsaPfx, "pass", "").Rfc3161();
            var store = Store(Signer.cert);
            int Status(string hash, byte[] req, byte[] resp, IX509Store verifiers)
            {
                TimeStampValidateProvider.BussinessValidateTimestampToken(hash, req, resp, verifiers, out int status);
                return status;
            }

            Assert.True(TimeStampValidateProvider.BussinessValidateTimestampToken(null, request, response, store, out int ok));
            Assert.Equal(0, ok);
            // Given a hex hash instead of a request, the matching digest gives 0, a 16-byte hash
            // gives 3 and a 32-byte hash of zeros gives 5, so a wrong length and a wrong value are
            // told apart.
            Assert.Equal(0, Status(Hex.ToHexString(digest), null, response, store));
            // Status 4 covers a request or response that does not parse, and also a response the
            // TSA rejected.
            Assert.Equal(4, Status(null, new byte[] { 1 }, response, store));
            Assert.Equal(4, Status(null, request, new byte[] { 1 }, store));
            Assert.Equal(4, Status(null, request, new TimeStampResponseProvider(request, TsaPfx, "pass", "no").Rfc3161(), store));
            Assert.Equal(3, Status(Hex.ToHexString(new byte[16]), null, response, store));
            Assert.Equal(5, Status(Hex.ToHexString(new byte[32]), null, response, store));
            // Status 7 comes when no verifier certificate is given or when only the CA is given,
            // since the CA alone does not verify the token.
            Assert.Equal(7, Status(null, request, response, null));
            Assert.Equal(7, Status(null, request, response, Store(Pki.Ca)));
            // Same digest, another nonce: the response does not answer this request.
            Assert.Equal(6, Status(null, provider.GetRequest(digest, false, Sha256), response, store));
        }

        [Fact]
        public void WebRequsterGetsAndPosts()
        {
            byte[] request = new TimeStampRequestProvider(digest, Sha256, false, null).GenerateRequest();
            using (Stream stream = WebRequster.Post(tsa.Url, request, WebRequster.TIMESTAMP_REQUEST))
            {
                Assert.NotNull(new TimeStampResponse(stream).TimeStampToken);
            }
            // A failed Get yields null, while a Post to a dead port throws a WebException, as the
            // last assert shows.
            Assert.Null(WebRequster.Get("http://127.0.0.1:1/missing.cer", "", "", 1000));

            // The Host header names the port too.
            using var listener = new HttpListener();
            string url = $"http://127.0.0.1:{Pki.FreePort()}/";
            listener.Prefixes.Add(url);
            listener.Start();
            // A one-shot listener that closes the response without a body and hands back the Host
            // header it received.
            var host = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.Close();
                return context.Request.Headers["Host"];
            });
            // The conditional Dispose allows for a null result; only the captured header is
            // checked.
            WebRequster.Post(url, request, WebRequster.TIMESTAMP_REQUEST)?.Dispose();
            Assert.Equal(new Uri(url).Authority, host.Result);
            Assert.ThrowsAny<WebException>(() => WebRequster.Post("http://127.0.0.1:1/", request, WebRequster.OCSP_REQUEST));
        }
    }
}

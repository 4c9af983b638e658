// Stand-in for the TSA and OCSP servers: a local RFC 3161 TSA and OCSP responder on 127.0.0.1,
// answering through part 001's own TimeStampResponseProvider and OCSPGenerator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TelneLia.Service.PKI;
using TelneLia.Service.PKI.OCSP;
using TelneLia.Service.PKI.TSA;

namespace LocalResponders
{
    public class LocalResponder : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<byte[], byte[]> answer;
        private readonly string contentType;

        private LocalResponder(int port, Func<byte[], byte[]> answer, string contentType)
        {
            this.answer = answer;
            this.contentType = contentType;
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>A TSA signing with the PFX; a non-empty externalMessage rejects every request with it.</summary>
        public static LocalResponder Tsa(byte[] pfx, string password, int port, string externalMessage = "")
        {
            return new LocalResponder(port, request =>
                new TimeStampResponseProvider(request, pfx, password, externalMessage).Rfc3161(), "application/timestamp-reply");
        }

        /// <summary>An OCSP responder signing with the PFX: revoked for the serials listed, good for the rest.</summary>
        public static LocalResponder Ocsp(byte[] pfx, string password, int port, IEnumerable<BigInteger> revoked)
        {
            AsymmetricKeyParameter key = null;
            List<X509Certificate> certs = null;
            PKIHelper.GetKeyPairFromP12(pfx, password, ref key, ref certs);
            var revokedSerials = revoked.ToList();
            return new LocalResponder(port, request =>
            {
                // A certificate counts as revoked by serial number alone, with no check of the
                // issuer named in the request, and its revocation time is always one day back with
                // reason code 1 (keyCompromise in RFC 5280); a real OCSP responder answers from
                // its CA's records.
                var results = OCSPGenerator.GetCertificateIDs(request).Select(id => new BusinessOCSPCheckResult
                {
                    certificateID = id,
                    status = revokedSerials.Contains(id.SerialNumber) ? new RevokedStatus(DateTime.UtcNow.AddDays(-1), 1) : CertificateStatus.Good,
                    ThisUpdate = DateTime.UtcNow.AddMinutes(-1),
                    NextUpdate = DateTime.UtcNow.AddDays(1)
                }).ToList();
                return OCSPGenerator.Generate(results, certs[0], null, (p, data, alg) =>
                {
                    ISigner signer = SignerUtilities.GetSigner(alg == "SM3WITHSM2" ? "SM3withSM2" : "SHA256withRSA");
                    signer.Init(true, key);
                    signer.BlockUpdate(data, 0, data.Length);
                    return signer.GenerateSignature();
                }).GetEncoded();
            }, "application/ocsp-response");
        }

        private async Task Serve()
        {
            // Every request under the prefix gets the same answer function, whatever its method or
            // path; a failing answer gives status 500 with an empty body.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                try
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    byte[] reply = answer(body.ToArray());
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>tsa &lt;pfx&gt; &lt;password&gt; &lt;port&gt; | ocsp &lt;pfx&gt; &lt;password&gt; &lt;port&gt; [revoked serial (hex)...]</summary>
        public static void Main(string[] args)
        {
            byte[] pfx = File.ReadAllBytes(args[1]);
            int port = int.Parse(args[3]);
            using var responder = args[0] == "ocsp"
                ? Ocsp(pfx, args[2], port, args.Skip(4).Select(s => new BigInteger(s, 16)))
                : Tsa(pfx, args[2], port);
            Console.WriteLine($"{args[0]} listening on {responder.Url}");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}

using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace TelneLia.Core.Helper
{
    /// <summary>
    /// PDF public-key security: a copy encrypted to a certificate, and a copy decrypted with its
    /// private key. Both copies are written beside the source.
    /// </summary>
    public static class EncryptHelper
    {
        /// <summary>The path of a copy that only the certificate's private key opens.</summary>
        public static string EncryptWithCert(string pdfPath, byte[] certBytes)
        {
            var certificate = new X509CertificateParser().ReadCertificate(certBytes)
                ?? throw new ArgumentException("无法读取证书");
            var outPath = OutPath(pdfPath, "encrypted");
            var reader = new PdfReader(pdfPath);
            using (var output = File.Create(outPath))
            {
                var stamper = new PdfStamper(reader, output);
                stamper.SetEncryption(new[] { certificate }, new[] { PdfWriter.AllowPrinting | PdfWriter.AllowCopy },
                    PdfWriter.ENCRYPTION_AES_128);
                stamper.Close();
            }
            reader.Close();
            return outPath;
        }

        /// <summary>The path of a decrypted copy, opened with the PFX's certificate and private key.</summary>
        public static string DecryptWithPfx(string pdfPath, byte[] pfxBytes, string? password)
        {
            var store = new Pkcs12StoreBuilder().Build();
            store.Load(new MemoryStream(pfxBytes), (password ?? "").ToCharArray());
            var alias = store.Aliases.First(store.IsKeyEntry);
            var reader = new PdfReader(pdfPath, store.GetCertificate(alias).Certificate, store.GetKey(alias).Key);
            var outPath = OutPath(pdfPath, "decrypted");
            using (var output = File.Create(outPath))
            {
                var document = new Document();
                var copy = new PdfCopy(document, output);
                document.Open();
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    copy.AddPage(copy.GetImportedPage(reader, i));
                }
                document.Close();
            }
            reader.Close();
            return outPath;
        }

        private static string OutPath(string pdfPath, string which) =>
            Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pdfPath))!, $"{Path.GetFileNameWithoutExtension(pdfPath)}_{which}.pdf");
    }
}

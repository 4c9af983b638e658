/*
 * Builds the inputs the signing tests read from disk and checks their results. NewDir gives a
 * fresh temp folder per call. Pdf makes A4 PDFs with one text per page, Certificate makes
 * self-signed RSA certificates that Pfx or Cer export, and Seal draws a PNG seal.
 * VerifiedSignature asserts that the PDF's single signature verifies and covers the whole file,
 * and it hands back the field rectangle. Images counts a page's image XObjects. Files named by a
 * GUID never clash, but Pfx, Cer and Seal use fixed names, so a second call in the same folder
 * overwrites the first.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SkiaSharp;

namespace PDFSignTool.Tests;

/// <summary>PDFs, certificates and seal images made for the tests, in a folder of their own.</summary>
public static class Fixtures
{
    /// <summary>
    /// Climbs five levels up from the test's output folder to reach the font in the app's source
    /// tree, so the path holds only while the build output keeps that depth.
    /// </summary>
    public static readonly string Font = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
        "../../../../../002_PDFSignTool/src/SmallFiles/SourceHanSerifCN-Medium.ttf"));

    public static string NewDir()
    {
        // Each call makes a new folder under the system temp path, named by a GUID without
        // hyphens, so tests never share files; nothing here removes it again.
        var dir = Path.Combine(Path.GetTempPath(), "pdfsigntool-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>An A4 PDF with one page a text.</summary>
    public static string Pdf(string dir, params string[] pages)
    {
        var path = Path.Combine(dir, $"doc{Guid.NewGuid():N}.pdf");
        using (var stream = File.Create(path))
        {
            var document = new Document(PageSize.A4);
            PdfWriter.GetInstance(document, stream);
            document.Open();
            foreach (var text in pages)
            {
                // NewPage before each text puts every text on its own page; iText ignores NewPage
                // while the current page is still empty, so the first text lands on page 1.
                document.NewPage();
                document.Add(new Paragraph(text));
            }
            document.Close();
        }
        return path;
    }

    /// <summary>A self-signed RSA certificate with its private key; a TSA certificate when asked.</summary>
    public static X509Certificate2 Certificate(string cn = "Test Signer", bool tsa = false)
    {
        // A new 2048-bit key on every call makes each certificate distinct; CreateSelfSigned
        // returns the certificate with the private key attached, so it can still sign after rsa is
        // disposed.
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN={cn}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
        if (tsa)
        {
            // Added only for a TSA certificate, and marked critical.
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.8") }, true));
        }
        // Valid from a day back to 30 days ahead, so a signing time taken now falls inside the
        // validity period even if clocks differ slightly.
        return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
    }

    /// <summary>
    /// PKCS#12 protected with TripleDES and SHA-1 at 2000 iterations; the same bytes serve both the
    /// file Pfx writes and the in-memory TSA responder.
    /// </summary>
    public static byte[] PfxBytes(X509Certificate2 certificate, string password = "pw") =>
        certificate.ExportPkcs12(new PbeParameters(PbeEncryptionAlgorithm.TripleDes3KeyPkcs12, HashAlgorithmName.SHA1, 2000), password);

    public static string Pfx(string dir, X509Certificate2 certificate, string password = "pw")
    {
        var path = Path.Combine(dir, "signer.pfx");
        File.WriteAllBytes(path, PfxBytes(certificate, password));
        return path;
    }

    public static string Cer(string dir, X509Certificate2 certificate)
    {
        var path = Path.Combine(dir, "recipient.cer");
        File.WriteAllBytes(path, certificate.Export(X509ContentType.Cert));
        return path;
    }

    /// <summary>A red ring, the seal image.</summary>
    public static string Seal(string dir)
    {
        var path = Path.Combine(dir, "seal.png");
        // A 100 by 100 bitmap is cleared to transparent and a circle of radius 40 is drawn 8 wide
        // at its centre, so the ring spans 6 to 94 on each axis and the corners stay transparent.
        using var bitmap = new SKBitmap(100, 100);
        using (var canvas = new SKCanvas(bitmap))
        using (var paint = new SKPaint { Color = SKColors.Red, Style = SKPaintStyle.Stroke, StrokeWidth = 8 })
        {
            canvas.Clear(SKColors.Transparent);
            canvas.DrawCircle(50, 50, 40, paint);
        }
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    /// <summary>The PDF's one signature, asserted to verify and to cover the whole document.</summary>
    public static PdfPkcs7 VerifiedSignature(string path, out float[] position)
    {
        var reader = new PdfReader(path);
        var fields = reader.AcroFields;
        var name = Assert.Single(fields.GetSignatureNames());
        Assert.True(fields.SignatureCoversWholeDocument(name));
        var pkcs7 = fields.VerifySignature(name);
        Assert.True(pkcs7.Verify());
        // For the field's widget, GetFieldPositions gives page, llx, lly, urx and ury, which the
        // tests compare as page, x, y, x + width, y + height.
        position = fields.GetFieldPositions(name);
        reader.Close();
        return pkcs7;
    }

    /// <summary>How many image XObjects the page's resources hold.</summary>
    public static int Images(string path, int page)
    {
        var reader = new PdfReader(path);
        // A page with no resources or no XObject dictionary counts 0. Each entry is resolved,
        // since it may be an indirect reference, and counts only when its Subtype is /Image, so
        // form XObjects are left out.
        var xobjects = reader.GetPageN(page).GetAsDict(PdfName.Resources)?.GetAsDict(PdfName.Xobject);
        int count = xobjects?.Keys.Count(key => PdfName.Image.Equals(((PdfDictionary)PdfReader.GetPdfObject(xobjects.Get(key))).GetAsName(PdfName.Subtype))) ?? 0;
        reader.Close();
        return count;
    }
}

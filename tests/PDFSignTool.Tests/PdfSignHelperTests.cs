/*
 * Drives PdfSignHelper.Sign directly with a SignParameterViewModel and reads the written PDF back
 * through iText and PdfPig. It checks signature validity and coverage, field position, hash,
 * reason, certification level, keyword placement, page ranges, paging seals, watermarks, embedded
 * fonts and RFC 3161 timestamps. Parameter sets a baseline that each test changes only where it
 * needs to: the seal image on page 1 at (100, 600), sized 120 by 80. Sign writes every result to a
 * new GUID-named file, so several signings within one test don't overwrite each other.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text.pdf;
using LocalResponders;
using TelneLia.Core.Helper;
using TelneLia.ViewModel;

namespace PDFSignTool.Tests;

/// <summary>The signing engine behind SignParameterBuilder, from its parameter.</summary>
public class PdfSignHelperTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder and its own
    /// signing certificate.
    /// </summary>
    private readonly string dir = Fixtures.NewDir();
    private readonly X509Certificate2 signer = Fixtures.Certificate();

    private SignParameterViewModel Parameter(string pdf) => new()
    {
        TempPdfPath = pdf,
        SealImage = File.ReadAllBytes(Fixtures.Seal(dir)),
        SignPage = 1,
        LX = 100,
        LY = 600,
        ImageWidth = 120,
        ImageHeight = 80,
        Reason = "审批",
        Location = "上海"
    };

    private string Sign(SignParameterViewModel parameter)
    {
        var output = Path.Combine(dir, $"signed{Guid.NewGuid():N}.pdf");
        PdfSignHelper.Sign(parameter, signer, output);
        return output;
    }

    [Fact]
    public void SignsTheWholeDocumentWithTheSealWhereAsked()
    {
        var parameter = Parameter(Fixtures.Pdf(dir, "one", "two"));
        parameter.HashAlg = "SHA512";
        var signed = Sign(parameter);

        var pkcs7 = Fixtures.VerifiedSignature(signed, out var position);
        // The baseline gives this rectangle: page 1, lower-left (100, 600), upper-right (100 +
        // 120, 600 + 80) = (220, 680).
        Assert.Equal(new[] { 1f, 100, 600, 220, 680 }, position);
        Assert.Equal("SHA512", pkcs7.GetHashAlgorithm());
        Assert.Equal("审批", pkcs7.Reason);
        Assert.True(PdfSignHelper.HasSignature(signed, null));
        // HasSignature tells the signed output apart from the untouched source.
        Assert.False(PdfSignHelper.HasSignature(parameter.TempPdfPath, null));
        Assert.Equal(PdfSignatureAppearance.NOT_CERTIFIED, new PdfReader(signed).GetCertificationLevel());
    }

    [Fact]
    public void KeywordGivesThePageAndPlaceAndMustBeFound()
    {
        // The keyword appears only on page 2. SignPage 0 leaves the choice of page to the keyword
        // search, and the offsets shift the stamp from where the word is found.
        var pdf = Fixtures.Pdf(dir, "first page", "second page SIGNHERE");
        var parameter = Parameter(pdf);
        parameter.PositionMethod = SignParameterViewModel.KeywordPosition;
        parameter.Keyword = "SIGNHERE";
        parameter.SignPage = 0;
        parameter.OffsetX = 10;
        parameter.OffsetY = -20;
        Fixtures.VerifiedSignature(Sign(parameter), out var position);
        Assert.Equal(2, position[0]);
        // iText's default margin is 36 points and an A4 page is 842 high, so the text starts near
        // x 36 and the top line sits near y 806. With the 10-point x offset, the lower-left x must
        // lie between 96 and 196 and the lower-left y between 766 and 806.
        Assert.InRange(position[1], 36 + 10 + 50, 36 + 10 + 150);
        Assert.InRange(position[2], 842 - 36 - 40, 842 - 36);

        var missing = Parameter(pdf);
        missing.PositionMethod = SignParameterViewModel.KeywordPosition;
        missing.Keyword = "NOWHERE";
        missing.SignPage = 0;
        // A keyword that is not found fails the signing with a message that names it.
        Assert.Contains("NOWHERE", Assert.Throws<Exception>(() => Sign(missing)).Message);

        var outside = Parameter(pdf);
        outside.SignPage = 3;
        // A fixed page past the document's two pages fails with a message giving the valid range
        // 1-2.
        Assert.Contains("1-2", Assert.Throws<Exception>(() => Sign(outside)).Message);
    }

    [Fact]
    public void SignAllStampsThePagesOfTheRangeAndPagingSealEveryPage()
    {
        var pdf = Fixtures.Pdf(dir, "1", "2", "3");
        var all = Parameter(pdf);
        all.IsSignAll = true;
        // With IsSignAll the seal goes onto the pages up to SignPageRange: page 2 gets an image
        // and page 3 of 3 gets none.
        all.SignPageRange = 2;
        var signedAll = Sign(all);
        Fixtures.VerifiedSignature(signedAll, out _);
        Assert.True(Fixtures.Images(signedAll, 2) > 0);
        Assert.Equal(0, Fixtures.Images(signedAll, 3));

        var paging = Parameter(pdf);
        paging.IsPagingSeal = true;
        paging.PagingSealOffset = 100;
        paging.IsVisable = false;
        var signedPaging = Sign(paging);
        Fixtures.VerifiedSignature(signedPaging, out var position);
        Assert.All(new[] { 1, 2, 3 }, page => Assert.True(Fixtures.Images(signedPaging, page) > 0));
        // Each page clips its own strip, a third of the seal's width, at the right edge.
        var content = System.Text.Encoding.ASCII.GetString(new PdfReader(signedPaging).GetPageContent(3));
        // Page 3's clip rectangle starts at x 555 and is 40 wide, so it ends at 595, the A4 page
        // width; 40 is 120 / 3, one strip for each of the three pages.
        Assert.Contains("555 662 40 80 re", content);
        // With IsVisable false the signature field itself has zero width.
        Assert.Equal(0, position[3] - position[1]);
    }

    [Fact]
    public void WatermarkOnEveryPageAndLockCertifies()
    {
        var parameter = Parameter(Fixtures.Pdf(dir, "1", "2"));
        parameter.Watermark = new WatermarkSetting { Content = "仅供内部使用", Type = 1, FontPath = Fixtures.Font, FontSize = 30, Angle = 30, ARGB = new[] { 128, 230, 0, 0 } };
        parameter.IsLock = true;
        var signed = Sign(parameter);

        Fixtures.VerifiedSignature(signed, out _);
        // IsLock makes the signature a certifying one that forbids later changes, where the first
        // test's default was NOT_CERTIFIED.
        Assert.Equal(PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED, new PdfReader(signed).GetCertificationLevel());
        using var document = UglyToad.PdfPig.PdfDocument.Open(signed);
        Assert.All(document.GetPages(), page => Assert.Contains("仅供内部使用", page.Text));
    }

    [Fact]
    public void ChineseTextSignsInTheSystemsCffFonts()
    {
        // Debian's CJK fonts (fonts-noto-cjk): OpenType with CFF outlines in a collection.
        var parameter = Parameter(Fixtures.Pdf(dir, "1"));
        parameter.Watermark = new WatermarkSetting { Content = "仅供内部使用", Type = 1, FontPath = "/usr/share/fonts/opentype/noto/NotoSansCJK-Regular.ttc", FontSize = 30, ARGB = new[] { 255, 230, 0, 0 } };
        // GraphicAndDescription draws N2's text next to the seal, which needs a second,
        // system-supplied CJK font besides the watermark's.
        parameter.SignatureRenderMode = RenderingMode.GraphicAndDescription;
        parameter.N2 = "张三签署";
        var signed = Sign(parameter);

        Fixtures.VerifiedSignature(signed, out _);
        using var document = UglyToad.PdfPig.PdfDocument.Open(signed);
        Assert.Contains("仅供内部使用", document.GetPage(1).Text);
        var reader = new PdfReader(signed);
        // Both the watermark's font and the one the system gives the sign-domain text are embedded whole.
        Assert.Equal(2, Enumerable.Range(1, reader.XrefSize - 1).Select(reader.GetPdfObject).OfType<PdfDictionary>().Count(font => font.Contains(PdfName.Fontfile3)));
    }

    [Fact]
    public void TimestampComesFromTheTsaOverTheSignatureValue()
    {
        var tsaCert = Fixtures.Certificate("Test TSA", tsa: true);
        // Binding to port 0 lets the system pick a free port, which is then released so the
        // responder can listen on it.
        int port;
        using (var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0))
        {
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }
        using var tsa = LocalResponder.Tsa(Fixtures.PfxBytes(tsaCert), "pw", port);
        var parameter = Parameter(Fixtures.Pdf(dir, "1"));
        parameter.TimeStamp = tsa.Url;
        var signed = Sign(parameter);
        var pkcs7 = Fixtures.VerifiedSignature(signed, out _);

        Assert.NotNull(pkcs7.TimeStampToken);
        var fields = new PdfReader(signed).AcroFields;
        // The raw CMS in /Contents is parsed again with BouncyCastle to reach the signer's
        // signature value.
        var cms = new Org.BouncyCastle.Cms.CmsSignedData(fields.GetSignatureDictionary(fields.GetSignatureNames()[0]).GetAsString(PdfName.Contents).GetOriginalBytes());
        var signature = cms.GetSignerInfos().GetSigners().Single().GetSignature();
        // The token's message imprint must equal the SHA-256 of that signature value, so the
        // timestamp was requested over the signature and not over the document.
        Assert.Equal(SHA256.HashData(signature), pkcs7.TimeStampToken.TimeStampInfo.GetMessageImprintDigest());

        // A failed signing writes nothing: no new file, and a source signed onto itself (no suffix) stays as it was.
        var unanswered = Parameter(Fixtures.Pdf(dir, "1"));
        // Nothing listens on loopback port 1, so the timestamp request fails, and the error
        // message names the timestamp.
        unanswered.TimeStamp = "http://127.0.0.1:1/";
        var output = Path.Combine(dir, "unsigned.pdf");
        Assert.Contains("时间戳", Assert.Throws<Exception>(() => PdfSignHelper.Sign(unanswered, signer, output)).Message);
        Assert.False(File.Exists(output));
        var source = Fixtures.Pdf(dir, "source");
        var before = File.ReadAllBytes(source);
        // Signing onto the source's own path must also leave its bytes as they were when the
        // timestamp fails.
        Assert.Throws<Exception>(() => PdfSignHelper.Sign(unanswered, signer, source));
        Assert.Equal(before, File.ReadAllBytes(source));
    }
}

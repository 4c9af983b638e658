/*
 * Checks the view-model rules that the signing and encryption jobs rely on. Each test builds its
 * objects directly from Fixtures-made files in a fresh directory. The batch page model from Batch
 * feeds BatchSignConfig, which together with a SetPageViewModel feeds SignParameterBuilder. Other
 * tests cover item status changes, toolbar paging and zoom, lazy page rendering, settings-page
 * validation and HSV colour conversion. Reactive commands are run with Wait so each result can be
 * asserted at once.
 */
using System.Reactive.Linq;
using Avalonia.Media;
using PDFSignTool.Common;
using PDFSignTool.Models;
using PDFSignTool.Validations;
using PDFSignTool.ViewModels;
using TelneLia.ViewModel;

namespace PDFSignTool.Tests;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own directory.
    /// </summary>
    private readonly string dir = Fixtures.NewDir();

    /// <summary>
    /// Builds a batch page model whose seal points at a.pfx in the test directory and whose PDF
    /// list holds the given items in order.
    /// </summary>
    private BatchSignPageViewModel Batch(params SignPdfItem[] items)
    {
        var seal = new SealSetupViewModel { CertPath = Path.Combine(dir, "a.pfx"), SealImage = Fixtures.Seal(dir) };
        var pdfs = new PdfSetupViewModel();
        foreach (var item in items)
        {
            pdfs.Pdfs.Add(item);
        }
        return new BatchSignPageViewModel(seal, pdfs, new SignSetupViewModel());
    }

    [Fact]
    public void BuilderLetsKeywordAndVisualPlacementOverrideEarlierSteps()
    {
        var pdf = Fixtures.Pdf(dir, "1");
        var batch = Batch();
        // Placement is first set by direct page and coordinates, then overridden by keyword, then
        // by a visual placement.
        var setting = SetPageViewModel.GetInstance(isView: false, isCreate: true);
        setting.SignPages = SignPages.MultiPage;
        setting.PageNum = 4;
        setting.PositionMethod = PositionMethod.PositionDirectlyCtrl;
        setting.LocationX = 30;
        setting.IsUsedSignDomain = false;
        setting.SignDomainContent = "domain";
        setting.WatermarkFill = WatermarkFill.NotAdd;

        var direct = new SignParameterBuilder(pdf, new BatchSignConfig(batch), setting).Build();
        // MultiPage with PageNum 4 comes out as sign-all starting from page 1, not from page 4.
        Assert.True(direct.IsSignAll);
        Assert.Equal(1, direct.SignPage);
        Assert.Equal(30, direct.LX);
        // With the sign domain off, the signature is image-only and its text N2 is empty even
        // though SignDomainContent is set.
        Assert.Equal(RenderingMode.GraphicOnly, direct.SignatureRenderMode);
        Assert.Equal("", direct.N2);
        Assert.Null(direct.Watermark);
        // Build copies the PDF to a separate temporary path, so the source file is not the one
        // being signed.
        Assert.NotEqual(pdf, direct.TempPdfPath);
        Assert.True(File.Exists(direct.TempPdfPath));

        setting.PositionMethod = PositionMethod.PositionByKeywordCtrl;
        setting.Keyword = "here";
        setting.IsUsedSignDomain = true;
        var keyword = new SignParameterBuilder(pdf, new BatchSignConfig(batch), setting).Build();
        // Switching to keyword placement clears the page and the coordinates: page 0, LX 0 and no
        // sign-all.
        Assert.Equal(SignParameterViewModel.KeywordPosition, keyword.PositionMethod);
        Assert.False(keyword.IsSignAll);
        Assert.Equal(0, keyword.SignPage);
        Assert.Equal(0, keyword.LX);
        // Turning the sign domain on adds the description and carries SignDomainContent into N2.
        Assert.Equal(RenderingMode.GraphicAndDescription, keyword.SignatureRenderMode);
        Assert.Equal("domain", keyword.N2);

        var visual = new VisualSignConfig(new VisualSignPageViewModel(batch.SealSetup, new SignSetupSimpleViewModel(), new OpenPdfViewModel()))
        {
            SignPage = 2,
            SignLocation = new SignLocation { LeftBottom = new Point(11, 22), Bound = new Rectangle(33, 44) }
        };
        // A visual config wins over the setting, which is still in keyword mode: its page 2, the
        // corner (11, 22) and the 33 by 44 bound become SignPage, LX, LY, ImageWidth and
        // ImageHeight.
        var placed = new SignParameterBuilder(pdf, visual, setting).Build();
        Assert.Equal((false, 2, 11f, 22f, 33f, 44f), (placed.IsSignAll, placed.SignPage, placed.LX, placed.LY, placed.ImageWidth, placed.ImageHeight));
    }

    [Fact]
    public void ConfigsTakeOnlyReadyOrFailedItems()
    {
        // Makes an item with a unique file name and moves it to one status.
        SignPdfItem Item(Action<SignPdfItem> status)
        {
            var item = new SignPdfItem(Path.Combine(dir, Guid.NewGuid() + ".pdf"));
            status(item);
            return item;
        }
        var items = new[]
        {
            Item(_ => { }), Item(i => i.ToFailedStatus("x")), Item(i => i.ToSucceedStatus("ok", "out.pdf")),
            Item(i => i.ToSkippedStatus()), Item(i => i.ToSigningStatus()), Item(i => i.ToEncryptStatus())
        };
        // Of the Ready, Failed, Succeed, Skipped, Signing and Encrypt items, only the first two
        // are taken, in their original order.
        Assert.Equal(items.Take(2), new BatchSignConfig(Batch(items)).Pdfs);

        var pdfs = new PdfSetupViewModel();
        foreach (var item in items)
        {
            pdfs.Pdfs.Add(item);
        }
        // The encrypt-or-decrypt config applies the same filter to the same list.
        Assert.Equal(items.Take(2), new EncOrDecConfig(new EncOrDecPageViewModel(new CertSetupViewModel(), pdfs)).Pdfs);
    }

    [Fact]
    public void ItemStatusTextsAndSucceed()
    {
        var item = new SignPdfItem("a.pdf");
        // A new item is Ready and not succeeded; the succeed transition sets Succeed and puts the
        // output path in Description.
        Assert.Equal((SignStatus.Ready, "等待操作...", false), (item.Status, item.StatusText, item.Succeed));
        item.ToSucceedStatus("签署成功", "/out/a_signed.pdf");
        Assert.Equal((SignStatus.Succeed, "签署成功", "/out/a_signed.pdf", true), (item.Status, item.StatusText, item.Description, item.Succeed));
        item.ToSkippedStatus();
        // Skipping puts the same text in StatusText and Description and clears Succeed.
        Assert.Equal(("文档已存在签名，已跳过", "文档已存在签名，已跳过", false), (item.StatusText, item.Description, item.Succeed));
        item.ToWaitDecryptStatus();
        // Waiting for decryption keeps the Ready status but gives it its own text.
        Assert.Equal((SignStatus.Ready, "等待解密..."), (item.Status, item.StatusText));
        item.ToDecryptStatus();
        Assert.Equal(SignStatus.Decrypting, item.Status);
    }

    [Fact]
    public void ToolbarClampsPagesAndRoundsZoomSteps()
    {
        // A zoom factor of 1.25 shows as a scale of 125, and the toolbar opens on page 1 of 5, so
        // PreviousPage is disabled.
        var toolbar = new ToolbarViewModel(5, 1.25);
        Assert.Equal(125, toolbar.Scale);
        Assert.False(toolbar.PreviousPage.CanExecute.FirstAsync().Wait());
        Assert.Equal(2, toolbar.NextPage.Execute().Wait());
        toolbar.CurrentPage = 9;
        // Going to page 9 is clamped to the last page, 5, after which NextPage is disabled; page
        // -3 is clamped to 1.
        Assert.Equal(5, toolbar.GotoPage.Execute().Wait());
        Assert.False(toolbar.NextPage.CanExecute.FirstAsync().Wait());
        toolbar.CurrentPage = -3;
        Assert.Equal(1, toolbar.GotoPage.Execute().Wait());

        // Zoom steps land on multiples of ten: 125 zooms out to 120 and 124 zooms in to 130.
        // Zooming in from 398 is capped at MaxScale, and ScaleTo on 3 raises it to MinScale.
        Assert.Equal(120, toolbar.ZoomOut.Execute().Wait());
        toolbar.Scale = 124;
        Assert.Equal(130, toolbar.ZoomIn.Execute().Wait());
        toolbar.Scale = 398;
        Assert.Equal(Constants.MaxScale, toolbar.ZoomIn.Execute().Wait());
        toolbar.Scale = 3;
        Assert.Equal(Constants.MinScale, toolbar.ScaleTo.Execute().Wait());
    }

    [Fact]
    public void RendererOffersTheUnrenderedPagesOfAView()
    {
        using var render = new PdfRenderViewModel();
        // Five fixture pages of 595 by 842; at zoom factor 2, the last page is 1190 wide.
        render.InitialDocument(new PdfDocument(Fixtures.Pdf(dir, "1", "2", "3", "4", "5")));
        Assert.Equal((5, 595, 842), (render.PageCount, render.PageWidth, render.PageHeight));
        render.SetZoomFactor(2, 3);
        Assert.Equal(1190, render.GetPageSizes()[4].Width);

        // With these arguments, a view at page 1 offers pages 0 to 2, and one at page 4 offers
        // pages 3 and 4.
        Assert.Equal(new[] { 0, 1, 2 }, render.PagesToRender(1).ToList().Wait());
        Assert.Equal(new[] { 3, 4 }, render.PagesToRender(4).ToList().Wait());
        var (page, png) = render.RenderPage(3);
        Assert.Equal(3, page);
        // The returned bytes start with the expected image header, and once page 3 is rendered it
        // is no longer offered.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4));
        Assert.Equal(new[] { 4 }, render.PagesToRender(4).ToList().Wait());
        // Changing the zoom factor makes page 3 count as unrendered again.
        render.SetZoomFactor(1, 3);
        Assert.Equal(new[] { 3, 4 }, render.PagesToRender(4).ToList().Wait());
    }

    [Fact]
    public void ValidationRulesOfTheSettingsPage()
    {
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        // Gives the rule's error message, or null when Validate reports no error.
        string? Message(AvaloniaExtend.Valids.ValidationRule rule, object? value) => rule.Validate(value, culture)?.ErrorMessage;

        // A suffix made only of whitespace counts as empty.
        Assert.Equal("后缀不能为空", Message(new SuffixRule(), " "));
        Assert.Null(Message(new SuffixRule(), "_signed"));
        Assert.Equal("页码不能为空", Message(new NumberValdations(), null));
        // Page numbers must be whole and above zero: null, 2.5 and 0 are rejected, while 3 passes.
        Assert.Equal("请输入正确的页码", Message(new NumberValdations(), "2.5"));
        Assert.Equal("页码必须大于0", Message(new NumberValdations(), "0"));
        Assert.Null(Message(new NumberValdations(), "3"));
        Assert.Equal("值不能为空", Message(new SizeRule(), ""));
        Assert.Equal("值必须为数字", Message(new SizeRule(), "abc"));
        // Sizes may be fractional but not empty, non-numeric or negative.
        Assert.Equal("值不能为负数", Message(new SizeRule(), "-1"));
        Assert.Null(Message(new SizeRule(), "12.5"));
    }

    [Fact]
    public void HsvConvertsToRgb()
    {
        // Hue 120 gives pure green, and hue 360 wraps round to red like hue 0.
        Assert.Equal(Color.FromRgb(0, 255, 0), ColorUtils.ConvertHsvToRgb(120, 1, 1));
        Assert.Equal(Color.FromRgb(255, 0, 0), ColorUtils.ConvertHsvToRgb(360, 1, 1));
        // Hue 30 gives half green: 0.5 times 255 is 127.5, which comes out as 128.
        Assert.Equal(Color.FromRgb(255, 128, 0), ColorUtils.ConvertHsvToRgb(30, 1, 1));
        // With zero saturation the hue is ignored, and value 0.5 gives grey 128.
        Assert.Equal(Color.FromRgb(128, 128, 128), ColorUtils.ConvertHsvToRgb(200, 0, 0.5));
        // Hue 315 lies in the last sector. Blue is 1 minus the absolute value of (5.25 mod 2)
        // minus 1, which is 0.75, and 0.75 times 255 is 191.25, which comes out as 191.
        Assert.Equal(Color.FromRgb(255, 0, 191), ColorUtils.ConvertHsvToRgb(315, 1, 1));
    }
}

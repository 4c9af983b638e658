/*
 * Turns one PDF path, a signing config and the page settings into a single SignParameterViewModel.
 * Build runs its private steps in a fixed order, and every step writes to the same shared _target.
 * Later steps may overwrite earlier ones: SetPosition resets the page for keyword placement, and
 * AdjustForVisualSign replaces the page, position and size last. RawPfx is separate from Build and
 * reads the certificate bytes from the configured path.
 */
using System.IO;
using TelneLia.ViewModel;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;

namespace PDFSignTool;

public class SignParameterBuilder
{
    private readonly SignParameterViewModel _target;
    private readonly string _pdf;
    private readonly SignConfigBase _config;
    private readonly SetPageViewModel _setting;

    public SignParameterBuilder(string pdf, SignConfigBase config,SetPageViewModel setting)
    {
        _pdf = pdf;
        _config = config;
        _setting = setting;
        _target = new SignParameterViewModel();
    }

    /// <summary>
    /// The order is fixed because of those overwrites; for example, moving AdjustForVisualSign
    /// earlier would let SetPosition undo the visual page and coordinates. Each call mutates and
    /// returns the same _target instance.
    /// </summary>
    public SignParameterViewModel Build()
    {
        ConfigSign();
        SetPdf();
        SetSignPage();
        SetPosition();
        WatermarkConfig();
        SetPagingSeal();
        OtherSettings();
        AdjustForVisualSign();
        return _target;
    }

    public byte[] RawPfx()
    {
        return File.ReadAllBytes(_config.CertPath);
    }

    private void SetPdf()
    {
        _target.PdfPath = _pdf;
        _target.TempPdfPath = TelneLia.Core.Helper.TempFileManager.GenerateTempFrom(_pdf);
        _target.PdfPassword = _setting.DocumentPassword;
    }

    private void ConfigSign()
    {
        _target.IsLock = _config.LockAfterSign;
        _target.IsVisable = !_config.InvisibleSign;
        _target.SignatureRenderMode = RenderMode();
        _target.SealImage = _config.SealImageBytes;
    }

    private void SetSignPage()
    {
        _target.IsSignAll = _setting.SignPages == SignPages.MultiPage;
        // In multi-page mode the start page is forced to 1; otherwise the chosen PageNum is used,
        // so PageNum 3 gives SignPage 3.
        _target.SignPage = _target.IsSignAll ? 1 : _setting.PageNum;
        _target.SignPageRange = _setting.MaxPageNum;
    }

    private void SetPosition()
    {
        if (_setting.PositionMethod == PositionMethod.PositionDirectlyCtrl)
        {
            _target.PositionMethod = (int)PositionMethod.PositionDirectlyCtrl;
            _target.Keyword = "";
            _target.LX = (float)_setting.LocationX;
            _target.LY = (float)_setting.LocationY;
        }
        else
        {
            // Keyword placement overrides SetSignPage, which ran earlier: it sets the page to 0,
            // turns off sign-all and zeroes the absolute coordinates, so only the keyword and
            // offsets place the image.
            _target.PositionMethod = (int)PositionMethod.PositionByKeywordCtrl;
            _target.Keyword = _setting.Keyword;
            _target.SignPage = 0;
            _target.IsSignAll = false;
            _target.OffsetX = (float)_setting.OffsetX;
            _target.OffsetY = (float)_setting.OffsetY;
            _target.LX = 0;
            _target.LY = 0;
        }
        _target.ImageWidth = (float)_setting.Width;
        _target.ImageHeight = (float)_setting.Height;
    }

    private void OtherSettings()
    {
        _target.SignMode = (int)_setting.SignWayModel.SignWay;
        // The "G" format writes the enum member's name rather than its numeric value.
        _target.HashAlg = _setting.SignAlgo.ToString("G");
        _target.Location = _setting.SignLocation;
        _target.Reason = _setting.SignReason;
        _target.SignDomainEnabled = _setting.IsUsedSignDomain;
        // N2 gets the domain text only when the sign domain is enabled, and an empty string
        // otherwise.
        _target.N2 = _setting.IsUsedSignDomain ? _setting.SignDomainContent : "";
        _target.TimeStamp = _setting.TimeStampAdress;
        _target.IsShowErrorWhenModify = _setting.IsShowErrorWhenModify;
    }

    private void WatermarkConfig()
    {
        // A watermark is built only when a fill type is chosen and the font matched; otherwise
        // Watermark is left as it was.
        if (_setting.WatermarkFill != WatermarkFill.NotAdd && _setting.IsFontMatch)
        {
            var wmColor = _setting.WatermarkColor;
            _target.Watermark = new WatermarkSetting
            {
                Content = _setting.WatermarkContent,
                Type = (int)_setting.WatermarkFill,
                FontPath = _setting.FontInfo.Path,
                FontSize = (float)_setting.FontSize,
                Angle = (float)_setting.TiltAngle,
                ARGB = new int[] { wmColor.A, wmColor.R, wmColor.G, wmColor.B }
            };
        }
    }

    private void SetPagingSeal()
    {
        _target.IsPagingSeal = _setting.InPagingSealMode;
        _target.PagingSealPosition = _setting.PagingSealPosition;
        _target.PagingSealOffset = _setting.PagingSealOffset;
    }

    private void AdjustForVisualSign()
    {
        // Override page and position for visual signature
        if (_config is VisualSignConfig vvs)
        {
            // A visual config pins one page and takes the coordinates and size from its drawn
            // rectangle, using the bottom-left corner as the origin.
            _target.IsSignAll = false;
            _target.SignPage = vvs.SignPage;
            _target.LX = (float)vvs.SignLocation.LeftBottom.X;
            _target.LY = (float)vvs.SignLocation.LeftBottom.Y;
            _target.ImageWidth = (float)vvs.SignLocation.Bound.Width;
            _target.ImageHeight = (float)vvs.SignLocation.Bound.Height;
        }
    }

    private RenderingMode RenderMode()
    {
        // The description is rendered only when the config doesn't ask for the seal image alone
        // and the sign domain is in use.
        if (_config.ShowSealImageOnly || !_setting.IsUsedSignDomain)
        {
            return RenderingMode.GraphicOnly;
        }
        return RenderingMode.GraphicAndDescription;
    }
}

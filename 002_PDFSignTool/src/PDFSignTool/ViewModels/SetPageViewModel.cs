/*
 * Holds the signing and watermark settings edited on the settings page and persists them as
 * ProjectConfig.xml in the settings folder. The constructor fills the sign-way and font choice
 * lists. It also rechecks glyph coverage whenever the watermark text or font changes, reporting
 * problems through Errors and IsFontMatch. GetInstance returns a cached instance, a fresh one, or
 * one rebuilt from the XML, re-pointing the saved font and sign way at entries of the live lists.
 * Save writes the current state back, storing the color as text first.
 */
using Avalonia;
using Avalonia.Media;
using TelneLia.Core;
using TelneLia.Core.Entities;
using TelneLia.Core.Helper;
using PDFSignTool.Core;
using PDFSignTool.Models;
using PDFSignTool.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using NLog;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PDFSignTool.ViewModels;

[Serializable]
public class SetPageViewModel : ViewModelBase
{
    /// <summary>
    /// Cache shared across callers of GetInstance; it is set only when a view or a new instance is
    /// requested.
    /// </summary>
    private static SetPageViewModel? CurrentInstance { get; set; }

    [Reactive]
    public OutPutFileWay OutPutFileWay { get; set; }

    [Reactive]
    public string? Suffix { get; set; }

    [Reactive]
    public SignWayModel SignWayModel { get; set; } = new(SignWay.DigitalSignature);

    /// <summary>
    /// The choice lists are marked XmlIgnore so they are not written to the config; only the
    /// selected items are saved.
    /// </summary>
    [XmlIgnore]
    [Reactive]
    public List<SignWayModel> LisSignWayModel { get; set; } = new();

    [Reactive]
    public SignAlgo SignAlgo { get; set; }

    [Reactive] public string SignReason { get; set; } = "";

    [Reactive] public string SignLocation { get; set; } = "";

    [Reactive]
    public string? DocumentPassword { get; set; }

    [Reactive] public SignPages SignPages { get; set; }

    [Reactive] public int PageNum { get; set; } = 1;

    [Reactive] public int MaxPageNum { get; set; } = 0;

    [Reactive] public PositionMethod PositionMethod { get; set; } = PositionMethod.KeywordPosition;

    [Reactive] public string? Keyword { get; set; }

    [Reactive] public double OffsetX { get; set; } = 50;

    [Reactive] public double OffsetY { get; set; } = 50;

    [Reactive] public double LocationX { get; set; }

    [Reactive] public double LocationY { get; set; }

    [Reactive] public double Width { get; set; } = 120;

    [Reactive] public double Height { get; set; } = 120;

    [Reactive] public string TimeStampAdress { get; set; } = "";

    [Reactive] public WatermarkFill WatermarkFill { get; set; } = WatermarkFill.Adaptive;

    [Reactive] public string WatermarkContent { get; set; } = "仅供夫门专用";

    [Reactive] public Color WatermarkColor { get; set; } = Color.Parse("#ffe60000");

    /// <summary>
    /// Text form of WatermarkColor used for persistence; Save fills it and GetInstance parses it
    /// back.
    /// </summary>
    public string StrWatermarkColor { get; set; } = "";

    [Reactive] public FontInfo FontInfo { get; set; }

    [XmlIgnore]
    [Reactive]
    public List<FontInfo> LisFontInfos { get; set; } = new();

    [Reactive] public double FontSize { get; set; } = 30;

    [XmlIgnore]
    public List<double> LisFontSizes { get; set; } = new()
    {
        1,
        3,
        5,
        7,
        10,
        13,
        15,
        18,
        21,
        24,
        26,
        29,
        30,
        31,
        34,
        37,
        40,
        44,
        46,
        49,
        52,
        55,
        57,
        60,
        62,
        65,
        67,
        69,
        74,
        77,
        80,
        84,
        88,
        90,
        95,
        100,
        105,
        110,
        115,
        120,
        150,
        180,
        210,
        240,
        270,
        300
    };

    [Reactive] public double TiltAngle { get; set; } = 30;

    [Reactive] public bool IsUsedSignDomain { get; set; } = false;

    [Reactive] public string SignDomainContent { get; set; } = "";

    [XmlIgnore]
    [Reactive]
    public IEnumerable<object>? Errors { get; set; }

    /// <summary>
    /// True when the last glyph check left Errors null or empty.
    /// </summary>
    [XmlIgnore]
    public bool IsFontMatch => Errors == null || (!Errors.Any());

    [Reactive]
    public bool IsShowErrorWhenModify { get; set; } = false;

    [Reactive]
    public bool InPagingSealMode { get; set; }

    [Reactive]
    public PagingSealPosition PagingSealPosition { get; set; } = PagingSealPosition.PaperAngle;

    [Reactive]
    public int PagingSealOffset { get; set; }

    [Reactive]
    public ThemeMode ThemeMode { get; set; } = ThemeMode.Industrial;

    public SetPageViewModel()
    {
        LoadSignWay();
        LoadFont();
        // WhenAnyValue also emits the current pair on subscribe, so the glyph check runs once
        // during construction.
        this.WhenAnyValue(x => x.WatermarkContent, x => x.FontInfo).Subscribe(OnWatermarkFontChanged);
    }

    public static SetPageViewModel GetInstance(bool isView = false, bool isCreate = false)
    {
        // A fresh instance is built first, so the constructor's font and sign-way loading runs on
        // every call, even when the cache is returned.
        var result = new SetPageViewModel();

        try
        {
            // isCreate returns defaults and, through the finally block, also makes them the cached
            // instance.
            if (isCreate)
            {
                return result;
            }

            // Non-view callers reuse the cached instance if one exists; view requests skip this
            // and load from disk.
            if (!isView && CurrentInstance != null)
            {
                return CurrentInstance;
            }

            var filePath = Path.Combine(ParameterCache.SettingsPath, "ProjectConfig.xml");
            if (!File.Exists(filePath))
            {
                return result;
            }

            var xd = XDocument.Load(filePath);
            result = XmlHelp.XmlDeserialize<SetPageViewModel>(xd.ToString());

            // An empty or unparsable stored color throws here, and the catch then returns the
            // deserialized object without the font and sign-way matching below.
            result.WatermarkColor = Color.Parse(result.StrWatermarkColor);

            var isExist = false;
            // Matches the saved font by FontName against LisFontInfos. If no name matches, the
            // first listed font is used; with an empty list the stored FontInfo is kept.
            foreach (var fontInfo in result.LisFontInfos)
            {
                if (fontInfo.FontName == result.FontInfo.FontName)
                {
                    result.FontInfo = fontInfo;
                    isExist = true;
                    break;
                }
            }

            if (!isExist && result.LisFontInfos.Count > 0)
            {
                result.FontInfo = result.LisFontInfos[0];
            }

            // Swaps the saved sign way for the list entry with the same SignWay so the selection
            // refers to a list object; if none matches, it is left as loaded.
            foreach (var signWayModel in result.LisSignWayModel)
            {
                if (signWayModel.SignWay == result.SignWayModel.SignWay)
                {
                    result.SignWayModel = signWayModel;
                    break;
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // Runs even after a failed load, so a view request caches whatever result holds at
            // that point.
            if (isView || isCreate)
            {
                CurrentInstance = result;
            }
        }


        return result;
    }

    private void CheckGlyph()
    {
        if (!CheckGlyphExist(out string error))
        {
            Errors = new List<object> { error };
        }
        else
        {
            Errors = null;
        }
    }

    public bool CheckGlyphExist(out string error)
    {
        error = "";
        try
        {
            // There is nothing to check when watermarks are off, the text is empty or no font is
            // resolved; these cases count as a match.
            if (WatermarkFill == WatermarkFill.None ||
                string.IsNullOrEmpty(WatermarkContent) ||
                FontInfo == null ||
                FontInfo.FontFamily == null)
            {
                return true;
            }
            // Collects the characters of WatermarkContent the font cannot render; for example,
            // missing chars a and b produce the quoted list 'a''b' in the message.
            var chars = FontHelp.UnmatchChars(WatermarkContent, FontInfo.FontFamily);
            if (chars.Any())
            {
                var aggregate = string.Join("", chars.Select(c => $"'{c}'"));
                error = $"字符 {aggregate} 不包含于该字体";
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            // Any exception from the check becomes the error text and is treated as a mismatch.
            error = e.Message;
            return false;
        }
    }

    public void Save()
    {
        // The color is copied to its string form before serializing so it survives the XML round
        // trip read back by GetInstance.
        StrWatermarkColor = WatermarkColor.ToString();
        var xdoc = XDocument.Parse(XmlHelp.ToString(this, GetType(), Encoding.Default));

        var filePath = Path.Combine(ParameterCache.SettingsPath, "ProjectConfig.xml");

        xdoc.Save(filePath);
    }


    private void LoadSignWay()
    {
        var allEnumValues = EnumHelp.GetAllEnumValues<SignWay>();
        foreach (SignWay value in allEnumValues)
        {
            SignWayModel signWayModel = new SignWayModel(value);
            // SignWayModel starts as a separate DigitalSignature object. Replacing it with the
            // list entry of the same SignWay keeps the selection one of the listed objects.
            if (value == SignWayModel.SignWay)
            {
                SignWayModel = signWayModel;
            }

            LisSignWayModel.Add(signWayModel);
        }
    }

    private void LoadFont()
    {
        var fonts = FontHelp.GetFonts();
        foreach (var fontInfo in fonts)
        {
            // Fonts whose FontFamily or info construction throws are skipped.
            try
            {
                var info = new FontInfo()
                {
                    FontFamily = new FontFamily(fontInfo.Key), Path = fontInfo.Value, FontName = fontInfo.Key
                };
                // Known font keys get their display name from CommonFonts; others keep their key
                // as FontName.
                if (FontHelp.CommonFonts.TryGetValue(fontInfo.Key, out var commonName))
                {
                    info.FontName = commonName;
                }

                LisFontInfos.Add(info);
            }
            catch (Exception)
            {
            }
        }

        // Selects the first loaded font, or null when none loaded.
        FontInfo = LisFontInfos.FirstOrDefault();
    }

    private void OnWatermarkFontChanged((string, FontInfo) value)
    {
        CheckGlyph();
    }
}

using TelneLia.Core.Entities;

namespace TelneLia.ViewModel
{
    public enum RenderingMode
    {
        /// <summary>The seal image alone.</summary>
        GraphicOnly,
        /// <summary>The seal image and the description text (N2).</summary>
        GraphicAndDescription
    }

    /// <summary>
    /// A text watermark drawn on every page.
    /// </summary>
    public class WatermarkSetting
    {
        public string Content { get; set; } = "";

        /// <summary>0: none; otherwise centred on the page (the adaptive fill).</summary>
        public int Type { get; set; }

        public string FontPath { get; set; } = "";

        public float FontSize { get; set; }

        /// <summary>Degrees, counter-clockwise.</summary>
        public float Angle { get; set; }

        /// <summary>Alpha (as opacity), red, green, blue; 0..255 each.</summary>
        public int[] ARGB { get; set; } = { 255, 0, 0, 0 };
    }

    /// <summary>
    /// Everything the signing engine (PdfSignHelper) needs for one PDF. Coordinates and sizes are
    /// in PDF points from the page's lower-left corner; pages are 1-based.
    /// </summary>
    public class SignParameterViewModel
    {
        /// <summary>PositionMethod's value for placement by keyword.</summary>
        public const int KeywordPosition = 1;

        public string PdfPath { get; set; } = "";
        public string TempPdfPath { get; set; } = "";
        public string? PdfPassword { get; set; }

        public bool IsLock { get; set; }
        public bool IsVisable { get; set; } = true;
        public RenderingMode SignatureRenderMode { get; set; }
        public byte[]? SealImage { get; set; }

        public bool IsSignAll { get; set; }
        public int SignPage { get; set; } = 1;
        /// <summary>The last page the seal stands on when signing all pages; 0 is every page.</summary>
        public int SignPageRange { get; set; }

        public int PositionMethod { get; set; }
        public string? Keyword { get; set; }
        public float LX { get; set; }
        public float LY { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float ImageWidth { get; set; }
        public float ImageHeight { get; set; }

        /// <summary>The sign way; 0, the digital signature, is the one way.</summary>
        public int SignMode { get; set; }
        /// <summary>Digest name: SHA1, SHA256, SHA384 or SHA512.</summary>
        public string HashAlg { get; set; } = "SHA256";
        public string Location { get; set; } = "";
        public string Reason { get; set; } = "";
        public bool SignDomainEnabled { get; set; }
        /// <summary>The description text shown beside the seal.</summary>
        public string N2 { get; set; } = "";
        /// <summary>The RFC 3161 TSA address; empty for no timestamp.</summary>
        public string TimeStamp { get; set; } = "";
        public bool IsShowErrorWhenModify { get; set; }

        public WatermarkSetting? Watermark { get; set; }

        public bool IsPagingSeal { get; set; }
        public PagingSealPosition PagingSealPosition { get; set; }
        /// <summary>Points down from the page's top edge.</summary>
        public int PagingSealOffset { get; set; }
    }
}

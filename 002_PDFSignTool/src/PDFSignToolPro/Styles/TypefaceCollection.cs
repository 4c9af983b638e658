using System;
using System.Collections.Generic;
using Avalonia.Media;
using Avalonia.Media.Fonts;

namespace PDFSignToolPro.Styles;

/// <summary>
/// The typefaces whose font is embedded in this assembly (SmallFiles), registered under one key:
/// its families are named "fonts:PDFSignToolPro#Family".
/// </summary>
public class TypefaceCollection : EmbeddedFontCollection
{
    public static readonly Uri CollectionKey = new("fonts:PDFSignToolPro");

    /// <summary>The typefaces name the families; the fonts come from the embedded file.</summary>
    public TypefaceCollection(IEnumerable<Typeface> typefaces)
        : base(CollectionKey, new Uri("resm:PDFSignToolPro.SmallFiles.SourceHanSerifCN-Medium.ttf?assembly=PDFSignToolPro"))
    {
    }
}

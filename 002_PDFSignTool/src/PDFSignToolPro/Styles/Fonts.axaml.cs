/*
 * Loads an embedded serif font once and registers it with Avalonia's global font manager. It
 * exposes the font's family name both as a static string and as the "ChineseFontFamily" dictionary
 * resource. The constructor's read of ChineseFontFamily triggers the registration on first use.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using HarfBuzzSharp;
using SkiaSharp;

namespace PDFSignToolPro.Styles;

public partial class Fonts : ResourceDictionary
{
    public Fonts()
    {
        AvaloniaXamlLoader.Load(this);
        // Avalonia's x:Static can't be a keyed dictionary entry, so the resource is set here.
        this["ChineseFontFamily"] = new FontFamily(ChineseFontFamily);
    }

    private static string? _chineseFontFamily;

    public static string ChineseFontFamily
    {
        get
        {
            // Lazy and unsynchronized: the first read loads and registers the font, and later
            // reads return the cached name.
            if (_chineseFontFamily == null)
            {
                TypefaceCollection typefaces;
                //1.加载字体文件到SKTypeface
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PDFSignToolPro.SmallFiles.SourceHanSerifCN-Medium.ttf")!)
                {
                    //加载字体文件到SKTypeface
                    SKTypeface skTypeface = SKTypeface.FromStream(stream);
                    Typeface typeface = new Typeface(skTypeface.FamilyName);
                    typefaces = new TypefaceCollection(new[] { typeface });
                }
                //2.将SKTypeface注册到FontCollection中
                //将SKTypeface注册到全局
                FontManager.Current.AddFontCollection(typefaces);
                // Joins the collection's Key and its first typeface's Name with '#', so lookups go
                // through the registered collection.
                _chineseFontFamily = $"{typefaces.Key}#{typefaces.First().Name}";
            }
            return _chineseFontFamily;
        }
    }
}

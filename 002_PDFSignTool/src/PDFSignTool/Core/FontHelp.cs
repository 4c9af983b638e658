/*
 * Lists installed fonts and checks glyph coverage for text. GetFonts scans the platform font
 * folder recursively, filters files by extension, and keeps only regular-weight upright faces,
 * mapping each family name to one file. CommonFonts pairs some English family names with Chinese
 * display names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia.Media;
using Avalonia.Media.Fonts;
using SkiaSharp;

namespace PDFSignTool.Core
{
    public class FontHelp
    {
        /// <returns>key:Family Name,value:File</returns>
        public static Dictionary<string, string> GetFonts()
        {
            // Non-Windows systems use this fixed path. If the folder is missing,
            // Directory.GetFiles throws, and GetFonts does not catch it.
            var path = "/usr/share/fonts";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            }
            var fontFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories)
                .Where(f => FontExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));

            var result = new Dictionary<string, string>();
            foreach (var fontFile in fontFiles)
            {
                AddFontInfo(fontFile, result);
            }
            return result;
        }

        /// <summary>
        /// 检查字体是否有匹配的字符，返回无匹配的字符集合
        /// </summary>
        public static List<char> UnmatchChars(string input, FontFamily fontFamily)
        {
            // Reports characters whose glyph index is 0, meaning no glyph, after trimming the
            // input. For example, if the font lacks only 'X', "aX " yields ['X']. If no glyph
            // typeface resolves, every character of the untrimmed input is returned.
            if (FontManager.Current.TryGetGlyphTypeface(new Typeface(fontFamily), out var typeface))
            {
                return input.Trim().Where(c => typeface.GetGlyph(c) == 0).ToList();
            }

            return input.ToList();
        }

        private static void AddFontInfo(string path, Dictionary<string, string> dictNamePaths)
        {
            try
            {
                using var tf = SKFontManager.Default.CreateTypeface(path);
                // Skips files Skia cannot load and any bold or italic face. A later file with the
                // same family name overwrites an earlier one, and load errors are ignored so one
                // bad file does not stop the scan.
                if (tf == null || tf.FontStyle.Weight != (int)SKFontStyleWeight.Normal || tf.FontStyle.Slant != SKFontStyleSlant.Upright)
                {
                    return;
                }
                dictNamePaths[tf.FamilyName] = path;

            }
            catch (Exception)
            {
            }
        }

        static List<string> FontExtensions { get; } = new()
        {
            ".eot", ".otf", ".fon", ".font", ".ttf", ".ttc", ".woff"
        };

        public static Dictionary<string, string> CommonFonts { get; } = new Dictionary<string, string>
        {
            ["Microsoft YaHei"] = "微软雅黑",
            ["Microsoft JhengHei"] = "微軟正黑",
            ["DengXian"] = "等线",
            ["FangSong"] = "仿宋",
            ["SimHei"] = "黑体",
            ["KaiTi"] = "楷体",
            ["SimSun"] = "宋体"
        };
    }
}

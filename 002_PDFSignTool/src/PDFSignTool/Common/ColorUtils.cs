/*
 * Turns a hue in degrees plus saturation and value, each expected in 0–1, into an opaque Avalonia
 * colour using the six-sector HSV formula.
 */
using System;
using Avalonia.Media;

namespace PDFSignTool.Common
{
    public static class ColorUtils
    {
        public static Color ConvertHsvToRgb(double hue, double saturation, double value)
        {
            hue %= 360;
            var hi = hue / 60;
            var c = value * saturation;
            // x is the middle channel; for example, hue 90 with s = v = 1 gives hi 1.5, c 1 and x
            // 0.5, so arm 1 yields (128, 255, 0).
            var x = c * (1 - Math.Abs(hi % 2 - 1));
            var m = value - c;

            return (int)hi switch
            {
                0 => BuildColor(c, x, 0, m),
                1 => BuildColor(x, c, 0, m),
                2 => BuildColor(0, c, x, m),
                3 => BuildColor(0, x, c, m),
                4 => BuildColor(x, 0, c, m),
                _ => BuildColor(c, 0, x, m)
            };

            // Adding 0.5 before the byte cast rounds each channel to the nearest value instead of
            // truncating it.
            Color BuildColor(double red, double green, double blue, double m = 0) =>
                Color.FromArgb(255, (byte)((red + m) * 255 + 0.5), (byte)((green + m) * 255 + 0.5), (byte)((blue + m) * 255 + 0.5));
        }
    }
}

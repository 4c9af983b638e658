/*
 * Scales each side of a Thickness by a ratio for a multi-binding. A missing thickness counts as
 * zero, and a missing or non-double ratio counts as 1, so the thickness passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace PDFSignTool.Converters
{
    /// <summary>
    /// A Thickness (first value) times a ratio (second value).
    /// </summary>
    public class RatioThicknessConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var thickness = values.Count > 0 && values[0] is Thickness t ? t : default;
            var ratio = values.Count > 1 && values[1] is double r ? r : 1;
            // For example, Thickness(1,2,1,2) with a ratio of 1.5 gives (1.5,3,1.5,3).
            return new Thickness(thickness.Left * ratio, thickness.Top * ratio, thickness.Right * ratio, thickness.Bottom * ratio);
        }
    }
}

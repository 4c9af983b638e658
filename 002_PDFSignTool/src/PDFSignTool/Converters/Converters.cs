/*
 * Converters that let radio-style enum choices bind to booleans, and colors bind to brushes or
 * strings. When a back-conversion cannot be made, each returns BindingOperations.DoNothing, which
 * leaves the source value untouched.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace PDFSignTool.Converters
{
    /// <summary>
    /// True when the value equals the parameter; back, the parameter when checked.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// For example, the value SignAlgo.SHA256 with the parameter SignAlgo.SHA256 gives true,
        /// and a null value gives false.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value != null && value.Equals(parameter);

        /// <summary>
        /// An unchecked box gives DoNothing, so clearing one radio button never writes to the
        /// source.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is true ? parameter : BindingOperations.DoNothing;
    }

    public class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not a Color gives null.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is Color color ? new SolidColorBrush(color) : null;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is ISolidColorBrush brush ? brush.Color : BindingOperations.DoNothing;
    }

    public class ColorToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is Color color ? color.ToString() : null;

        /// <summary>
        /// For example, "#FF0000" parses to red. Text that does not parse leaves the source
        /// unchanged.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            Color.TryParse(value?.ToString(), out var color) ? color : BindingOperations.DoNothing;
    }
}

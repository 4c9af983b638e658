/*
 * Extends TextBox with a watermark brush and font-size property, and narrows data-validation
 * handling so that only errors on Text are shown on the box.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace PDFSignTool.Controls
{
    public class RTextBox : TextBox
    {
        public static readonly StyledProperty<IBrush?> WatermarkForegroundProperty = AvaloniaProperty.Register<RTextBox, IBrush?>(nameof(WatermarkForeground));

        public IBrush? WatermarkForeground
        {
            get => GetValue(WatermarkForegroundProperty);
            set => SetValue(WatermarkForegroundProperty, value);
        }

        /// <summary>
        /// No default is registered, so the value is 0 until a style or binding sets it.
        /// </summary>
        public static readonly StyledProperty<double> WatermarkFontSizeProperty = AvaloniaProperty.Register<RTextBox, double>(nameof(WatermarkFontSize));

        public double WatermarkFontSize
        {
            get => GetValue(WatermarkFontSizeProperty);
            set => SetValue(WatermarkFontSizeProperty, value);
        }

        /// <summary>
        /// Replaces the base handling without calling it, and the state argument is ignored. Errors
        /// reported for other bound properties are dropped. For Text, the error is attached through
        /// DataValidationErrors, and a null error clears the shown error.
        /// </summary>
        protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state,
            Exception? error)
        {
            if (property == TextProperty)
            {
                DataValidationErrors.SetError(this, error);
            }
        }
    }
}

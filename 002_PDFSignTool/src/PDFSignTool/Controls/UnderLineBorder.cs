/*
 * A templated control that holds a text string, an inner background brush and an inner corner
 * radius as styled properties. It has no drawing or layout code of its own, so its appearance
 * comes entirely from whatever template is applied to it.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace PDFSignTool.Controls
{
    public class UnderLineBorder : TemplatedControl
    {
        /// <summary>
        /// TemplatedControl has no Text property, so the control registers its own string, which
        /// defaults to null.
        /// </summary>
        public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<UnderLineBorder, string?>(nameof(Text));

        public string? Text
        {
            get => GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly StyledProperty<IBrush?> IndoorBackgroundProperty = AvaloniaProperty.Register<UnderLineBorder, IBrush?>(nameof(IndoorBackground));

        public IBrush? IndoorBackground
        {
            get => GetValue(IndoorBackgroundProperty);
            set => SetValue(IndoorBackgroundProperty, value);
        }

        /// <summary>
        /// CornerRadius is a struct, so when unset every corner has a radius of zero.
        /// </summary>
        public static readonly StyledProperty<CornerRadius> IndoorCornerRadiusProperty = AvaloniaProperty.Register<UnderLineBorder, CornerRadius>(nameof(IndoorCornerRadius));

        public CornerRadius IndoorCornerRadius
        {
            get => GetValue(IndoorCornerRadiusProperty);
            set => SetValue(IndoorCornerRadiusProperty, value);
        }
    }
}

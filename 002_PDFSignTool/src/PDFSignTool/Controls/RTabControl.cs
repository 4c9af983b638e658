/*
 * Extends TabControl with styled properties for the header brushes in normal and selected state,
 * header width, height and background, content background, a thickness ratio and a logo bitmap.
 * Nothing in this class reads these values. Any visual effect therefore comes from a template or
 * style that binds to them. Each property is a static registration paired with a CLR wrapper that
 * reads and writes through GetValue and SetValue.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace PDFSignTool.Controls
{
    public class RTabControl : TabControl
    {
        /// <summary>
        /// Registered without a default, so an unset brush is null.
        /// </summary>
        public static readonly StyledProperty<IBrush?> HeadForegroundProperty = AvaloniaProperty.Register<RTabControl, IBrush?>(nameof(HeadForeground));

        /// <summary>
        /// The wrapper goes through the Avalonia property system, so setting it in code, a style or
        /// a binding all change the same stored value and raise change notifications.
        /// </summary>
        public IBrush? HeadForeground
        {
            get => GetValue(HeadForegroundProperty);
            set => SetValue(HeadForegroundProperty, value);
        }

        public static readonly StyledProperty<IBrush?> SelectHeadForegroundProperty = AvaloniaProperty.Register<RTabControl, IBrush?>(nameof(SelectHeadForeground));

        public IBrush? SelectHeadForeground
        {
            get => GetValue(SelectHeadForegroundProperty);
            set => SetValue(SelectHeadForegroundProperty, value);
        }

        /// <summary>
        /// With no registered default, HeadWidth and HeadHeight both read as 0 until something sets
        /// them.
        /// </summary>
        public static readonly StyledProperty<double> HeadWidthProperty = AvaloniaProperty.Register<RTabControl, double>(nameof(HeadWidth));

        public double HeadWidth
        {
            get => GetValue(HeadWidthProperty);
            set => SetValue(HeadWidthProperty, value);
        }

        public static readonly StyledProperty<double> HeadHeightProperty = AvaloniaProperty.Register<RTabControl, double>(nameof(HeadHeight));

        public double HeadHeight
        {
            get => GetValue(HeadHeightProperty);
            set => SetValue(HeadHeightProperty, value);
        }

        public static readonly StyledProperty<IBrush?> ContentBackgroundProperty = AvaloniaProperty.Register<RTabControl, IBrush?>(nameof(ContentBackground));

        public IBrush? ContentBackground
        {
            get => GetValue(ContentBackgroundProperty);
            set => SetValue(ContentBackgroundProperty, value);
        }

        public static readonly StyledProperty<IBrush?> HeadBackgroundProperty = AvaloniaProperty.Register<RTabControl, IBrush?>(nameof(HeadBackground));

        public IBrush? HeadBackground
        {
            get => GetValue(HeadBackgroundProperty);
            set => SetValue(HeadBackgroundProperty, value);
        }

        /// <summary>
        /// This is the only property here with a registered default, so it reads 1 rather than 0
        /// when unset.
        /// </summary>
        public static readonly StyledProperty<double> RatioThicknessProperty = AvaloniaProperty.Register<RTabControl, double>(nameof(RatioThickness), 1);

        public double RatioThickness
        {
            get => GetValue(RatioThicknessProperty);
            set => SetValue(RatioThicknessProperty, value);
        }

        /// <summary>
        /// The control only stores the Bitmap reference; it neither loads nor disposes the image.
        /// </summary>
        public static readonly StyledProperty<Bitmap?> LogoImageProperty = AvaloniaProperty.Register<RTabControl, Bitmap?>(nameof(LogoImage));

        public Bitmap? LogoImage
        {
            get => GetValue(LogoImageProperty);
            set => SetValue(LogoImageProperty, value);
        }
    }
}

/*
 * Declares attached brush and corner-radius properties that any Interactive element can carry, so
 * styles can read state-specific colors (hover, pressed, focus, mouse-over) from the element
 * instead of fixed values. Each property is registered with ControlAttachProperty as owner and
 * gets a static Set/Get pair that writes or reads the value on the element.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;


namespace PDFSignTool.Core
{
    /// <summary>
    /// Serves only as the owner type for registration; every member is static, so no instance is
    /// needed.
    /// </summary>
    public class ControlAttachProperty : AvaloniaObject
    {
        /// <summary>
        /// The owner is ControlAttachProperty and the host type is Interactive, so XAML writes it
        /// as ControlAttachProperty.HoverForeground on any Interactive element. The brush defaults
        /// to null while unset.
        /// </summary>
        public static readonly AttachedProperty<IBrush> HoverForegroundProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("HoverForeground", null);

        /// <summary>
        /// Avalonia's XAML finds attached properties through static SetX/GetX methods, so renaming
        /// these accessors breaks XAML use of the property named X.
        /// </summary>
        public static void SetHoverForeground(AvaloniaObject element, IBrush icon)
        {
            element.SetValue(HoverForegroundProperty, icon);
        }

        public static IBrush GetHoverForeground(AvaloniaObject element)
        {
            return element.GetValue(HoverForegroundProperty);
        }




        public static readonly AttachedProperty<IBrush> PressedForegroundProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("PressedForeground", null);

        public static void SetPressedForeground(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(PressedForegroundProperty, iBrush);
        }

        public static IBrush GetPressedForeground(AvaloniaObject element)
        {
            return element.GetValue(PressedForegroundProperty);
        }



        public static readonly AttachedProperty<IBrush> FocusBackgroundProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("FocusBackground", null);

        public static void SetFocusBackground(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(FocusBackgroundProperty, iBrush);
        }

        public static IBrush GetFocusBackground(AvaloniaObject element)
        {
            return element.GetValue(FocusBackgroundProperty);
        }



        public static readonly AttachedProperty<IBrush> FocusForegroundProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("FocusForeground", null);

        public static void SetFocusForeground(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(FocusForegroundProperty, iBrush);
        }

        public static IBrush GetFocusForeground(AvaloniaObject element)
        {
            return element.GetValue(FocusForegroundProperty);
        }



        public static readonly AttachedProperty<IBrush> MouseOverBackgroundProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("MouseOverBackground", null);

        public static void SetMouseOverBackground(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(MouseOverBackgroundProperty, iBrush);
        }

        public static IBrush GetMouseOverBackground(AvaloniaObject element)
        {
            return element.GetValue(MouseOverBackgroundProperty);
        }




        public static readonly AttachedProperty<IBrush> FocusBorderBrushProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("FocusBorderBrush", null);

        public static void SetFocusBorderBrush(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(FocusBorderBrushProperty, iBrush);
        }

        public static IBrush GetFocusBorderBrush(AvaloniaObject element)
        {
            return element.GetValue(FocusBorderBrushProperty);
        }


        public static readonly AttachedProperty<IBrush> MouseOverBorderBrushProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, IBrush>("MouseOverBorderBrush", null);

        public static void SetMouseOverBorderBrush(AvaloniaObject element, IBrush iBrush)
        {
            element.SetValue(MouseOverBorderBrushProperty, iBrush);
        }

        public static IBrush GetMouseOverBorderBrush(AvaloniaObject element)
        {
            return element.GetValue(MouseOverBorderBrushProperty);
        }


        /// <summary>
        /// Unlike the brush properties, this gives no explicit default, so an unset element reads
        /// default(CornerRadius), which is zero on every corner.
        /// </summary>
        public static readonly AttachedProperty<CornerRadius> CornerRadiusProperty =
            AvaloniaProperty.RegisterAttached<ControlAttachProperty, Interactive, CornerRadius>("CornerRadius");

        public static void SetCornerRadius(AvaloniaObject element, CornerRadius cornerRadius)
        {
            element.SetValue(CornerRadiusProperty, cornerRadius);
        }

        public static CornerRadius GetCornerRadius(AvaloniaObject element)
        {
            return element.GetValue(CornerRadiusProperty);
        }

    }
}

/*
 * Code-behind for a style collection whose constructor fills it from its paired XAML markup.
 */
using Avalonia.Controls.Templates;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace PDFSignToolPro.Styles;

public partial class CheckBox : Avalonia.Styling.Styles
{
    public CheckBox()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

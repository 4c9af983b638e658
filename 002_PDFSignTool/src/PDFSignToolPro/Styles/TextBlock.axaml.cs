/*
 * Style set for text blocks; the constructor populates it from the matching XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace PDFSignToolPro.Styles;

public partial class TextBlock : Avalonia.Styling.Styles
{
    public TextBlock()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

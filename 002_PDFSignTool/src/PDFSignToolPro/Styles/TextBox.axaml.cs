/*
 * Style collection for text boxes whose constructor loads its rules from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;

namespace PDFSignToolPro.Styles;

public partial class TextBox : Avalonia.Styling.Styles
{
    public TextBox()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

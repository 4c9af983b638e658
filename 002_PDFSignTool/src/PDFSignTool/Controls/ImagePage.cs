using Avalonia.Controls;

namespace PDFSignTool.Controls;

/// <summary>
/// Image that carries the page number it was created with; the number cannot change afterwards.
/// </summary>
internal class ImagePage : Image
{
    private readonly int _number;

    public ImagePage(int number)
    {
        _number = number;
    }

    public int PageNumber
    {
        get { return _number; }
    }
} 

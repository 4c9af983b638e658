/*
 * Immutable width and height pair, used for page sizes and signature bounds.
 */
namespace PDFSignTool.Models
{
    public class Rectangle
    {
        public double Width { get; }
        public double Height { get; }

        public Rectangle(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}

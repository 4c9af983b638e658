/*
 * Places a visible signature on a page by its lower-left anchor point and an optional box size.
 */
namespace PDFSignTool.Models
{
    public class SignLocation
    {
        public Point LeftBottom { get; set; }
        public Rectangle? Bound { get; set; }
    }

    /// <summary>
    /// Point is a struct, so assigning LeftBottom copies the coordinates rather than sharing them.
    /// </summary>
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }


        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

/*
 * Adapts one MuPDF page to IPage, reporting its zoomed size and rendering it to PNG bytes through
 * the owning document.
 */
using System.IO;
using MuPDFCore;

namespace PDFSignTool.Models
{
    public class PdfPage : IPage
    {
        private readonly MuPDFPage page;
        private readonly MuPDFDocument pdf;

        public PdfPage(MuPDFPage page, MuPDFDocument pdf)
        {
            this.page = page;
            this.pdf = pdf;
        }

        /// <summary>
        /// The page bounds are scaled by zoom and rounded; for example, a 595 by 842 page at zoom 2
        /// gives about 1190 by 1684.
        /// </summary>
        public Rectangle Bounds(double zoom = 1)
        {
            var rect = page.Bounds.Round(zoom);
            return new Rectangle(rect.Width, rect.Height);
        }

        /// <summary>
        /// Renders this page by number through the document into memory and returns a complete RGB
        /// PNG file as bytes.
        /// </summary>
        public byte[] Raw(double zoom)
        {
            using var ms = new MemoryStream();
            pdf.WriteImage(page.PageNumber, zoom, PixelFormats.RGB, ms,
                RasterOutputFileTypes.PNG, true);
            return ms.ToArray();
        }
    }
}

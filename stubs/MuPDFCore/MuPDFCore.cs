// Stand-in for MuPDFCore: a PDF's pages, their size in page units and PNG rendering, handing the
// work on to Docnet.Core (PDFium) and writing the PNG with SkiaSharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Docnet.Core;
using Docnet.Core.Models;
using SkiaSharp;

namespace MuPDFCore
{
    public enum InputFileTypes { PDF }

    public enum PixelFormats { RGB, RGBA }

    public enum RasterOutputFileTypes { PNG }

    /// <summary>The rendering context; Docnet keeps one PDFium library per process.</summary>
    public class MuPDFContext : IDisposable
    {
        /// <summary>
        /// storeLimit is ignored in this stub, while MuPDFCore uses it to cap the resource cache of
        /// its native context.
        /// </summary>
        public MuPDFContext(long storeLimit)
        {
        }

        public void Dispose()
        {
        }
    }

    public class MuPDFDocument : IDisposable
    {
        private readonly byte[] data;

        public MuPDFDocument(MuPDFContext context, byte[] data, InputFileTypes fileType)
        {
            this.data = data;
            var pages = new List<MuPDFPage>();
            using (var reader = DocLib.Instance.GetDocReader(data, new PageDimensions(1.0)))
            {
                for (int i = 0; i < reader.GetPageCount(); i++)
                {
                    using var page = reader.GetPageReader(i);
                    pages.Add(new MuPDFPage(i, new Rectangle(page.GetPageWidth(), page.GetPageHeight())));
                }
            }
            Pages = new MuPDFPageCollection(pages);
        }

        public MuPDFPageCollection Pages { get; }

        /// <summary>Renders a 0-based page at zoom (1 = one pixel per point) on white and writes it to the stream.</summary>
        public void WriteImage(int pageNumber, double zoom, PixelFormats pixelFormat, Stream destination,
            RasterOutputFileTypes fileType, bool includeAnnotations = true)
        {
            using var reader = DocLib.Instance.GetDocReader(data, new PageDimensions(zoom));
            using var page = reader.GetPageReader(pageNumber);
            int width = page.GetPageWidth(), height = page.GetPageHeight();
            byte[] bgra = includeAnnotations ? page.GetImage(RenderFlags.RenderAnnotations) : page.GetImage();

            using var rendered = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            System.Runtime.InteropServices.Marshal.Copy(bgra, 0, rendered.GetPixels(), bgra.Length);
            // pixelFormat is ignored: the output is always RGBA flattened onto white, whereas
            // MuPDFCore writes an RGB image without alpha when RGB is asked for.
            using var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
            surface.Canvas.Clear(SKColors.White);
            surface.Canvas.DrawBitmap(rendered, 0, 0);
            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            png.SaveTo(destination);
        }

        /// <summary>
        /// An empty body here: MuPDFCore's Dispose frees the native document, while this stub holds
        /// only the byte array.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class MuPDFPageCollection : IEnumerable<MuPDFPage>
    {
        private readonly List<MuPDFPage> pages;

        internal MuPDFPageCollection(List<MuPDFPage> pages)
        {
            this.pages = pages;
        }

        public int Length => pages.Count;

        public MuPDFPage this[int index] => pages[index];

        public IEnumerator<MuPDFPage> GetEnumerator() => pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => pages.GetEnumerator();
    }

    public class MuPDFPage
    {
        internal MuPDFPage(int pageNumber, Rectangle bounds)
        {
            PageNumber = pageNumber;
            Bounds = bounds;
        }

        /// <summary>0-based.</summary>
        public int PageNumber { get; }

        /// <summary>In page units (points).</summary>
        public Rectangle Bounds { get; }
    }

    public readonly struct Rectangle
    {
        public Rectangle(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }

        /// <summary>The size times zoom, rounded to whole pixels.</summary>
        public RoundedRectangle Round(double zoom) =>
            new RoundedRectangle((int)Math.Round(Width * zoom), (int)Math.Round(Height * zoom));
    }

    public readonly struct RoundedRectangle
    {
        public RoundedRectangle(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}

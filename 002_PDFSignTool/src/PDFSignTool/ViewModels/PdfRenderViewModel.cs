/*
 * Renders a PDF's pages on demand at a chosen zoom and remembers which pages are already rendered.
 * InitialDocument must be called first to set the document and the first page's size at zoom 1.0.
 * SetZoomFactor must follow before PagesToRender or RenderPage, because it creates the render
 * tracker. PagesToRender picks the window of pages not yet drawn, and RenderPage produces each
 * one's raw buffer and marks it as done.
 */
using PDFSignTool.Models;
using Rectangle = PDFSignTool.Models.Rectangle;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace PDFSignTool.ViewModels
{
    public class PdfRenderViewModel : ReactiveObject, IDisposable
    {
        private readonly SerialDisposable disposer = new SerialDisposable();
        private IDocument document;
        private RenderTracer tracer;

        private double zoom;
        private int pagesPerView;

        public int PageCount => document.Pages.Count;
        public double PageWidth { get; private set; }
        public double PageHeight { get; private set; }

        public void InitialDocument(IDocument document)
        {
            this.document = document;
            // SerialDisposable disposes the previously held document when a new one is assigned,
            // and disposes the current one in Dispose.
            disposer.Disposable = document;

            var page = document.Pages.First();
            PageWidth = page.Bounds(1.0).Width;
            PageHeight = page.Bounds(1.0).Height;
        }

        public void SetZoomFactor(double zoom, int pagesPerView)
        {
            this.zoom = zoom;
            this.pagesPerView = pagesPerView;

            // A fresh tracker marks every page as unrendered, so buffers made at the old zoom are
            // requested again at the new one.
            tracer = new RenderTracer(PageCount);
        }

        public List<Rectangle> GetPageSizes()
        {
            return document.Pages.Select(i => i.Bounds(zoom))
                .Select(i => new Rectangle(i.Width, i.Height))
                .ToList();
        }

        public IObservable<int> PagesToRender(int page)
        {
            // The page argument is 1-based while the tracker is 0-based. For example, page 3 of 10
            // with 4 pages per view gives firstPage 2, amount 8 and candidates 2 to 5; page 9
            // gives only 8 and 9.
            var firstPage = page < 1 ? page : (page - 1);
            var amount = PageCount - firstPage;
            return Observable.Range(firstPage, Math.Min(pagesPerView, amount))
                .Where(p => tracer.IsRendered(p) == false);
        }

        public (int page, byte[] buffer) RenderPage(int page)
        {
            var buffer = document.Pages[page].Raw(zoom);
            // The page is marked after its buffer is produced, so a page whose Raw call throws
            // stays unrendered.
            tracer.MarkAsRendered(page);
            return (page, buffer);
        }

        public void Dispose()
        {
            disposer.Dispose();
        }

        private class RenderTracer
        {
            private readonly bool[] rendered;
            public RenderTracer(int pageCount)
            {
                this.rendered = new bool[pageCount];
            }

            public bool IsRendered(int page)
            {
                return rendered[page];
            }

            public void MarkAsRendered(int page)
            {
                rendered[page] = true;
            }
        }
    }
}

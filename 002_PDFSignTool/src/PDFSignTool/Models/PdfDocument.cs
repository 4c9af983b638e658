/*
 * Reads a whole PDF file into memory, opens it with MuPDF and wraps each page as an IPage that
 * renders through the shared document. The context and document stay open until Dispose, and the
 * page wrappers depend on them, so they stop working once the document is disposed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MuPDFCore;

namespace PDFSignTool.Models
{
    public class PdfDocument : IDocument
    {
        private readonly MuPDFContext context;
        private readonly MuPDFDocument pdf;
        private readonly List<IPage> pages;

        public PdfDocument(string file)
        {
            // 1024 * 256 * 1024 is 268,435,456 bytes, that is 256 MiB, given to the MuPDF context.
            context = new MuPDFContext(1024 * 256 * 1024);
            // If reading, opening or page wrapping throws, the context is disposed here, because
            // Dispose is never called on an object whose constructor failed; the exception is then
            // rethrown.
            try
            {
                pdf = new MuPDFDocument(context, RawFile(file), InputFileTypes.PDF);
                pages = pdf.Pages.Select(p => new PdfPage(p, pdf)).Cast<IPage>().ToList();
            }
            catch
            {
                context.Dispose();
                throw;
            }
        }

        public List<IPage> Pages => pages;

        public void Dispose()
        {
            pdf.Dispose();
            context.Dispose();
        }

        private static byte[] RawFile(string file) => File.ReadAllBytes(file);
    }
}

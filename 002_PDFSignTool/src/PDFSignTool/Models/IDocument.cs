using System;
using System.Collections.Generic;

namespace PDFSignTool.Models
{
    public interface IDocument : IDisposable
    {
        List<IPage> Pages { get; }
    }

    public interface IPage
    {
        /// <summary>The page size times zoom.</summary>
        Rectangle Bounds(double zoom = 1);

        /// <summary>The page rendered as PNG bytes at the zoom.</summary>
        byte[] Raw(double zoom);
    }
}

/*
 * Holds shared static settings for the app. These are the file-dialog filters for certificates,
 * images and PDFs, the zoom percentages, and the version of the running assembly. Each filter list
 * wraps one FileDialogFilter, whose Name is the label the user sees and whose extensions are
 * written without a leading dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using System.Reflection;

namespace PDFSignTool.Common
{
    public static class Constants
    {
        /// <summary>
        /// 支持的证书格式
        /// </summary>
        public static readonly List<FileDialogFilter> Pfx = new()
        {
            new FileDialogFilter()
            {
                Name = "证书文件",
                Extensions = new List<string>(){ "pfx", "p12" }
            },
        };

        /// <summary>
        /// Uses the same label as Pfx but admits only .cer, so a dialog given this list cannot pick
        /// a .pfx or .p12 file.
        /// </summary>
        public static readonly List<FileDialogFilter> Cer = new()
        {
            new FileDialogFilter()
            {
                Name = "证书文件",
                Extensions = new List<string>(){ "cer" }
            },
        };

        /// <summary>
        /// 支持的图片格式
        /// </summary>
        public static readonly List<FileDialogFilter> Img = new()
        {
            new FileDialogFilter()
            {
                Name = "图片文件",
                Extensions = new List<string>(){ "png", "jpg", "gif" }
            },
        };

        /// <summary>
        /// 支持的 PDF 文件格式
        /// </summary>
        public static readonly List<FileDialogFilter> Pdf = new()
        {
            new FileDialogFilter()
            {
                Name = "PDF文件",
                Extensions = new List<string>(){ "pdf" }
            },
        };

        /// <summary>
        /// 缩放比例选项
        /// </summary>
        public static readonly List<int> ScaleOptions = new() { 25, 50, 100, 125, 150, 175, 200, 400 };

        /// <summary>
        /// Both bounds are recomputed from ScaleOptions on each access, so they follow any edit to
        /// the list. With the values shown they are 25 and 400. An empty list would make Min and
        /// Max throw InvalidOperationException.
        /// </summary>
        public static int MinScale => ScaleOptions.Min();

        public static int MaxScale => ScaleOptions.Max();

        /// <summary>
        /// 获取程序版本
        /// </summary>
        public static Version Version => Assembly.GetExecutingAssembly().GetName().Version!;
    }
}

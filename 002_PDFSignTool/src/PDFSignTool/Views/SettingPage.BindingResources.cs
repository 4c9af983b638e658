/*
 * Holds shared static converters, validation rules and item templates for SettingPage's bindings,
 * created once per type and reused by every instance. Each template builds a left-padded Border
 * around a TextBlock whose properties bind by name to the item it displays.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using System.Reactive.Disposables;
using ReactiveUI;
using PDFSignTool.ViewModels;
using Avalonia;
using NLog;
using PDFSignTool.Models;
using ReactiveUI.Validation.Extensions;
using PDFSignTool.Common;
using Avalonia.Platform.Storage;
using PDFSignTool.Controls;
using TelneLia.Core.Lang;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using PDFSignTool.Converters;
using PDFSignTool.Validations;

namespace PDFSignTool.Views
{
    public partial class SettingPage : UserControl
    {
        /// <summary>
        /// A composite format string, so "Size" becomes "Size :".
        /// </summary>
        private const string LabelFormat = "{0} :";

        public static readonly EnumToBooleanConverter EnumToBoolean = new EnumToBooleanConverter();

        public static readonly ColorToBrushConverter ColorToBrush = new ColorToBrushConverter();

        public static readonly SuffixRule SuffixValidation = new SuffixRule();

        public static readonly NumberValdations NumberValidation = new NumberValdations();

        public static readonly SizeRule SizeValidation = new SizeRule();

        /// <summary>
        /// The Binding has no source, so it resolves "DisplayValue" against each item as the
        /// TextBlock's data context.
        /// </summary>
        public static readonly FuncDataTemplate<object> DisplayValueTemplate = new FuncDataTemplate<object>((item, scope) =>
            new Border
            {
                Padding = new Thickness(5, 0, 0, 0),
                Child = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    [!TextBlock.TextProperty] = new Binding("DisplayValue")
                }
            });

        /// <summary>
        /// Each entry is drawn in its own face: "FontName" supplies the text and "FontFamily" the
        /// family used to render it.
        /// </summary>
        public static readonly FuncDataTemplate<object> FontItemTemplate = new FuncDataTemplate<object>((item, scope) =>
            new Border
            {
                Padding = new Thickness(5, 0, 0, 0),
                Child = new TextBlock
                {
                    [!TextBlock.FontFamilyProperty] = new Binding("FontFamily"),
                    VerticalAlignment = VerticalAlignment.Center,
                    [!TextBlock.TextProperty] = new Binding("FontName")
                }
            });
    }
}

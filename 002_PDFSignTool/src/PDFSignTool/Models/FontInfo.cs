/*
 * Bindable font entry whose FontFamily, FontName and Path raise change notifications through
 * ReactiveUI's Reactive attribute.
 */
using Avalonia.Media;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Xml.Serialization;

namespace PDFSignTool.Models
{
    public class FontInfo : ReactiveObject
    {
        /// <summary>
        /// FontFamily is excluded from XML serialization, so only FontName and Path are written,
        /// and FontFamily is null after loading.
        /// </summary>
        [XmlIgnore]
        [Reactive]
        public FontFamily? FontFamily { get; set; }

        [Reactive]
        public string FontName { get; set; }

        [Reactive]
        public string Path { get; set; }

        /// <summary>
        /// Empty strings keep the non-nullable name and path from starting as null.
        /// </summary>
        public FontInfo()
        {
            FontName = "";
            Path = "";
        }
    }
}

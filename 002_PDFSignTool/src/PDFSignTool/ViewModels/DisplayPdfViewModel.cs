/*
 * Declares a view model that adds no state or behavior of its own beyond its ViewModelBase base
 * class.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PDFSignTool.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Avalonia.Media.Imaging;
using System.Reactive.Concurrency;
using Bitmap = Avalonia.Media.Imaging.Bitmap;

namespace PDFSignTool.ViewModels
{
    public class DisplayPdfViewModel : ViewModelBase
    {

        public DisplayPdfViewModel()
        {
        }
    }
}

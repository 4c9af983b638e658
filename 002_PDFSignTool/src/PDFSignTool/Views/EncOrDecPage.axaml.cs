using Avalonia.ReactiveUI;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;

namespace PDFSignTool.Views;

public partial class EncOrDecPage : ReactiveUserControl<EncOrDecPageViewModel>
{
    public EncOrDecPage()
    {
        // The child views and their view models exist once the XAML is loaded.
        InitializeComponent();
        ViewModel = new EncOrDecPageViewModel(CertSetupView.ViewModel!, PdfSetupView.ViewModel!);
    }

    public EncOrDecConfig GetEncOrDecConfig()
    {
        return new EncOrDecConfig(ViewModel!);
    }
}

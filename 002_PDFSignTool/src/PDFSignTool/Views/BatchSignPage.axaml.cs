/*
 * Batch signing page that builds its view model from the seal, PDF and sign setup child views,
 * hides the register prompt on each activation, and turns the current settings into a batch
 * config.
 */
using Avalonia.Input;
using Avalonia.ReactiveUI;
using TelneLia.Core.Helper;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using ReactiveUI;

namespace PDFSignTool.Views;

public partial class BatchSignPage : ReactiveUserControl<BatchSignPageViewModel>
{
    public BatchSignPage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, since the child views that supply these view models are
        // created there.
        ViewModel = new BatchSignPageViewModel(SealSetupView.ViewModel,
            PdfSetupView.ViewModel, SignSetupView.ViewModel);

        this.WhenActivated(disposables =>
        {
            ViewModel.ShowRegister(false);
        });
    }

    public BatchSignConfig GetSignConfiguration()
    {
        return new BatchSignConfig(ViewModel);
    }

    private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        FileDialogHelper.OpenFile("https://www.vendor-site.example/contact/index.htm");
    }

    private void Register_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        RegisterPage registerPage = new();
        registerPage.ShowDialog(App.MainWindow);
    }
}

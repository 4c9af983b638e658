/*
 * Avalonia view for visual signing: it loads its XAML, hides the invisible-sign checkbox, builds
 * its view model from the seal, sign and open-PDF child panels' view models, and turns that view
 * model into a signing configuration on request.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using TelneLia.Core.Helper;
using PDFSignTool.ViewModels;

namespace PDFSignTool.Views;

public partial class VisualSignPage : ReactiveUserControl<VisualSignPageViewModel>
{
    public VisualSignPage()
    {
        this.InitializeComponent(loadXaml: true);
        //隐藏自动识别签字为空选
        this.SignSetupView.InvisibleSignCheck.IsVisible = false;
        //构建vm
        ViewModel = new VisualSignPageViewModel(this.SealSetupView.ViewModel, this.SignSetupView.ViewModel,
            this.OpenPdfView.ViewModel);
    }

    public Models.VisualSignConfig GetSignConfiguration()
    {
        // The null-forgiving operator relies on the constructor having set ViewModel.
        return new Models.VisualSignConfig(ViewModel!);
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        FileDialogHelper.OpenFile("https://www.vendor.example/contact/index.htm");
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using PDFSignTool.Common;
using PDFSignTool.ViewModels;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;

namespace PDFSignTool.Views;

public partial class SealSetup : ReactiveUserControl<SealSetupViewModel>
{
    public SealSetup()
    {
        this.WhenActivated(disposables =>
        {
            this.BindInteraction(ViewModel, vm => vm.PromptSelectFromFile, SelectFromFileDialog)
                .DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.PromptSelectFromStore, SelectFromStoreDialog)
                .DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.PromptSelectSeal, SelectSealDialog)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.SelectFromFile, v => v.SelectFromFileBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SelectFromStore, v => v.SelectFromStoreBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SelectSeal, v => v.SelectSealBtn).DisposeWith(disposables);

            this.WhenAnyValue(v => v.ViewModel!.CertIdentifier)
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(this, v => v.CertificatePathTxt.Text)
                .DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.CertPassword, v => v.CertPasswordTxt.Text).DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.ShowImageOnly, v => v.ShowImageOnlyCheck.IsChecked).DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.SealImage, v => v.SealImageTxt.Text).DisposeWith(disposables);
            // The preview shows the chosen seal while its file exists.
            this.OneWayBind(ViewModel, vm => vm.SealImage, v => v.SealPreview.Source,
                path => File.Exists(path) ? new Bitmap(path) : null).DisposeWith(disposables);

            this.BindValidation(ViewModel, vm => vm.CertIdentifier, v => v.CertPathError.Text)
                .DisposeWith(disposables);
            this.BindValidation(ViewModel, vm => vm.SealImage, v => v.SealImageError.Text)
                .DisposeWith(disposables);
        });

        InitializeComponent();

        ViewModel = new SealSetupViewModel();
    }

    private async Task SelectFromFileDialog(IInteractionContext<Unit, string?> context)
    {
        var dialog = new OpenFileDialog() { AllowMultiple = false, Filters = Constants.Pfx };
        var files = await dialog.ShowAsync(App.MainWindow!);
        context.SetOutput(files?.FirstOrDefault());
    }

    private async Task SelectSealDialog(IInteractionContext<Unit, string?> context)
    {
        var dialog = new OpenFileDialog() { AllowMultiple = false, Filters = Constants.Img };
        var files = await dialog.ShowAsync(App.MainWindow!);
        context.SetOutput(files?.FirstOrDefault());
    }

    /// <summary>
    /// Offers the user store's certificates that can sign: those with an RSA private key.
    /// </summary>
    private async Task SelectFromStoreDialog(IInteractionContext<Unit, X509Certificate2?> context)
    {
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadOnly);
        var signCerts = new X509Certificate2Collection(store.Certificates
            .Where(c => c.HasPrivateKey && c.GetRSAPrivateKey() != null).ToArray());
        var selectCerts = X509Certificate2UI.SelectFromCollection(signCerts, "请选择证书", "", X509SelectionFlag.SingleSelection);
        context.SetOutput(selectCerts.Count > 0 ? selectCerts[0] : null);
        await Task.CompletedTask;
    }
}

/*
 * Lets the user choose a signing certificate and password and then run an encrypt or decrypt
 * action, with all decisions left to CertSetupViewModel. While the view is active, it binds that
 * view model's commands to buttons. It also binds the view model's interactions to handlers that
 * open file pickers or a certificate-store picker, show a message box, or fetch config from the
 * enclosing page. The certificate and password properties, with their validation messages, are
 * bound to text boxes. Each handler answers its interaction with SetOutput, which returns the
 * result to the view model awaiting it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using PDFSignTool.Common;
using PDFSignTool.Controls;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;

namespace PDFSignTool.Views;

public class CertSetup : ReactiveUserControl<CertSetupViewModel>
{
    internal GoodRadioButton RbtnEncrypt;
    internal GoodRadioButton RbtnDecrypt;
    internal RTextBox CertificatePathTxt;
    internal Button SelectFromFileBtn;
    internal Button SelectCerFromFileBtn;
    internal Button SelectFromStoreBtn;
    internal TextBlock CertPathError;
    internal TextBlock CertPasswordLabel;
    internal RTextBox CertPasswordTxt;
    internal Button BtnExecute;
    internal TextBlock CertPasswordError;


    public CertSetup()
    {
        // These bindings are made on each activation and disposed on deactivation, so they exist
        // only while the view is attached.
        this.WhenActivated(disposables =>
        {
            this.BindInteraction(ViewModel, vm => vm.PromptSelectFromFile, SelectFromFileDialog)
                .DisposeWith(disposables);

            this.BindInteraction(ViewModel, vm => vm.PromptSelectCerFromFile, SelectCerFromFileDialog)
                .DisposeWith(disposables);

            this.BindInteraction(ViewModel, vm => vm.PromptSelectFromStore, SelectFromStoreDialog)
                .DisposeWith(disposables);

            this.BindInteraction(ViewModel, vm => vm.EncOrDecDoneAction, EncOrDecDone)
                .DisposeWith(disposables);
            
            this.BindInteraction(ViewModel, vm => vm.GetEncOrDecConfig, GetEncOrDecConfig)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.SelectFromFile, v => v.SelectFromFileBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SelectCerFromFile, v => v.SelectCerFromFileBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SelectFromStore, v => v.SelectFromStoreBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.EncOrDecAction, v => v.BtnExecute).DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.EncryptTypeChanged, v => v.RbtnEncrypt).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.EncryptTypeChanged, v => v.RbtnDecrypt).DisposeWith(disposables);

            // The certificate text box is one-way, filled from whichever picker set
            // CertIdentifier, and ObserveOn keeps the update on the UI thread even if the change
            // arrives from another thread.
            this.WhenAnyValue(v => v.ViewModel!.CertIdentifier)
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(this, v => v.CertificatePathTxt.Text)
                .DisposeWith(disposables);

            // The password is two-way, so typing updates the view model and re-runs its
            // validation.
            this.Bind(ViewModel, vm => vm.CertPassword, v => v.CertPasswordTxt.Text).DisposeWith(disposables);

            this.BindValidation(ViewModel, vm => vm.CertIdentifier, v => v.CertPathError.Text)
                .DisposeWith(disposables);
            this.BindValidation(ViewModel, vm => vm.CertPassword, v => v.CertPasswordError.Text)
                .DisposeWith(disposables);
        });

        InitializeComponent();

        ViewModel = new CertSetupViewModel();
    }

    /// <summary>
    /// Passing false skips loading XAML and only re-resolves the named fields; a name that is not
    /// found, or a missing name scope, leaves that field null.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        var nameScope = this.FindNameScope();
        RbtnEncrypt = nameScope?.Find<GoodRadioButton>("RbtnEncrypt");
        RbtnDecrypt = nameScope?.Find<GoodRadioButton>("RbtnDecrypt");
        CertificatePathTxt = nameScope?.Find<RTextBox>("CertificatePathTxt");
        SelectFromFileBtn = nameScope?.Find<Button>("SelectFromFileBtn");
        SelectCerFromFileBtn = nameScope?.Find<Button>("SelectCerFromFileBtn");
        SelectFromStoreBtn = nameScope?.Find<Button>("SelectFromStoreBtn");
        CertPathError = nameScope?.Find<TextBlock>("CertPathError");
        CertPasswordLabel = nameScope?.Find<TextBlock>("CertPasswordLabel");
        CertPasswordTxt = nameScope?.Find<RTextBox>("CertPasswordTxt");
        BtnExecute = nameScope?.Find<Button>("BtnExecute");
        CertPasswordError = nameScope?.Find<TextBlock>("CertPasswordError");
    }

    private async Task SelectFromFileDialog(IInteractionContext<Unit, string?> context)
    {
        var dialog = new OpenFileDialog() { AllowMultiple = false };
        dialog.Filters = Constants.Pfx;
        var files = await dialog.ShowAsync(App.MainWindow!);
        // Returns the single chosen path, or null when the dialog is cancelled.
        context.SetOutput(files?.FirstOrDefault());
    }

    private async Task SelectCerFromFileDialog(IInteractionContext<Unit, string?> context)
    {
        var dialog = new OpenFileDialog() { AllowMultiple = false };
        dialog.Filters = Constants.Cer;
        var files = await dialog.ShowAsync(App.MainWindow!);
        context.SetOutput(files?.FirstOrDefault());
    }

    private async Task SelectFromStoreDialog(
        IInteractionContext<Unit, X509Certificate2?> context)
    {
        var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadOnly);
        // Only certificates kept by FilterUKeyCerts are offered, and single selection returns at
        // most one.
        var selectCerts = X509Certificate2UI.SelectFromCollection(FilterUKeyCerts(store.Certificates),
            "请选择证书",
            "",
            X509SelectionFlag.SingleSelection);
        if (selectCerts != null && selectCerts.Count > 0)
        {
            context.SetOutput(selectCerts[0]);
        }
        else
        {
            // Null tells the view model nothing was picked.
            context.SetOutput(null);
        }

        // The picker runs synchronously, so awaiting a completed task only satisfies the async
        // signature.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Keeps a certificate only if its private key is an RSACng key whose provider name lacks
    /// "Microsoft", or whose provider is the Microsoft smart card key storage provider. For
    /// example, an RSA key in the Microsoft Software Key Storage Provider is dropped while a smart
    /// card provider key is kept, and keys with no provider are dropped.
    /// </summary>
    private X509Certificate2Collection FilterUKeyCerts(X509Certificate2Collection certs)
    {
        var ukeyCerts = new X509Certificate2Collection();
        foreach (var cer in certs)
        {
            // An exception while reading one certificate's key leaves that certificate out without
            // stopping the loop.
            try
            {
                if (cer.HasPrivateKey)
                {
                    if (cer.PrivateKey is RSACng { Key: var key })
                    {
                        if (key.Provider?.Provider.Contains("Microsoft") == false ||
                            CngProvider.MicrosoftSmartCardKeyStorageProvider.Equals(key.Provider))
                        {
                            ukeyCerts.Add(cer);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return ukeyCerts;
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        TelneLia.Core.Helper.FileDialogHelper.OpenFile("https://shop.example/ApplyForClient.html");
    }

    private async Task GetEncOrDecConfig(IInteractionContext<Unit, EncOrDecConfig> context)
    {
        // Requires this control to sit inside an EncOrDecPage in the visual tree, since the config
        // is read from that page.
        var encOrDecPage = this.FindAncestorOfType<EncOrDecPage>();
        context.SetOutput(encOrDecPage!.GetEncOrDecConfig());
        await Task.CompletedTask;
    }

    private async Task EncOrDecDone(IInteractionContext<string, Unit> context)
    {
        // The interaction stays pending until the message box closes, so the view model resumes
        // only after the user dismisses it.
        await Controls.MessageBox.Show(App.MainWindow, context.Input);
        context.SetOutput(Unit.Default);
    }
}

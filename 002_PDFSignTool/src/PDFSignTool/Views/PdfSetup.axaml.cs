using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using TelneLia.Core.Helper;
using PDFSignTool.Common;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using ReactiveUI;

namespace PDFSignTool.Views;

public partial class PdfSetup : ReactiveUserControl<PdfSetupViewModel>
{
    public PdfSetup()
    {
        this.WhenActivated(disposables =>
        {
            this.BindInteraction(ViewModel, vm => vm.PromptSelectFiles, SelectFilesDialog)
                .DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.PromptSelectFolder, SelectFolderDialog)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.SelectFiles, v => v.AddFilesBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SelectFolder, v => v.AddFolderBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.RemoveSelectedPdfs, v => v.RemoveBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.ClearPdfList, v => v.ClearBtn).DisposeWith(disposables);

            this.OneWayBind(ViewModel, vm => vm.Pdfs, v => v.PdfGrid.ItemsSource).DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.Selected, v => v.PdfGrid.SelectedItem).DisposeWith(disposables);
        });

        InitializeComponent();

        ViewModel = new PdfSetupViewModel();
    }

    private async Task SelectFilesDialog(IInteractionContext<Unit, string[]?> context)
    {
        var dialog = new OpenFileDialog() { AllowMultiple = true, Filters = Constants.Pdf };
        context.SetOutput(await dialog.ShowAsync(App.MainWindow!));
    }

    private async Task SelectFolderDialog(IInteractionContext<Unit, string?> context)
    {
        var dialog = new OpenFolderDialog();
        context.SetOutput(await dialog.ShowAsync(App.MainWindow!));
    }

    /// <summary>
    /// A succeeded row's description is its output: open the folder that holds it.
    /// </summary>
    private void Description_OnTapped(object? sender, TappedEventArgs e)
    {
        if ((sender as Control)?.DataContext is SignPdfItem { Succeed: true } item && File.Exists(item.Description))
        {
            FileDialogHelper.OpenFile(Path.GetDirectoryName(item.Description)!);
        }
    }
}

using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using ReactiveUI;

namespace PDFSignTool.Views;

public partial class SignSetup : ReactiveUserControl<SignSetupViewModel>
{
    public SignSetup()
    {
        this.WhenActivated(disposables =>
        {
            this.Bind(ViewModel, vm => vm.InvisibleSign, v => v.InvisibleSignCheck.IsChecked).DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.LockAfterSign, v => v.LockAfterSignCheck.IsChecked).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SignWrapper, v => v.SignBtn).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.GotoSetting, v => v.GotoSettingBtn).DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.GotoSettingAction, SignSetupSimple.GotoSettingPage).DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.GetSignConfiguration, GetSignConfiguration).DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.SignDoneAction, SignDone).DisposeWith(disposables);
        });

        InitializeComponent();

        ViewModel = new SignSetupViewModel();
    }

    /// <summary>The batch page that holds this view builds the configuration.</summary>
    private async Task GetSignConfiguration(IInteractionContext<Unit, BatchSignConfig?> context)
    {
        context.SetOutput(this.FindAncestorOfType<BatchSignPage>()?.GetSignConfiguration());
        await Task.CompletedTask;
    }

    private async Task SignDone(IInteractionContext<string, Unit> context)
    {
        await Controls.MessageBox.Show(App.MainWindow, context.Input);
        context.SetOutput(Unit.Default);
    }
}

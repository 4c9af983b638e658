using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.ReactiveUI;
using PDFSignTool.ViewModels;
using ReactiveUI;

namespace PDFSignTool.Views;

public partial class SignSetupSimple : ReactiveUserControl<SignSetupSimpleViewModel>
{
    public SignSetupSimple()
    {
        this.WhenActivated(disposables =>
        {
            this.Bind(ViewModel, vm => vm.InvisibleSign, v => v.InvisibleSignCheck.IsChecked).DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.LockAfterSign, v => v.LockAfterSignCheck.IsChecked).DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.GotoSetting, v => v.GotoSettingBtn).DisposeWith(disposables);
            this.BindInteraction(ViewModel, vm => vm.GotoSettingAction, GotoSettingPage).DisposeWith(disposables);
        });

        InitializeComponent();

        ViewModel = new SignSetupSimpleViewModel();
    }

    internal static async Task GotoSettingPage(IInteractionContext<Unit, Unit> context)
    {
        (App.MainWindow as MainWindow)?.GotoSettingPage();
        context.SetOutput(Unit.Default);
        await Task.CompletedTask;
    }
}

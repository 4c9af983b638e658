/*
 * Holds the two quick signing options, invisible signature and lock after signing. It also offers
 * a command that asks the view, through an interaction, to open the full settings.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Disposables;

namespace PDFSignTool.ViewModels
{
    public class SignSetupSimpleViewModel : ViewModelBase
    {
        [Reactive] public bool InvisibleSign { get; set; }
        [Reactive] public bool LockAfterSign { get; set; }

        public Interaction<Unit, Unit> GotoSettingAction { get; }
        public ReactiveCommand<Unit, Unit> GotoSetting { get; }

        public SignSetupSimpleViewModel()
        {

            GotoSettingAction = new Interaction<Unit, Unit>();
            // The command completes when the view's handler for GotoSettingAction completes.
            GotoSetting = ReactiveCommand.CreateFromObservable(() =>
            {
                return GotoSettingAction.Handle(default);
            });
        }
    }
}

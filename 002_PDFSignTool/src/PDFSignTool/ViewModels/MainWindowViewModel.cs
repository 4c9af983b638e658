/*
 * Each time this view model activates, it calls TempFileManager.DeleteAll and schedules
 * TempFileManager.Save for deactivation.
 */
using TelneLia.Core.Helper;
using ReactiveUI;
using System.Reactive.Disposables;


namespace PDFSignTool.ViewModels;

public class MainWindowViewModel : ViewModelBase
{
    public MainWindowViewModel()
    {
        this.WhenActivated(disposables =>
        {
            TempFileManager.DeleteAll();
            // Tying this disposable to the activation's disposables delays Save until ReactiveUI
            // ends this activation.
            Disposable
            .Create(() => TempFileManager.Save())
            .DisposeWith(disposables);
        });

    }
}

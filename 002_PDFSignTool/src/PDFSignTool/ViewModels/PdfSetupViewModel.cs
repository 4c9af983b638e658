/*
 * Holds the list of PDFs to sign and the commands that fill and empty it. File and folder picks go
 * out through interactions that the view must handle. A picked folder is expanded to every .pdf
 * file beneath it. Results from both pick commands feed one subscriber, which adds only paths not
 * yet listed. All four commands are enabled only while no item is signing, encrypting or
 * decrypting.
 */
using DynamicData;
using DynamicData.Binding;
using PDFSignTool.Models;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;

namespace PDFSignTool.ViewModels;

public class PdfSetupViewModel : ViewModelBase
{
    public ObservableCollection<SignPdfItem> Pdfs { get; } = new ObservableCollection<SignPdfItem>();

    public SignPdfItem? Selected { get; set; }

    public IObservable<bool> NotOperating { get; }
    public Interaction<Unit, string[]?> PromptSelectFiles { get; }
    public Interaction<Unit, string?> PromptSelectFolder { get; }
    public ReactiveCommand<Unit, string[]?> SelectFiles { get; }
    public ReactiveCommand<Unit, string[]?> SelectFolder { get; }
    public ReactiveCommand<Unit, Unit> ClearPdfList { get; }
    public ReactiveCommand<Unit, Unit> RemoveSelectedPdfs { get; }

    public PdfSetupViewModel()
    {
        NotOperating = NotInOperatingStatus();
        PromptSelectFiles = new Interaction<Unit, string[]?>();
        PromptSelectFolder = new Interaction<Unit, string?>();
        SelectFiles = ReactiveCommand.CreateFromObservable(PdfFromFiles, NotOperating);
        SelectFolder = ReactiveCommand.CreateFromObservable(PdfFromFolder, NotOperating);
        ClearPdfList = ReactiveCommand.Create(() => Pdfs.Clear(), NotOperating);
        RemoveSelectedPdfs = ReactiveCommand.Create(RemoveSelectedPdfImp, NotOperating);

        this.WhenActivated(disposables =>
        {
            SelectFiles.Merge(SelectFolder)
            .Subscribe(AddToPdfList)
            .DisposeWith(disposables);

            // Observing ThrownExceptions keeps a folder command failure, such as GetFiles meeting
            // an unreadable subfolder, from reaching ReactiveUI's default exception handler.
            SelectFolder.ThrownExceptions.Subscribe(_ =>
            {

            })
            .DisposeWith(disposables);
        });
    }

    private IObservable<bool> NotInOperatingStatus()
    {
        // AutoRefresh re-emits when any item's Status changes, so the check reruns on status
        // updates as well as on adds and removes. StartWith(true) gives the commands an enabled
        // state before the first change.
        return Pdfs.ToObservableChangeSet()
            .AutoRefresh(i => i.Status)
            .Select(_ => Pdfs.All(i => i.Status != SignStatus.Signing && i.Status != SignStatus.Encrypting && i.Status != SignStatus.Decrypting))
            .StartWith(true);
    }

    private void AddToPdfList(string[]? pdfs)
    {
        if (pdfs == null)
            return;
        // The filter runs lazily against the live list, so duplicates within one batch are also
        // dropped: [a.pdf, a.pdf] adds a.pdf once.
        foreach (var p in pdfs.Where(p => Pdfs.All(i => i.Path != p)))
        {
            Pdfs.Add(new SignPdfItem(p));
        }
    }

    private void RemoveSelectedPdfImp()
    {
        // Only the single Selected item is removed; a null selection removes nothing.
        Pdfs.Remove(Selected);
    }

    private IObservable<string[]?> PdfFromFiles()
    {
        return PromptSelectFiles.Handle(default);
    }

    private IObservable<string[]?> PdfFromFolder()
    {
        // A cancelled dialog returns null, which fails Directory.Exists as a missing folder does,
        // so the command yields no value.
        return PromptSelectFolder.Handle(default)
            .Where(Directory.Exists)
            .Select(GetPdfFromFolderRecursive);
    }

    private static string[] GetPdfFromFolderRecursive(string dir)
    {
        return Directory.GetFiles(dir, "*.pdf", SearchOption.AllDirectories);
    }
}

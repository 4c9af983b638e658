/*
 * Holds a page viewer's toolbar state: commands change CurrentPage or Scale, clamp them and return
 * the result, and the merged PageChanged and ScaleChanged streams carry those values to the
 * viewer. Scale is a whole percentage.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using PDFSignTool.Common;
using System.Reactive;
using System.Reactive.Linq;

namespace PDFSignTool.ViewModels;

public class ToolbarViewModel : ReactiveObject {

    [Reactive]
    public int PageCount { get; set; }
    [Reactive]
    public int CurrentPage { get; set; }
    [Reactive]
    public int Scale { get; set; }
    public IObservable<int> PageChanged { get; }
    public IObservable<int> ScaleChanged { get; }
    public ReactiveCommand<Unit, int> PreviousPage { get; private set; }
    public ReactiveCommand<Unit, int> NextPage { get; private set; }
    public ReactiveCommand<Unit, int> GotoPage { get; private set; }

    public ReactiveCommand<Unit, int> ZoomOut { get; private set; }
    public ReactiveCommand<Unit, int> ZoomIn { get; private set; }
    public ReactiveCommand<Unit, int> ScaleTo { get; private set; }

    public ToolbarViewModel(int pageCount, double zoom) {
        PageCount = pageCount;
        // The cast truncates, so zoom 0.333 gives Scale 33.
        Scale = (int)(zoom * 100);
        CurrentPage = 1;

        RegisterPageCommands();
        RegisterScaleCommands();

        // Emits the resulting page number after any page command runs.
        PageChanged = Observable.Merge(Observable.Merge(GotoPage, PreviousPage), NextPage);
        ScaleChanged = Observable.Merge(Observable.Merge(ScaleTo, ZoomOut), ZoomIn);
    }

    private void RegisterPageCommands() {
        var currentPageObservable = this.WhenAnyValue(x => x.CurrentPage).DistinctUntilChanged();
        var previousCanExecute = currentPageObservable.Select(page => page > 1);
        // Neither step command clamps; they depend on the can-execute gates instead.
        PreviousPage = ReactiveCommand.Create(() => CurrentPage -= 1, previousCanExecute);

        var nextCanExecute = currentPageObservable.Select(page => page < PageCount);
        NextPage = ReactiveCommand.Create(() => CurrentPage += 1, nextCanExecute);

        GotoPage = ReactiveCommand.Create(GotoPageImp);
    }
    private void RegisterScaleCommands() {
        ZoomOut = ReactiveCommand.Create(ZoomOutImp);
        ZoomIn = ReactiveCommand.Create(ZoomInImp);

        ScaleTo = ReactiveCommand.Create(ScaleToImp);
    }


    /// <summary>
    /// Clamps a page typed into CurrentPage into 1..PageCount; when PageCount is 0 the result is 0.
    /// </summary>
    private int GotoPageImp() {
        if (CurrentPage < 1)
            CurrentPage = 1;
        if (CurrentPage > PageCount)
            CurrentPage = PageCount;
        return CurrentPage;
    }
    private int ZoomOutImp() {
        // Rounds first and then steps, e.g. 125 rounds to 130 and zooms out to 120; ScaleToImp
        // then clamps to the limits.
        Scale = RoundToTenth(Scale) - 10;
        return ScaleToImp();
    }
    private int ZoomInImp() {
        Scale = RoundToTenth(Scale) + 10;
        return ScaleToImp();
    }
    private int ScaleToImp() {
        if (Scale < Constants.MinScale)
            Scale = Constants.MinScale;
        if (Scale > Constants.MaxScale)
            Scale = Constants.MaxScale;

        return Scale;
    }
    private int RoundToTenth(int val) {
        // Integer division rounds halves up: 125 becomes 130 and 124 becomes 120.
        return (val + 5) / 10 * 10;
    }


}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using PDFSignTool.Common;
using PDFSignTool.Controls;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using ReactiveUI;

namespace PDFSignTool.Views;

/// <summary>
/// Visual signing: the PDF's pages, rendered as they come into view, with paging and zoom; a click
/// on a page places the seal stamp there, and signing signs at that page and place.
/// </summary>
public partial class DisplayPdfWindow : ReactiveWindow<DisplayPdfViewModel>
{
    private const int PagesPerView = 3;
    private readonly PdfRenderViewModel _render = new();
    private readonly ToolbarViewModel _toolbar;
    private readonly SignPanelViewModel _signPanel = new();
    private readonly VisualSignConfig _config;
    private readonly List<Grid> _pages = new();
    private SignStamp? _stamp;

    public DisplayPdfWindow(string pdfPath, VisualSignConfig config)
    {
        InitializeComponent();
        ViewModel = new DisplayPdfViewModel();
        _config = config;
        _render.InitialDocument(new PdfDocument(pdfPath));
        _toolbar = new ToolbarViewModel(_render.PageCount, 1.0);
        _signPanel.CapturePdfToSign(pdfPath);
        _signPanel.CaptureConfiguration(config);
        _signPanel.Pdf.Status = SignStatus.Waiting;

        PreviousBtn.Command = _toolbar.PreviousPage;
        NextBtn.Command = _toolbar.NextPage;
        GotoBtn.Command = _toolbar.GotoPage;
        ZoomOutBtn.Command = _toolbar.ZoomOut;
        ZoomInBtn.Command = _toolbar.ZoomIn;
        SignBtn.Command = _signPanel.SignWrapper;
        PageCountTxt.Text = $"/ {_render.PageCount}";
        ScaleCombo.ItemsSource = Constants.ScaleOptions;
        ScaleCombo.SelectedItem = _toolbar.Scale;
        ScaleCombo.SelectionChanged += (_, _) =>
        {
            if (ScaleCombo.SelectedItem is int scale && scale != _toolbar.Scale)
            {
                _toolbar.Scale = scale;
                _toolbar.ScaleTo.Execute().Subscribe();
            }
        };
        PageScroller.ScrollChanged += (_, _) => OnScrolled();

        this.WhenActivated(disposables =>
        {
            _signPanel.Activator.Activate().DisposeWith(disposables);
            _toolbar.WhenAnyValue(x => x.CurrentPage)
                .Subscribe(page => PageTxt.Text = page.ToString())
                .DisposeWith(disposables);
            PageTxt.GetObservable(TextBox.TextProperty)
                .Subscribe(text => { if (int.TryParse(text, out var page)) _toolbar.CurrentPage = page; })
                .DisposeWith(disposables);
            _toolbar.PageChanged.Subscribe(ScrollToPage).DisposeWith(disposables);
            _toolbar.ScaleChanged.Subscribe(ApplyScale).DisposeWith(disposables);
            _signPanel.WhenAnyValue(x => x.Pdf.Description)
                .Subscribe(text => StatusTxt.Text = text)
                .DisposeWith(disposables);
            _signPanel.GetSignLocation.RegisterHandler(context => context.SetOutput(_stamp!.SignLocation(_toolbar.Scale)))
                .DisposeWith(disposables);
            _signPanel.SignDoneAction.RegisterHandler(async context =>
            {
                await Controls.MessageBox.Show(this, context.Input);
                context.SetOutput(Unit.Default);
            }).DisposeWith(disposables);
        });

        Closed += (_, _) => _render.Dispose();
        BuildPages();
    }

    /// <summary>One container a page at the current scale; a new scale drops the stamp.</summary>
    private void BuildPages()
    {
        _render.SetZoomFactor(_toolbar.Scale / 100.0, PagesPerView);
        _pages.Clear();
        PagePanel.Children.Clear();
        _stamp = null;
        _signPanel.SignPage = 0;
        var sizes = _render.GetPageSizes();
        for (int i = 0; i < sizes.Count; i++)
        {
            var page = new Grid { Width = sizes[i].Width, Height = sizes[i].Height, Background = Brushes.White, ClipToBounds = true };
            page.Children.Add(new ImagePage(i + 1) { Stretch = Stretch.Fill });
            page.PointerPressed += OnPagePressed;
            _pages.Add(page);
            PagePanel.Children.Add(page);
        }
        RenderFrom(_toolbar.CurrentPage);
    }

    /// <summary>Renders the pages from this one (1-based) on that are not rendered yet.</summary>
    private void RenderFrom(int page)
    {
        var pages = _pages.ToList();
        _render.PagesToRender(page)
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Select(_render.RenderPage)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(rendered =>
            {
                using var stream = new MemoryStream(rendered.buffer);
                ((ImagePage)pages[rendered.page].Children[0]).Source = new Bitmap(stream);
            });
    }

    private void OnScrolled()
    {
        double offset = PageScroller.Offset.Y;
        int page = _pages.FindIndex(p => p.Bounds.Bottom > offset) + 1;
        if (page > 0)
        {
            _toolbar.CurrentPage = page;
            RenderFrom(page);
        }
    }

    private void ScrollToPage(int page)
    {
        if (page < 1 || page > _pages.Count)
        {
            return;
        }
        PageScroller.Offset = new Vector(PageScroller.Offset.X, _pages[page - 1].Bounds.Top);
        RenderFrom(page);
    }

    private void ApplyScale(int scale)
    {
        ScaleCombo.SelectedItem = Constants.ScaleOptions.Contains(scale) ? scale : null;
        BuildPages();
    }

    /// <summary>A click on a page (not on the stamp) puts the stamp there, centred on the click.</summary>
    private void OnPagePressed(object? sender, PointerPressedEventArgs e)
    {
        var page = (Grid)sender!;
        if (!e.GetCurrentPoint(page).Properties.IsLeftButtonPressed ||
            (e.Source as Visual)?.FindAncestorOfType<SignStamp>(true) != null)
        {
            return;
        }
        (_stamp?.Parent as Panel)?.Children.Remove(_stamp);
        _stamp = new SignStamp(_config.SealImageBytes!);
        var point = e.GetPosition(page);
        double left = Math.Clamp(point.X - _stamp.Width / 2, 0, Math.Max(0, page.Width - _stamp.Width));
        double top = Math.Clamp(point.Y - _stamp.Height / 2, 0, Math.Max(0, page.Height - _stamp.Height));
        _stamp.Margin = new Thickness(left, top, 0, 0);
        page.Children.Add(_stamp);
        _stamp.SignPage = _pages.IndexOf(page) + 1;
        _signPanel.SignPage = _stamp.SignPage;
    }
}

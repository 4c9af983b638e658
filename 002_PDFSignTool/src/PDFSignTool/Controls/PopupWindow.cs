using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ReactiveUI;

namespace PDFSignTool.Controls;

/// <summary>
/// Window with a header that drags the window, an optional icon and a command that closes it.
/// </summary>
public class PopupWindow : Window
{
    private Control m_HeaderControl;

    public static readonly StyledProperty<Bitmap> HeadImageProperty =
        AvaloniaProperty.Register<PopupWindow, Bitmap>(nameof(HeadImage));

    /// <summary>
    /// 是否显示图标
    /// </summary>
    public static readonly StyledProperty<bool> ShowHeadImageProperty =
        AvaloniaProperty.Register<PopupWindow, bool>(nameof(ShowHeadImage), true);

    /// <summary>
    /// 标题的默认高度
    /// </summary>
    public static readonly StyledProperty<double> HeadHeightProperty =
        AvaloniaProperty.Register<PopupWindow, double>(nameof(HeadHeight));

    /// <summary>
    /// 图标的高度
    /// </summary>
    public static readonly StyledProperty<double> IconHeightProperty =
        AvaloniaProperty.Register<PopupWindow, double>(nameof(IconHeight));

    /// <summary>
    /// 默认图标宽度
    /// </summary>
    public static readonly StyledProperty<double> IconWidthProperty =
        AvaloniaProperty.Register<PopupWindow, double>(nameof(IconWidth));
    
    /// <summary>
    /// 标题栏背景色
    /// </summary>
    public static readonly StyledProperty<IBrush> WindowHeadBrushProperty =
        AvaloniaProperty.Register<PopupWindow, IBrush>(nameof(WindowHeadBrush));

    /// <summary>
    /// Styles must target PopupWindow itself, and its template must contain a Border named
    /// PART_Head.
    /// </summary>
    protected override System.Type StyleKeyOverride => typeof(PopupWindow);

    /// <summary>
    /// 图标
    /// </summary>
    public Bitmap HeadImage
    {
        get => GetValue(HeadImageProperty);
        set => SetValue(HeadImageProperty, value);
    }

    public bool ShowHeadImage
    {
        get => GetValue(ShowHeadImageProperty);
        set => SetValue(ShowHeadImageProperty, value);
    }

    public double HeadHeight
    {
        get => GetValue(HeadHeightProperty);
        set => SetValue(HeadHeightProperty, value);
    }

    public double IconHeight
    {
        get => GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    public double IconWidth
    {
        get => GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public IBrush WindowHeadBrush
    {
        get => GetValue(WindowHeadBrushProperty);
        set => SetValue(WindowHeadBrushProperty, value);
    }

    public ReactiveCommand<Unit, Unit> CloseCommand { get; }

    public PopupWindow()
    {
        // Created once per window; binding the close button to it closes this window.
        CloseCommand = ReactiveCommand.Create(Close);
    }
    
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Get throws when the template has no element of that name, so a template without
        // PART_Head fails here.
        m_HeaderControl = e.NameScope.Get<Border>("PART_Head");
        // If the template is applied again, the new header gets its own handler.
        m_HeaderControl.PointerPressed += TitleMove;
    }

    private void TitleMove(object sender, PointerPressedEventArgs e)
    {
        // Pressing the header starts a system move drag, so the window follows the pointer until
        // release.
        BeginMoveDrag(e);
    }

}

/*
 * Builds the visual tree for a PopupWindow control template: an outer Border, a VisualLayerManager
 * and a framed two-row Grid whose top row is a header (icon, title, window buttons) and whose
 * bottom row holds the content presenter. Build creates one Context from the service provider and
 * threads it through every Open, RegisterName and Close call, closing each element in the reverse
 * order it was opened. The header values come from the templated control's properties, from a
 * dynamic resource, or from reflection bindings to ancestor windows. The helper methods keep the
 * repeated steps together: binding by path, adding grid columns, and loading the normal and hover
 * bitmaps for the 12-by-12 image buttons.
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using PDFSignTool.Controls;

namespace CompiledAvaloniaXaml
{
    using Context = XamlIlContext.Context<Avalonia.Styling.Styles>;

    public partial class XamlClosures
    {
        private partial class XamlClosure_39
        {
            /// <summary>
            /// Returns the root Border of the template; prov may be null, in which case the context
            /// gets no root object.
            /// </summary>
            public static object Build(global::System.IServiceProvider prov)
            {
                // The avares address passed here is the base the later relative asset paths such
                // as "/Assets/menu_close.png" are read against.
                var context = new Context(
                            prov,
                            new object[]{
                                NamespaceInfoProvider.Singleton
                            },"avares://PDFSignToolPro/Controls/PopupWindow.axaml"
                    );
                // Both checks are needed because the provider may be absent or may not offer an
                // IRootObjectProvider; either way the context simply has no RootObject.
                if (prov != null) {
                    var service = prov.GetService(typeof(IRootObjectProvider));
                    if (service != null) {
                        // The cast throws InvalidCastException if the root object is not a Styles
                        // instance.
                        context.RootObject = (Styles)((IRootObjectProvider)service).RootObject;
                    }
                }

                // IntermediateRoot is set before any child is opened, so the whole subtree is
                // built under this Border.
                context.IntermediateRoot = new Border();
                var root = Open(context, (Border)context.IntermediateRoot);
                TemplateBind(root, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                RegisterName(context, root, "Border");

                var layerManager = Open(context, new VisualLayerManager());
                root.Child = layerManager;

                var frame = Open(context, new Border());
                layerManager.Child = frame;
                // Every literal value in this template uses BindingPriority.Template, so a local
                // value set on the same control in code overrides it.
                frame.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                TemplateBind(frame, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                TemplateBind(frame, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                frame.SetValue(Decorator.PaddingProperty, new Thickness(0D, 0D, 0D, 0D), BindingPriority.Template);

                var layout = Open(context, new Grid());
                frame.Child = layout;
                // Row 0 is sized to the header's content and row 1 takes all remaining height; the
                // header Border has no row set and lands in row 0, while the presenter is placed
                // in row 1 below.
                layout.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(new GridLength(0D, GridUnitType.Auto)),
                    new RowDefinition(new GridLength(1D, GridUnitType.Star))
                };
                // The same WindowHeadBrush also paints headGrid, so the header and the area behind
                // the content share one background.
                TemplateBind(layout, Panel.BackgroundProperty, PopupWindow.WindowHeadBrushProperty);

                var head = Open(context, new Border());
                layout.Children.Add(head);
                BindDynamicResource(context, head, Border.BorderBrushProperty, "GrayBrush");
                RegisterName(context, head, "PART_Head");
                head.SetValue(Border.BorderThicknessProperty, new Thickness(0D, 0D, 0D, 0D), BindingPriority.Template);
                // The header height comes from the control's HeadHeight rather than from its
                // content, even though row 0 is Auto.
                TemplateBind(head, Layoutable.HeightProperty, PopupWindow.HeadHeightProperty);

                var headGrid = Open(context, new Grid());
                head.Child = headGrid;
                TemplateBind(headGrid, Panel.BackgroundProperty, PopupWindow.WindowHeadBrushProperty);
                headGrid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // Columns are icon (0), title (1), an empty star spacer (2) that pushes the
                // buttons right, and the button panel (3); the icon sets no column and so sits in
                // column 0.
                AddColumn(headGrid, new GridLength(0D, GridUnitType.Auto));
                AddColumn(headGrid, new GridLength(0D, GridUnitType.Auto));
                AddColumn(headGrid, new GridLength(1D, GridUnitType.Star));
                AddColumn(headGrid, new GridLength(0D, GridUnitType.Auto));

                var icon = Open(context, new Image());
                headGrid.Children.Add(icon);
                RegisterName(context, icon, "icon");
                TemplateBind(icon, Layoutable.HeightProperty, PopupWindow.IconHeightProperty);
                TemplateBind(icon, Layoutable.WidthProperty, PopupWindow.IconWidthProperty);
                // "$parent[...]" walks up the visual tree to the nearest ancestor of that type, so
                // visibility follows the PopupWindow's ShowHeadImage and the image comes from the
                // nearest Window's HeadImage.
                BindReflection(context, icon, Visual.IsVisibleProperty, "$parent[controls:PopupWindow].ShowHeadImage");
                BindReflection(context, icon, Image.SourceProperty, "$parent[Window].HeadImage");
                icon.SetValue(Layoutable.MarginProperty, new Thickness(10D, 0D, 0D, 0D), BindingPriority.Template);
                icon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                Close(context, icon);

                var title = Open(context, new TextBlock());
                headGrid.Children.Add(title);
                title.Classes.Add("HeaderTitle");
                // Column 1 is Auto, so the title takes only its text width and the star column
                // absorbs the rest.
                title.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                BindReflection(context, title, TextBlock.TextProperty, "$parent[Window].Title");
                Close(context, title);

                var buttons = Open(context, new StackPanel());
                headGrid.Children.Add(buttons);
                buttons.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                RegisterName(context, buttons, "gridBtns");
                buttons.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The 20-unit right margin and 5-unit spacing keep the window buttons clear of the
                // edge and of each other.
                buttons.SetValue(Layoutable.MarginProperty, new Thickness(0D, 0D, 20D, 0D), BindingPriority.Template);
                buttons.SetValue(StackPanel.SpacingProperty, 5D, BindingPriority.Template);
                buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);

                var minButton = Open(context, new ImageButton());
                buttons.Children.Add(minButton);
                RegisterName(context, minButton, "btnMin");
                SetImages(context, minButton, "/Assets/menu_s.png", "/Assets/menu_s_h.png");
                // The minimize button, the gridMax panel and both buttons inside it all start
                // hidden; btnClose is the only window button visible by default.
                minButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                Close(context, minButton);

                var maxGrid = Open(context, new Grid());
                buttons.Children.Add(maxGrid);
                RegisterName(context, maxGrid, "gridMax");
                // btnMaxToMax and btnMaxToMin share one cell of this Grid, so if both were made
                // visible they would overlap.
                maxGrid.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                var maxToMaxButton = Open(context, new ImageButton());
                maxGrid.Children.Add(maxToMaxButton);
                RegisterName(context, maxToMaxButton, "btnMaxToMax");
                SetImages(context, maxToMaxButton, "/Assets/menu_big.png", "/Assets/menu_big_h.png");
                maxToMaxButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                Close(context, maxToMaxButton);

                var maxToMinButton = Open(context, new ImageButton());
                maxGrid.Children.Add(maxToMinButton);
                RegisterName(context, maxToMinButton, "btnMaxToMin");
                SetImages(context, maxToMinButton, "/Assets/menu_sm.png", "/Assets/menu_sm_h.png");
                maxToMinButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                Close(context, maxToMinButton);

                Close(context, maxGrid);

                var closeButton = Open(context, new ImageButton());
                buttons.Children.Add(closeButton);
                RegisterName(context, closeButton, "btnClose");
                // Clicking close runs the CloseCommand of the nearest PopupWindow ancestor.
                BindReflection(context, closeButton, Button.CommandProperty, "$parent[controls:PopupWindow].CloseCommand");
                SetImages(context, closeButton, "/Assets/menu_close.png", "/Assets/menu_close_h.png");
                Close(context, closeButton);

                Close(context, buttons);
                Close(context, headGrid);
                Close(context, head);

                // The presenter is not passed through Open; BeginInit and EndInit instead bracket
                // its setup so it initializes once, after all its properties are set.
                var presenter = new ContentPresenter();
                ((ISupportInitialize)presenter).BeginInit();
                layout.Children.Add(presenter);
                RegisterName(context, presenter, "PART_ContentPresenter");
                TemplateBind(presenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                // The template's Content is applied through DynamicSetter_1 as the value of a
                // TemplateBinding on ContentControl.ContentProperty.
                DynamicSetters_40.DynamicSetter_1(presenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                // Content is inset by the control's Padding, while the frame's own padding stays
                // fixed at zero.
                TemplateBind(presenter, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                TemplateBind(presenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                TemplateBind(presenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                presenter.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                ((ISupportInitialize)presenter).EndInit();

                // These four Close calls unwind the outer containers in reverse order of opening,
                // ending with the root that is returned.
                Close(context, layout);
                Close(context, frame);
                Close(context, layerManager);
                Close(context, root);
                return root;
            }

            /// <summary>
            /// Builds a reflection binding from a path string and attaches it to target.property.
            /// </summary>
            private static void BindReflection(Context context, AvaloniaObject target, AvaloniaProperty property, string path)
            {
                // ProvideTargetProperty is set only while ProvideValue runs and is cleared
                // straight after, so a later markup extension using the same context does not see
                // this property.
                context.ProvideTargetProperty = property;
                IBinding binding = new ReflectionBindingExtension(path).ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(target, property, binding, null);
            }

            /// <summary>
            /// Adds a column with the given width, set at Template priority like the other template
            /// values.
            /// </summary>
            private static void AddColumn(Grid grid, GridLength width)
            {
                var column = new ColumnDefinition();
                column.SetValue(ColumnDefinition.WidthProperty, width, BindingPriority.Template);
                grid.ColumnDefinitions.Add(column);
            }

            private static Bitmap LoadBitmap(Context context, string path)
            {
                // The path is converted with the invariant culture and read against the context,
                // so the result does not depend on the user's locale.
                return (Bitmap)new BitmapTypeConverter().ConvertFrom(context, CultureInfo.InvariantCulture, path);
            }

            /// <summary>
            /// The button shows image normally and hoverImage under the pointer.
            /// </summary>
            private static void SetImages(Context context, ImageButton button, string image, string hoverImage)
            {
                button.SetValue(ImageButton.BackgroundImageProperty, LoadBitmap(context, image), BindingPriority.Template);
                button.SetValue(ImageButton.HoverImageProperty, LoadBitmap(context, hoverImage), BindingPriority.Template);
                // The size is fixed at 12 by 12 whatever the bitmap's pixel size, so every header
                // button has the same footprint.
                button.SetValue(Layoutable.WidthProperty, 12D, BindingPriority.Template);
                button.SetValue(Layoutable.HeightProperty, 12D, BindingPriority.Template);
            }
        }
    }
}
#pragma warning restore CS1591

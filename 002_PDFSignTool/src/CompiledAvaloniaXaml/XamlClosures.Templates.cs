/*
 * Builds, in code, the templates and style sets that the markup of the tab control, tab item, text
 * box and popup window would produce. Each Build creates a context carrying its markup's base URI,
 * makes the root element the intermediate root, and then opens and closes child elements so that
 * markup extensions see the right parent while values are set. Template bindings tie template
 * parts to the templated control's properties, and dynamic-resource bindings take theme brushes by
 * key so that they follow resource changes. The style builders add a style per control type whose
 * Template setter defers to a closure, so the tree is built only when a control applies the
 * template.
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;
using PDFSignTool.Controls;
using PDFSignTool.Converters;

namespace CompiledAvaloniaXaml
{
    using Context = XamlIlContext.Context<Avalonia.Styling.Styles>;

    /// <summary>
    /// The building steps the template closures share; every Open is matched by a Close in
    /// reverse order, so the context's parent stack follows the nesting of the tree.
    /// </summary>
    public class XamlClosureBuilder
    {
        /// <summary>
        /// When the parent provider offers a root-object provider, its root is cast to Styles and
        /// becomes the context's RootObject, so resource lookups start from the styles document. A
        /// root of any other type makes the cast throw.
        /// </summary>
        protected static Context NewContext(IServiceProvider prov, string baseUri)
        {
            var context = new Context(prov, new object[] { NamespaceInfoProvider.Singleton }, baseUri);
            if (prov?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider root)
            {
                context.RootObject = (Styles)root.RootObject;
            }
            return context;
        }

        /// <summary>
        /// BeginInit holds back initialization until the matching Close calls EndInit. Pushing the
        /// element makes it the target object that markup extensions see while its properties and
        /// children are set. The element is returned so callers can keep its concrete type.
        /// </summary>
        protected static T Open<T>(Context context, T element) where T : StyledElement
        {
            ((ISupportInitialize)element).BeginInit();
            context.PushParent(element);
            return element;
        }

        /// <summary>
        /// PopParent removes whatever entry is on top, not necessarily this element, so Close must
        /// match the most recent Open.
        /// </summary>
        protected static void Close(Context context, StyledElement element)
        {
            context.PopParent();
            ((ISupportInitialize)element).EndInit();
        }

        /// <summary>
        /// The name goes both onto the element and into the context's name scope, which is how the
        /// templated control finds its PART_ elements.
        /// </summary>
        protected static void RegisterName(Context context, StyledElement element, string name)
        {
            element.Name = name;
            context.AvaloniaNameScope.Register(name, element);
        }

        /// <summary>
        /// ProvideValue on a TemplateBinding yields a binding to the templated parent's source
        /// property, and that binding is then applied to the target's property.
        /// </summary>
        protected static void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source)
        {
            AvaloniaObjectExtensions.Bind(target, property, (IBinding)new TemplateBinding(source).ProvideValue(), null);
        }

        /// <summary>
        /// The target property is set only while the extension provides its value, so it knows
        /// which property it serves. It is cleared afterwards so that later extensions do not see a
        /// stale property.
        /// </summary>
        protected static void BindDynamicResource(Context context, AvaloniaObject target, AvaloniaProperty property, string key)
        {
            context.ProvideTargetProperty = property;
            IBinding binding = new DynamicResourceExtension(key).ProvideValue(context);
            context.ProvideTargetProperty = null;
            AvaloniaObjectExtensions.Bind(target, property, binding, null);
        }

        /// <summary>A style of the type whose Template is built, for each control, by the closure.</summary>
        protected static Style TemplateStyle(Context context, Type type, Func<IServiceProvider, object> closure)
        {
            // OfType matches the exact type, so controls derived from this type do not pick up
            // this template.
            var style = new Style { Selector = Selectors.OfType(null, type) };
            style.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(closure, context)
            }));
            return style;
        }

        /// <summary>
        /// The setter is pushed as parent and Setter.Value is announced as the target property, so
        /// the dynamic resource is produced for a setter rather than for a control. Both are undone
        /// before returning, which leaves the parent stack balanced.
        /// </summary>
        protected static Setter DynamicSetter(Context context, AvaloniaProperty property, string key)
        {
            var setter = new Setter { Property = property };
            context.PushParent(setter);
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            setter.Value = new DynamicResourceExtension(key).ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            return setter;
        }
    }

    /// <summary>The RatioThicknessConverter resource of RTabControl's styles.</summary>
    public class XamlClosure_41
    {
        /// <summary>
        /// Each call returns a new converter instance.
        /// </summary>
        public static object Build(IServiceProvider prov) => new RatioThicknessConverter();
    }

    /// <summary>
    /// RTabControl's template: a header strip with the tabs and LogoImage at its right, and the
    /// content area in ContentBackground under it.
    /// </summary>
    public class XamlClosure_42 : XamlClosureBuilder
    {
        public static object Build(IServiceProvider prov)
        {
            var context = NewContext(prov, "avares://PDFSignToolPro/Controls/RTabControl.axaml");
            // The intermediate root is set before Open, so the root-object provider reports this
            // panel to extensions evaluated inside the template.
            context.IntermediateRoot = new DockPanel();
            var root = Open(context, (DockPanel)context.IntermediateRoot);

            var head = Open(context, new Grid());
            root.Children.Add(head);
            // Docking the header strip to the top gives it its own height, and the content border
            // added last fills the remaining space.
            head.SetValue(DockPanel.DockProperty, Dock.Top, BindingPriority.Template);
            // The tabs take the remaining width in column 0, and the logo in column 1 is sized to
            // its content.
            head.ColumnDefinitions = new ColumnDefinitions("*,Auto");
            TemplateBind(head, Panel.BackgroundProperty, RTabControl.HeadBackgroundProperty);

            // The items presenter is not pushed onto the parent stack, because none of its
            // settings reads the context; BeginInit and EndInit alone bracket it.
            var items = new ItemsPresenter();
            ((ISupportInitialize)items).BeginInit();
            head.Children.Add(items);
            RegisterName(context, items, "PART_ItemsPresenter");
            TemplateBind(items, ItemsPresenter.ItemsPanelProperty, ItemsControl.ItemsPanelProperty);
            ((ISupportInitialize)items).EndInit();

            var logo = Open(context, new Image());
            head.Children.Add(logo);
            logo.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            logo.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
            // The logo's height is capped at 40, so a large image cannot make the header strip
            // taller.
            logo.SetValue(Layoutable.MaxHeightProperty, 40D, BindingPriority.Template);
            TemplateBind(logo, Image.SourceProperty, RTabControl.LogoImageProperty);
            BindDynamicResource(context, logo, Layoutable.MarginProperty, "LogoMargin");
            // The elements are closed in reverse of the order they were opened: the logo first,
            // then the header grid.
            Close(context, logo);
            Close(context, head);

            var content = Open(context, new Border());
            root.Children.Add(content);
            TemplateBind(content, Border.BackgroundProperty, RTabControl.ContentBackgroundProperty);
            TemplateBind(content, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            // The border is the control's BorderThickness times RatioThickness.
            context.ProvideTargetProperty = Border.BorderThicknessProperty;
            // The converter is looked up once, at build time, under the key that XamlClosure_41
            // supplies, with the target property set so the extension knows what it is resolving
            // for.
            var converter = new StaticResourceExtension("RatioThicknessConverter").ProvideValue(context);
            context.ProvideTargetProperty = null;
            // For example, a BorderThickness of 1 and a RatioThickness of 2 give a border of 2 on
            // every side.
            content.Bind(Border.BorderThicknessProperty, new MultiBinding
            {
                Converter = (Avalonia.Data.Converters.IMultiValueConverter)converter,
                Bindings =
                {
                    new Binding(nameof(TemplatedControl.BorderThickness)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) },
                    new Binding(nameof(RTabControl.RatioThickness)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) }
                }
            });

            var host = new ContentPresenter();
            ((ISupportInitialize)host).BeginInit();
            content.Child = host;
            RegisterName(context, host, "PART_SelectedContentHost");
            // The host shows the selected tab's content with its template, and the control's
            // Padding becomes the host's Margin.
            TemplateBind(host, ContentPresenter.ContentProperty, TabControl.SelectedContentProperty);
            TemplateBind(host, ContentPresenter.ContentTemplateProperty, TabControl.SelectedContentTemplateProperty);
            TemplateBind(host, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
            ((ISupportInitialize)host).EndInit();
            Close(context, content);

            // Closing the root last empties the parent stack that this Build pushed onto.
            Close(context, root);
            return root;
        }
    }

    /// <summary>TabItem's template: PART_LayoutRoot holding the header presenter and PART_SelectedPipe.</summary>
    public class XamlClosure_44 : XamlClosureBuilder
    {
        public static object Build(IServiceProvider prov)
        {
            var context = NewContext(prov, "avares://PDFSignToolPro/Controls/RTabControl.axaml");
            context.IntermediateRoot = new Border();
            var root = Open(context, (Border)context.IntermediateRoot);
            RegisterName(context, root, "PART_LayoutRoot");
            TemplateBind(root, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
            TemplateBind(root, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            TemplateBind(root, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
            TemplateBind(root, Decorator.PaddingProperty, TemplatedControl.PaddingProperty);

            // A plain Panel lays its children over one another, so the selection pipe is drawn on
            // top of the header, in the same area.
            var panel = Open(context, new Panel());
            root.Child = panel;

            var header = new ContentPresenter();
            ((ISupportInitialize)header).BeginInit();
            panel.Children.Add(header);
            RegisterName(context, header, "PART_ContentPresenter");
            TemplateBind(header, ContentPresenter.ContentProperty, HeaderedContentControl.HeaderProperty);
            TemplateBind(header, ContentPresenter.ContentTemplateProperty, HeaderedContentControl.HeaderTemplateProperty);
            TemplateBind(header, Layoutable.HorizontalAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
            TemplateBind(header, Layoutable.VerticalAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
            ((ISupportInitialize)header).EndInit();

            var pipe = Open(context, new Border());
            panel.Children.Add(pipe);
            RegisterName(context, pipe, "PART_SelectedPipe");
            BindDynamicResource(context, pipe, Border.BackgroundProperty, "TabItemHeaderSelectedPipeFill");
            // The pipe is visible only while its tab item is selected.
            TemplateBind(pipe, Visual.IsVisibleProperty, TabItem.IsSelectedProperty);
            Close(context, pipe);

            Close(context, panel);
            Close(context, root);
            return root;
        }
    }

    /// <summary>RTextBox's validation-error template: the errors in small red text.</summary>
    public class XamlClosure_47 : XamlClosureBuilder
    {
        public static object Build(IServiceProvider prov)
        {
            var context = NewContext(prov, "avares://PDFSignToolPro/Controls/RTextBox.axaml");
            context.IntermediateRoot = new ItemsControl();
            var root = Open(context, (ItemsControl)context.IntermediateRoot);
            // A Binding with no path binds to the DataContext itself, so the object this template
            // is given as its data context becomes the list of items shown.
            root.Bind(ItemsControl.ItemsSourceProperty, new Binding());
            root.SetValue(TemplatedControl.FontSizeProperty, 12D, BindingPriority.Template);
            BindDynamicResource(context, root, TemplatedControl.ForegroundProperty, "RedBtnFillBrush");
            Close(context, root);
            return root;
        }
    }

    public partial class XamlClosures
    {
        /// <summary>RTextBox's styles: its look and XamlClosure_46 as its template.</summary>
        public static Styles BuildRTextBoxStyles(IServiceProvider prov)
        {
            var styles = new Styles();
            var context = new Context(prov, new object[] { NamespaceInfoProvider.Singleton }, "avares://PDFSignToolPro/Controls/RTextBox.axaml");
            // The styles object serves as both the root and the intermediate root, and it stays as
            // the base of the parent stack until the final pop.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            // The template style is created while the styles object is on top of the stack. It is
            // then pushed, so each setter's extension sees the style above it in Parents.
            var style = TemplateStyle(context, typeof(RTextBox), XamlClosure_46.Build);
            context.PushParent(style);
            style.Add(DynamicSetter(context, TemplatedControl.BackgroundProperty, "WhiteBrush"));
            style.Add(DynamicSetter(context, TemplatedControl.BorderBrushProperty, "StrokeBrush"));
            style.Add(DynamicSetter(context, TemplatedControl.ForegroundProperty, "FontBrush"));
            style.Add(DynamicSetter(context, RTextBox.WatermarkForegroundProperty, "FontBrush"));
            style.Add(DynamicSetter(context, TextBox.SelectionBrushProperty, "TextControlSelectionHighlightColor"));
            // These setters take fixed values and need no context.
            style.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)));
            style.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 4)));
            style.Add(new Setter(RTextBox.WatermarkFontSizeProperty, 14D));
            style.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            style.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            style.Add(new Setter(Avalonia.Input.InputElement.CursorProperty, new Avalonia.Input.Cursor(Avalonia.Input.StandardCursorType.Ibeam)));
            // The style is popped before the second style is built, so that second style is not
            // nested under it.
            context.PopParent();
            styles.Add(style);
            // The floating watermark is not used: hidden, it leaves the text its full height.
            var floating = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(RTextBox))), typeof(TextBlock)), "PART_FloatingWatermark")
            };
            // The selector matches only a TextBlock named PART_FloatingWatermark inside an
            // RTextBox's template, not text blocks elsewhere.
            floating.Add(new Setter(Visual.IsVisibleProperty, false));
            styles.Add(floating);
            // This pop removes the styles object and leaves the stack empty.
            context.PopParent();
            return styles;
        }
    }

    public partial class XamlClosures : XamlClosureBuilder
    {
        /// <summary>PopupWindow's styles: a window without system decorations and XamlClosure_39 as its template.</summary>
        public static Styles BuildPopupWindowStyles(IServiceProvider prov)
        {
            var styles = new Styles();
            var context = new Context(prov, new object[] { NamespaceInfoProvider.Singleton }, "avares://PDFSignToolPro/Controls/PopupWindow.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            var style = TemplateStyle(context, typeof(PopupWindow), XamlClosure_39.Build);
            context.PushParent(style);
            style.Add(DynamicSetter(context, TemplatedControl.BackgroundProperty, "WhiteBrush"));
            style.Add(DynamicSetter(context, TemplatedControl.BorderBrushProperty, "GrayBrush"));
            style.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)));
            // With system decorations off, the operating system draws no title bar or frame,
            // leaving the one-pixel border set above as the window's edge.
            style.Add(new Setter(Window.SystemDecorationsProperty, SystemDecorations.None));
            // The icon is fixed at 16 by 16.
            style.Add(new Setter(PopupWindow.IconWidthProperty, 16D));
            style.Add(new Setter(PopupWindow.IconHeightProperty, 16D));
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            return styles;
        }
    }
}
#pragma warning restore CS1591

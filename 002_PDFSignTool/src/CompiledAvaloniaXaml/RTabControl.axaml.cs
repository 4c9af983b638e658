/*
 * Builds the style set for the RTabControl tab control and its TabItem headers by filling a Styles
 * collection in code. BuildRTabControlStyles creates an empty Styles and hands it to
 * PopulateRTabControlStyles. That method first registers a deferred converter resource. It then
 * appends a control style with its template, a rule for the items presenter's margin, a base
 * TabItem style, and rules for the selected, pointer-over and pressed states. One context object
 * carries the root, a parent stack and the current target property, and each markup extension is
 * evaluated while its setter sits on top of that stack.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class __AvaloniaXamlIlPopulateTrampoline
    {
        /// <summary>
        /// Fills rootInstance in place, using prov for the services that markup extensions ask for
        /// while they produce values. Styles are appended in the order written, and that order
        /// decides which rule wins when several set the same property with equal priority. Calling
        /// this twice on one instance appends every style a second time.
        /// </summary>
        public static void PopulateRTabControlStyles(global::System.IServiceProvider prov, global::Avalonia.Styling.Styles rootInstance)
        {
            // The context receives the namespace information provider, so prefixed type names such
            // as controls:RTabControl in the binding paths below can be resolved when the
            // extensions are evaluated.
            var context = new
            XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { NamespaceInfoProvider.Singleton }, "avares://PDFSignToolPro/Controls/RTabControl.axaml");
            // Root and intermediate root are both the Styles instance, because the collection
            // being filled is itself the top of the tree.
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            var __parent0_ = (rootInstance);
            // Pushing the root first keeps it at the bottom of the parent stack for every later
            // extension; the matching pop comes just before the name-scope handling at the end.
            context.PushParent(__parent0_);
            // __parent1_ is the same Styles object, so the resource lands in the root's own
            // dictionary. AddDeferred stores only a factory, and the converter object is not built
            // until something first looks up this key.
            var __parent1_ = (__parent0_);
            ((global::Avalonia.Controls.ResourceDictionary)__parent1_.Resources).AddDeferred((object)"RatioThicknessConverter", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_41.Build, context));
            var __parent2_ = (__parent1_);
            // OfType matches controls whose type is exactly RTabControl, so a subclass of it would
            // not pick up this style.
            var __parent3_ = new global::Avalonia.Styling.Style();
            context.PushParent(__parent3_);
            __parent3_.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::PDFSignTool.Controls.RTabControl));
            var __parent4_ = (__parent3_);
            // __parent3_ and __parent4_ refer to the same Style, so setters added through either
            // name end up in one list. With ClipToBounds false, content can draw past the
            // control's bounds.
            __parent3_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Visual.ClipToBoundsProperty,
                Value = false
            }
            );
            __parent4_.Add(
            new global::Avalonia.Styling.Setter()
            {
                // Thickness with four arguments is left, top, right, bottom, so this clears the
                // margin on every side.
                Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                Value = new global::Avalonia.Thickness(0, 0, 0, 0)
            }
            );
            // Each setter whose value comes from an extension is pushed while the value is
            // produced and popped before being added to the style. This lets the extension see the
            // setter as its immediate parent.
            var __parent5_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent5_);
            __parent5_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
            // Marking the target as Setter.Value tells the extension it is filling a setter. The
            // target is reset to null right after, so the next extension does not see a stale
            // target.
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // A dynamic resource yields a binding rather than a fixed value. A later change to the
            // TabItemMargin resource therefore reaches the control's Padding without the styles
            // being rebuilt.
            __parent5_.Value = (global::Avalonia.Data.IBinding)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabItemMargin") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent4_.Add(__parent5_);
            var __parent6_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent6_);
            __parent6_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // Background follows the TabControlBackground resource in the same live way as Padding
            // above.
            __parent6_.Value = (global::Avalonia.Data.IBinding)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabControlBackground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent4_.Add(__parent6_);
            var __parent7_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent7_);
            __parent7_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            // The template is pushed while its content factory is attached, then popped, so the
            // stack returns to the setter before the setter is popped.
            var __parent8_ = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(__parent8_);
            // Template content is stored as a factory rather than a built tree, so each templated
            // RTabControl gets its own set of visual parts.
            __parent8_.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_42.Build, context);
            context.PopParent();
            __parent7_.Value = (global::Avalonia.Controls.Templates.IControlTemplate)(__parent8_);
            context.PopParent();
            __parent4_.Add(__parent7_);
            // Popping the control style leaves only the root on the stack again.
            context.PopParent();
            __parent2_.Add(__parent3_);
            var __parent9_ = (__parent1_);
            var __parent10_ = new global::Avalonia.Styling.Style();
            // Equivalent to RTabControl[TabStripPlacement=Top] /template/
            // ItemsPresenter#PART_ItemsPresenter. It zeroes the margin only when the strip is
            // docked at the top; Left, Right or Bottom placements keep whatever margin the
            // presenter has otherwise. Nothing is pushed for this style because its only setter
            // holds a literal.
            __parent10_.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.PropertyEquals(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::PDFSignTool.Controls.RTabControl)), global::Avalonia.Controls.TabControl.TabStripPlacementProperty, (global::Avalonia.Controls.Dock)(global::Avalonia.Controls.Dock.Top))), typeof(global::Avalonia.Controls.Presenters.ItemsPresenter)), "PART_ItemsPresenter");
            __parent10_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                Value = new global::Avalonia.Thickness(0, 0, 0, 0)
            }
            );
            __parent9_.Add(__parent10_);
            var __parent11_ = (__parent1_);
            var __parent12_ = new global::Avalonia.Styling.Style();
            context.PushParent(__parent12_);
            // The selector has no RTabControl ancestor in it, so it matches every TabItem these
            // styles reach. The values that depend on an RTabControl are read through the parent
            // bindings that follow.
            __parent12_.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem));
            var __parent13_ = (__parent12_);
            __parent12_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty,
                Value = 14.0
            }
            );
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                // Weight 700 is the bold weight on the usual 100 to 900 scale.
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontWeightProperty,
                Value = (global::Avalonia.Media.FontWeight)700
            }
            );
            var __parent14_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent14_);
            // PressedForeground is an attached property used as a holding slot on each TabItem.
            // The pressed-state rule further down reads it back through a template binding.
            __parent14_.Property = global::PDFSignTool.Core.ControlAttachProperty.PressedForegroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // The $parent[controls:RTabControl] path walks up from the TabItem to the nearest
            // RTabControl and reads SelectHeadForeground by reflection at run time. Renaming that
            // property on the control would therefore not be caught when building.
            __parent14_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].SelectHeadForeground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent14_);
            var __parent15_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent15_);
            __parent15_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // The base background of every header comes from the owning control's HeadBackground;
            // the PART_LayoutRoot rule below shows it through a template binding.
            __parent15_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].HeadBackground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent15_);
            var __parent16_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent16_);
            // HoverForeground is fed from the same SelectHeadForeground as PressedForeground. As a
            // result, hover, press and selection all end up showing one brush.
            __parent16_.Property = global::PDFSignTool.Core.ControlAttachProperty.HoverForegroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            __parent16_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].SelectHeadForeground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent16_);
            var __parent17_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent17_);
            __parent17_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // The resting text colour is HeadForeground; the selected-state rule replaces it with
            // SelectHeadForeground.
            __parent17_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].HeadForeground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent17_);
            var __parent18_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent18_);
            __parent18_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // Header padding has its own resource, TabItemHeaderMargin, separate from the
            // TabItemMargin used for the control's padding.
            __parent18_.Value = (global::Avalonia.Data.IBinding)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabItemHeaderMargin") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent18_);
            var __parent19_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent19_);
            __parent19_.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            __parent19_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].BorderBrush") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent19_);
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                // Left 0, top 1, right 1, bottom 1: with headers side by side, each draws only its
                // right edge, so neighbours share one 1-unit line instead of two.
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                Value = new global::Avalonia.Thickness(0, 1, 1, 1)
            }
            );
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                Value = new global::Avalonia.Thickness(0, 0, 0, 0)
            }
            );
            var __parent20_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent20_);
            // MinHeight comes from a resource while Height is bound to HeadHeight below. Layout
            // clamps Height up to MinHeight, so with HeadHeight 30 and TabItemMinHeight 40 the
            // header is 40 tall.
            __parent20_.Property = global::Avalonia.Layout.Layoutable.MinHeightProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            __parent20_.Value = (global::Avalonia.Data.IBinding)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabItemMinHeight") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent20_);
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty,
                Value = global::Avalonia.Layout.HorizontalAlignment.Center
            }
            );
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty,
                Value = global::Avalonia.Layout.VerticalAlignment.Center
            }
            );
            var __parent21_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent21_);
            __parent21_.Property = global::Avalonia.Layout.Layoutable.WidthProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // Width and Height are read from the owning RTabControl, so all its headers share one
            // size.
            __parent21_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].HeadWidth") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent21_);
            var __parent22_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent22_);
            __parent22_.Property = global::Avalonia.Layout.Layoutable.HeightProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            __parent22_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].HeadHeight") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent13_.Add(__parent22_);
            __parent13_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = 
                new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    // The header template is also built per item from a factory. The rules below
                    // that target PART_LayoutRoot and PART_SelectedPipe take effect only for
                    // Border parts with those names inside this template.
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_44.Build, context)
                }
            }
            );
            context.PopParent();
            __parent11_.Add(__parent12_);
            var __parent23_ = (__parent1_);
            var __parent24_ = new global::Avalonia.Styling.Style();
            // Equivalent to TabItem /template/ Border#PART_LayoutRoot. The TemplateBinding copies
            // the TabItem's own Background, which is HeadBackground from the base style, onto the
            // border.
            __parent24_.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem))), typeof(global::Avalonia.Controls.Border)), "PART_LayoutRoot");
            __parent24_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Border.BackgroundProperty,
                Value = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Border.BackgroundProperty).ProvideValue()
            }
            );
            __parent23_.Add(__parent24_);
            var __parent25_ = (__parent1_);
            var __parent26_ = new global::Avalonia.Styling.Style();
            context.PushParent(__parent26_);
            // Applies to a TabItem while it carries the :selected pseudo-class. Being added later
            // than the base TabItem style, its values take precedence for a selected tab.
            __parent26_.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), ":selected");
            var __parent27_ = (__parent26_);
            // __parent27_ and __parent28_ are further names for this same Style.
            var __parent28_ = __parent27_;
            var __parent29_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent29_);
            __parent29_.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // A selected header's text takes SelectHeadForeground from the nearest RTabControl.
            __parent29_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].SelectHeadForeground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent28_.Add(__parent29_);
            __parent27_.Add(
            new global::Avalonia.Styling.Setter()
            {
                // Compared with the base 0,1,1,1, the bottom edge drops to 0, so a selected header
                // has no line under it.
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                Value = new global::Avalonia.Thickness(0, 1, 1, 0)
            }
            );
            context.PopParent();
            __parent25_.Add(__parent26_);
            var __parent31_ = (__parent1_);
            var __parent32_ = new global::Avalonia.Styling.Style();
            context.PushParent(__parent32_);
            // Equivalent to TabItem:selected /template/ Border#PART_LayoutRoot. It comes after the
            // unconditional PART_LayoutRoot rule, so a selected header's border shows
            // ContentBackground instead of HeadBackground.
            __parent32_.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), ":selected")), typeof(global::Avalonia.Controls.Border)), "PART_LayoutRoot");
            var __parent33_ = (__parent32_);
            var __parent34_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent34_);
            __parent34_.Property = global::Avalonia.Controls.Border.BackgroundProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            __parent34_.Value = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.ReflectionBindingExtension("$parent[controls:RTabControl].ContentBackground") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent33_.Add(__parent34_);
            context.PopParent();
            __parent31_.Add(__parent32_);
            var __parent35_ = (__parent1_);
            var __parent36_ = new global::Avalonia.Styling.Style();
            // While the pointer is over a header, the layout border's foreground is taken from the
            // TabItem's HoverForeground through a template binding. Because the base style fed
            // HoverForeground from SelectHeadForeground, a hovered tab shows that brush.
            __parent36_.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), ":pointerover")), typeof(global::Avalonia.Controls.Border)), "PART_LayoutRoot");
            var __parent37_ = (__parent36_);
            __parent37_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.TextBlock.ForegroundProperty,
                Value = new global::Avalonia.Data.TemplateBinding(global::PDFSignTool.Core.ControlAttachProperty.HoverForegroundProperty).ProvideValue()
            }
            );
            __parent35_.Add(__parent36_);
            var __parent39_ = (__parent1_);
            var __parent40_ = new global::Avalonia.Styling.Style();
            // The :pressed rule sits after :pointerover, and a press normally happens while
            // hovering, so its PressedForeground value wins for the same property. Both values
            // currently trace back to SelectHeadForeground.
            __parent40_.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), ":pressed")), typeof(global::Avalonia.Controls.Border)), "PART_LayoutRoot");
            var __parent41_ = (__parent40_);
            __parent41_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.TextBlock.ForegroundProperty,
                Value = new global::Avalonia.Data.TemplateBinding(global::PDFSignTool.Core.ControlAttachProperty.PressedForegroundProperty).ProvideValue()
            }
            );
            __parent39_.Add(__parent40_);
            var __parent42_ = (__parent1_);
            var __parent43_ = new global::Avalonia.Styling.Style();
            context.PushParent(__parent43_);
            var __parent44_ = (__parent43_);
            // Either branch of the Or selector matches the Border named PART_SelectedPipe inside a
            // TabItem template, one for TabStripPlacement Top and one for Bottom. For Left or
            // Right placement neither branch matches, so these setters do not apply.
            __parent43_.Selector = global::Avalonia.Styling.Selectors.Or((System.Collections.Generic.IReadOnlyList<global::Avalonia.Styling.Selector>)(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector> {global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.PropertyEquals(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), global::Avalonia.Controls.TabItem.TabStripPlacementProperty, (global::Avalonia.Controls.Dock)(global::Avalonia.Controls.Dock.Top))), typeof(global::Avalonia.Controls.Border)), "PART_SelectedPipe"), global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.PropertyEquals(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TabItem)), global::Avalonia.Controls.TabItem.TabStripPlacementProperty, (global::Avalonia.Controls.Dock)(global::Avalonia.Controls.Dock.Bottom))), typeof(global::Avalonia.Controls.Border)), "PART_SelectedPipe")})
            );
            var __parent45_ = new global::Avalonia.Styling.Setter();
            context.PushParent(__parent45_);
            __parent45_.Property = global::Avalonia.Layout.Layoutable.HeightProperty;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
            // The pipe's height comes from the TabItemPipeThickness resource. Together with
            // Stretch and Bottom alignment below, the pipe forms a full-width bar along the
            // header's lower edge.
            __parent45_.Value = (global::Avalonia.Data.IBinding)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabItemPipeThickness") { }
            .ProvideValue(context));
            context.ProvideTargetProperty = null;
            context.PopParent();
            __parent44_.Add(__parent45_);
            __parent44_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                Value = new global::Avalonia.Thickness(0, 0, 0, 0)
            }
            );
            __parent44_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty,
                Value = global::Avalonia.Layout.HorizontalAlignment.Stretch
            }
            );
            __parent44_.Add(
            new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                Value = global::Avalonia.Layout.VerticalAlignment.Bottom
            }
            );
            context.PopParent();
            __parent42_.Add(__parent43_);
            // This pop matches the push of the root at the start, leaving the context's parent
            // stack empty.
            context.PopParent();
            // The name scope is attached only when the root is a StyledElement. The scope is
            // completed in every case.
            if ((object)__parent0_ is global::Avalonia.StyledElement ___parent0_nsh)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(___parent0_nsh, context.AvaloniaNameScope);
            }
            // Completing the scope marks it as finished after all names from this content have
            // been registered.
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Convenience entry that returns a newly built and fully populated Styles. Callers that
        /// already hold an instance use PopulateRTabControlStyles directly.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildRTabControlStyles(global::System.IServiceProvider prov)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateRTabControlStyles(prov, rootInstance);
            return rootInstance;
        }
    }
}

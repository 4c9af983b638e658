/*
 * Builds, on each call, the visual tree for a text-box template. The tree is a
 * DataValidationErrors wrapper whose content is a Panel that layers a background border under a
 * three-column grid: left content, the text area, and right content. Build creates each element,
 * attaches it to its parent, and binds most visual properties through TemplateBinding, so the tree
 * follows the TextBox and RTextBox properties of the control it is applied to. One XamlIlContext
 * carries the service provider, the name scope and a parent stack. Each PushParent has a matching
 * PopParent, and each BeginInit has a matching EndInit once that element's children are in place.
 */
namespace CompiledAvaloniaXaml
{
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
	public partial class XamlClosures
	{
		partial class XamlClosure_46
		{
			/// <summary>
			/// Returns the DataValidationErrors root typed as object, after every element below it
			/// has been attached and initialized. The root-object lookup below skips a null prov.
			/// </summary>
			public static object Build(global::System.IServiceProvider prov)
			{
				// The context bundles the provider, the namespace info provider and the markup
				// file's resource URI. Every later step reads or writes state through it,
				// including the name scope, the parent stack and the target property used by
				// markup extensions.
				var global = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(
				prov, 
				new object[] {
					NamespaceInfoProvider.Singleton,
				}
				, "avares://PDFSignToolPro/Controls/RTextBox.axaml");
				object parentServiceRoot;
				// Only when the provider offers an IRootObjectProvider is that root copied into
				// the context as a Styles object; otherwise RootObject stays unset.
				if (prov != null && (parentServiceRoot = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider))) != null) global.RootObject = (global::Avalonia.Styling.Styles)((global::Avalonia.Markup.Xaml.IRootObjectProvider)parentServiceRoot).RootObject;
				// IntermediateRoot is the element this call returns. Its BeginInit opens an
				// initialization batch that stays open until the whole tree below it is attached,
				// just before the return.
				global.IntermediateRoot = new global::Avalonia.Controls.DataValidationErrors();
				((global::System.ComponentModel.ISupportInitialize)(global.IntermediateRoot)).BeginInit();
				// Typed alias of IntermediateRoot, used for the property setters that follow.
				var validationErrors = (global::Avalonia.Controls.DataValidationErrors)global.IntermediateRoot;
				// Pushed first and popped last, so it is the outermost parent on the stack for
				// everything built below. The later pops unwind the stack in reverse order.
				global.PushParent(validationErrors);

				var errorTemplate = new global::Avalonia.Markup.Xaml.Templates.DataTemplate();
				global.PushParent(errorTemplate);
				// Content is a factory, not a control: XamlClosure_47.Build runs later with this
				// same context, so no error visuals are created here. The template is pushed as
				// parent only while the factory is made.
				errorTemplate.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_47.Build, global);
				global.PopParent();
				// Set at Template priority, so a local value set on the control still takes
				// precedence over this error template.
				validationErrors.SetValue(global::Avalonia.Controls.DataValidationErrors.ErrorTemplateProperty, (global::Avalonia.Controls.Templates.IDataTemplate)errorTemplate, global::Avalonia.Data.BindingPriority.Template);

				// A plain Panel puts its children in the same space. The border below is therefore
				// drawn behind the content border rather than around it.
				var contentPanel = new global::Avalonia.Controls.Panel();
				((global::System.ComponentModel.ISupportInitialize)(contentPanel)).BeginInit();
				validationErrors.Content = contentPanel;
				global.PushParent(contentPanel);

				var borderElement = new global::Avalonia.Controls.Border();
				((global::System.ComponentModel.ISupportInitialize)(borderElement)).BeginInit();
				// Added before the content border, so it is drawn underneath it.
				contentPanel.Children.Add(borderElement);
				// Draws the background, brush, thickness and corner radius but holds no child.
				// Both the Name and the name-scope entry are set so the part can be looked up as
				// PART_BorderElement.
				borderElement.Name = "PART_BorderElement";
				global.AvaloniaNameScope.Register("PART_BorderElement", borderElement);
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Layout.Layoutable.MinWidthProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MinWidthProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Layout.Layoutable.MinHeightProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MinHeightProperty).ProvideValue(), null);
				// The corner radius comes from the attached
				// ControlAttachProperty.CornerRadiusProperty on the templated control, not from a
				// property of TextBox itself.
				global::Avalonia.AvaloniaObjectExtensions.Bind(borderElement, global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::PDFSignTool.Core.ControlAttachProperty.CornerRadiusProperty).ProvideValue(), null);
				((global::System.ComponentModel.ISupportInitialize)(borderElement)).EndInit();

				// Holds the real content. Its Margin equals BorderThickness, so content stays
				// inside the outline drawn by the sibling border; for example, a thickness of 2
				// insets the grid by 2 on every side.
				var contentBorder = new global::Avalonia.Controls.Border();
				((global::System.ComponentModel.ISupportInitialize)(contentBorder)).BeginInit();
				contentPanel.Children.Add(contentBorder);
				global.PushParent(contentBorder);
				global::Avalonia.AvaloniaObjectExtensions.Bind(contentBorder, global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);

				var grid = new global::Avalonia.Controls.Grid();
				((global::System.ComponentModel.ISupportInitialize)(grid)).BeginInit();
				contentBorder.Child = grid;
				global.PushParent(grid);
				// Columns are Auto, 1* and Auto: the side columns size to their presenters and the
				// middle takes what remains. For example, a 300-wide grid with 40 on the left and
				// 20 on the right leaves 240 for the text area.
				var columns = new global::Avalonia.Controls.ColumnDefinitions() { Capacity = 3 };
				columns.Add(new global::Avalonia.Controls.ColumnDefinition(0, global::Avalonia.Controls.GridUnitType.Auto));
				columns.Add(new global::Avalonia.Controls.ColumnDefinition(1, global::Avalonia.Controls.GridUnitType.Star));
				columns.Add(new global::Avalonia.Controls.ColumnDefinition(0, global::Avalonia.Controls.GridUnitType.Auto));
				grid.ColumnDefinitions = columns;

				var leftContentPresenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
				((global::System.ComponentModel.ISupportInitialize)(leftContentPresenter)).BeginInit();
				grid.Children.Add(leftContentPresenter);
				leftContentPresenter.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 0, global::Avalonia.Data.BindingPriority.Template);
				leftContentPresenter.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 1, global::Avalonia.Data.BindingPriority.Template);
				// DynamicSetters_40.DynamicSetter_1 receives the presenter, Template priority and
				// a template binding to InnerLeftContent. The right presenter uses the same call
				// with InnerRightContent.
				DynamicSetters_40.DynamicSetter_1(leftContentPresenter, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.InnerLeftContentProperty).ProvideValue());
				((global::System.ComponentModel.ISupportInitialize)(leftContentPresenter)).EndInit();

				// Middle column. Its Margin is bound to the control's Padding, so padding applies
				// around the watermarks and text but not to the side presenters.
				var innerDockPanel = new global::Avalonia.Controls.DockPanel();
				((global::System.ComponentModel.ISupportInitialize)(innerDockPanel)).BeginInit();
				grid.Children.Add(innerDockPanel);
				global.PushParent(innerDockPanel);
				innerDockPanel.Name = "PART_InnerDockPanel";
				global.AvaloniaNameScope.Register("PART_InnerDockPanel", innerDockPanel);
				innerDockPanel.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
				innerDockPanel.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 1, global::Avalonia.Data.BindingPriority.Template);
				global::Avalonia.AvaloniaObjectExtensions.Bind(innerDockPanel, global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);

				var floatingWatermark = new global::Avalonia.Controls.TextBlock();
				((global::System.ComponentModel.ISupportInitialize)(floatingWatermark)).BeginInit();
				innerDockPanel.Children.Add(floatingWatermark);
				// Pushed as parent while its DynamicResource is resolved, and popped once its
				// setters are done.
				global.PushParent(floatingWatermark);
				floatingWatermark.Name = "PART_FloatingWatermark";
				global.AvaloniaNameScope.Register("PART_FloatingWatermark", floatingWatermark);
				var accentResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SystemAccentColor");
				// ProvideTargetProperty names Foreground only while the resource extension builds
				// its value. It is cleared right after so a later extension does not see a stale
				// target.
				global.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.ForegroundProperty;
				var accentBinding = accentResource.ProvideValue(global);
				global.ProvideTargetProperty = null;
				// Bound rather than set, so the foreground follows later changes to the
				// SystemAccentColor resource.
				global::Avalonia.AvaloniaObjectExtensions.Bind(floatingWatermark, global::Avalonia.Controls.TextBlock.ForegroundProperty, accentBinding, null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(floatingWatermark, global::Avalonia.Controls.TextBlock.FontSizeProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue(), null);
				// Shows the same Watermark text as PART_Watermark, but in the accent colour and at
				// the control's own FontSize.
				global::Avalonia.AvaloniaObjectExtensions.Bind(floatingWatermark, global::Avalonia.Controls.TextBlock.TextProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.WatermarkProperty).ProvideValue(), null);
				// Docked Top, so it sits above the scroll viewer. The scroll viewer, as the later
				// child of the DockPanel, fills the remaining space.
				floatingWatermark.SetValue(global::Avalonia.Controls.DockPanel.DockProperty, global::Avalonia.Controls.Dock.Top, global::Avalonia.Data.BindingPriority.Template);
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(floatingWatermark)).EndInit();

				var scrollViewer = new global::Avalonia.Controls.ScrollViewer();
				((global::System.ComponentModel.ISupportInitialize)(scrollViewer)).BeginInit();
				innerDockPanel.Children.Add(scrollViewer);
				// Both scroll bar visibilities are read from ScrollViewer properties on the
				// templated control, not fixed here.
				global::Avalonia.AvaloniaObjectExtensions.Bind(scrollViewer, global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(scrollViewer, global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty).ProvideValue(), null);

				// This Panel overlays the watermark and the text presenter in one area, so the
				// hint appears where typed text would be.
				var textPanel = new global::Avalonia.Controls.Panel();
				((global::System.ComponentModel.ISupportInitialize)(textPanel)).BeginInit();
				scrollViewer.Content = textPanel;

				var watermark = new global::Avalonia.Controls.TextBlock();
				((global::System.ComponentModel.ISupportInitialize)(watermark)).BeginInit();
				textPanel.Children.Add(watermark);
				watermark.Name = "PART_Watermark";
				global.AvaloniaNameScope.Register("PART_Watermark", watermark);
				// Half opacity sets the hint apart from real text. Its brush and size come from
				// RTextBox's WatermarkForeground and WatermarkFontSize rather than from the text's
				// own settings.
				watermark.SetValue(global::Avalonia.Visual.OpacityProperty, 0.5, global::Avalonia.Data.BindingPriority.Template);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::PDFSignTool.Controls.RTextBox.WatermarkForegroundProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Controls.TextBlock.FontSizeProperty, new global::Avalonia.Data.TemplateBinding(global::PDFSignTool.Controls.RTextBox.WatermarkFontSizeProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Controls.TextBlock.TextProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.WatermarkProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Controls.TextBlock.TextAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextAlignmentProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Controls.TextBlock.TextWrappingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextWrappingProperty).ProvideValue(), null);
				// Visible only while Text is null or empty: IsNullOrEmpty turns the text into a
				// bool. Typing one character hides the hint, and clearing the text shows it again.
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextProperty) { Converter = global::Avalonia.Data.Converters.StringConverters.IsNullOrEmpty
				}.ProvideValue(), null);
				// Uses the same content alignments as the text presenter, so the hint sits where
				// the first typed character will appear.
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.HorizontalContentAlignmentProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(watermark, global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.VerticalContentAlignmentProperty).ProvideValue(), null);
				((global::System.ComponentModel.ISupportInitialize)(watermark)).EndInit();

				// Renders the text, caret and selection. It is registered as PART_TextPresenter
				// like the other named parts.
				var textPresenter = new global::Avalonia.Controls.Presenters.TextPresenter();
				((global::System.ComponentModel.ISupportInitialize)(textPresenter)).BeginInit();
				textPanel.Children.Add(textPresenter);
				textPresenter.Name = "PART_TextPresenter";
				global.AvaloniaNameScope.Register("PART_TextPresenter", textPresenter);
				// Zero margin at Template priority lines the presenter up with PART_Watermark,
				// which has no margin of its own.
				textPresenter.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0d, 0d, 0d, 0d), global::Avalonia.Data.BindingPriority.Template);
				// TwoWay is the only Mode set explicitly in this tree, so text changed in the
				// presenter flows back to TextBox.Text. The bindings below set no Mode.
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.TextProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay }.ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.CaretIndexProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.CaretIndexProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.SelectionStartProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.SelectionStartProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.SelectionEndProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.SelectionEndProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.TextAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextAlignmentProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.TextWrappingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.TextWrappingProperty).ProvideValue(), null);
				// PasswordChar and RevealPassword are passed through, so masking follows the
				// control's settings.
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.PasswordCharProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.PasswordCharProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.RevealPasswordProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.RevealPasswordProperty).ProvideValue(), null);
				// Selection and caret brushes come from the TextBox as well, so this template does
				// not fix any selection colours.
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.SelectionBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.SelectionBrushProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.SelectionForegroundBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.SelectionForegroundBrushProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Controls.Presenters.TextPresenter.CaretBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.CaretBrushProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.HorizontalContentAlignmentProperty).ProvideValue(), null);
				global::Avalonia.AvaloniaObjectExtensions.Bind(textPresenter, global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.VerticalContentAlignmentProperty).ProvideValue(), null);
				((global::System.ComponentModel.ISupportInitialize)(textPresenter)).EndInit();
				((global::System.ComponentModel.ISupportInitialize)(textPanel)).EndInit();
				((global::System.ComponentModel.ISupportInitialize)(scrollViewer)).EndInit();
				// The EndInit calls just above close textPresenter, textPanel and scrollViewer in
				// innermost-first order. Here innerDockPanel leaves the parent stack; the scroll
				// viewer and the parts inside it were never pushed, so there is nothing else to
				// pop for them.
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(innerDockPanel)).EndInit();

				var rightContentPresenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
				((global::System.ComponentModel.ISupportInitialize)(rightContentPresenter)).BeginInit();
				grid.Children.Add(rightContentPresenter);
				// Right adornment in column 2, the last Auto column, set up like the left
				// presenter.
				rightContentPresenter.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
				rightContentPresenter.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 1, global::Avalonia.Data.BindingPriority.Template);
				DynamicSetters_40.DynamicSetter_1(rightContentPresenter, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.TextBox.InnerRightContentProperty).ProvideValue());
				((global::System.ComponentModel.ISupportInitialize)(rightContentPresenter)).EndInit();
				// Each remaining pop closes the most recent push: grid here, then the content
				// border, the content panel and finally the root. Each pop is followed by that
				// element's EndInit.
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(grid)).EndInit();
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(contentBorder)).EndInit();
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(contentPanel)).EndInit();
				global.PopParent();
				((global::System.ComponentModel.ISupportInitialize)(global.IntermediateRoot)).EndInit();
				// Returned only after the root's EndInit, so the caller receives a tree whose
				// initialization batches are all closed.
				return global.IntermediateRoot;
			}
		}
	}
}

/*
 * An editable combo box: tapping the control opens a popup list, and choosing an item closes the
 * popup and copies the item's text into the text box.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ReactiveUI;

namespace PDFSignTool.Controls;

public class EditableCombobox : UserControl
{
	internal TextBox Input;
	internal Popup Popup;
	internal ListBox Options;

	public EditableCombobox()
	{
		this.InitializeComponent();
		Tapped += (s, e) => Dropdown_Tapped(s, e);
		// A null selection is filtered out, so clearing the list's selection leaves the typed text
		// unchanged.
		Options.GetObservable(ListBox.SelectedItemProperty).WhereNotNull().Select(selected => selected.ToString()!).Subscribe(selected =>
		{
			Popup.IsOpen = false;
			Input.Text = selected;
		});
    }

	private void Dropdown_Tapped(object? sender, RoutedEventArgs arg)
	{
		Popup.IsOpen = true;
    }

	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml) AvaloniaXamlLoader.Load(this);
		Input = this.FindNameScope()?.Find<TextBox>("Input");
		Popup = this.FindNameScope()?.Find<Popup>("Popup");
		Options = this.FindNameScope()?.Find<ListBox>("Options");
	}
}

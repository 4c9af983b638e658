/*
 * Lets the user pick a color by clicking buttons: each click parses the button's background into
 * SelectColor. Confirm sets IsChoice and closes, while cancel only closes, so callers check
 * IsChoice before reading SelectColor.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace PDFSignTool.Views;

public partial class SimpColorPickWindow : Window
{
    public SimpColorPickWindow()
    {
        InitializeComponent();
    }

    public static readonly StyledProperty<Color> SelectColorProperty = AvaloniaProperty.Register<SimpColorPickWindow, Color>(
        nameof(SelectColor), default, false, Avalonia.Data.BindingMode.OneWay);

    public Color SelectColor
    {
        get => GetValue(SelectColorProperty);
        set => SetValue(SelectColorProperty, value);
    }

    private void Button_OnClick(object? sender, RoutedEventArgs e)
    {
        try
        {
            // The clicked button's background text is parsed. If it is not a color, the previous
            // selection stays.
            if (!Color.TryParse((sender as Button).Background.ToString(), out var color))
            {
                return;
            }

            SelectColor = color;
        }
        catch (Exception ex)
        {
            //ignore
        }
    }

    /// <summary>
    /// This stays false unless confirm is pressed, so cancel or closing the window counts as no
    /// choice.
    /// </summary>
    public bool IsChoice = false;

    private void BtnConfirm_OnClick(object? sender, RoutedEventArgs e)
    {
        IsChoice = true;
        this.Close();
    }

    private void BtnCancel_OnClick(object? sender, RoutedEventArgs e)
    {
        this.Close();
    }
}

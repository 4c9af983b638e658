/*
 * Code-behind for a settings page bound to a view model from SetPageViewModel.GetInstance. Saving
 * first checks every RTextBox on the page for binding validation errors, then asks the view model
 * to check glyphs, and calls Save only if both pass. Restoring defaults, once the user confirms,
 * swaps in a new instance and rebinds the page to it. A left click opens a modal colour picker
 * that writes the chosen colour back to the view model.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using AvaloniaExtend.Utilitys;
using PDFSignTool.Controls;
using PDFSignTool.ViewModels;
using MsgBox = PDFSignTool.Controls.MessageBox;

namespace PDFSignTool.Views
{
    public partial class SettingPage : UserControl
    {
        /// <summary>
        /// Replaced on restore, so every handler reads the instance currently bound.
        /// </summary>
        private SetPageViewModel _viewModel;

        public SettingPage()
        {
            this.InitializeComponent();
            _viewModel = SetPageViewModel.GetInstance(true, false);
            DataContext = _viewModel;
        }

        private async void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var textBoxes = this.GetChildrens<RTextBox>();


                foreach (var child in textBoxes)
                {
                    // Stops at the first box with an error: shows its first non-null error,
                    // focuses that box and saves nothing.
                    if (DataValidationErrors.GetHasErrors(child))
                    {
                        // If every listed error is null, First throws and the outer catch shows
                        // the generic failure message.
                        var tips = DataValidationErrors.GetErrors(child).First(i => i != null).ToString();
                        await MsgBox.Show(App.MainWindow, tips, "保存失败", MessageBoxButtons.Ok);
                        child.Focus();
                        return;
                    }
                }


                if (!_viewModel.CheckGlyphExist(out string glyphTips))
                {
                    await MsgBox.Show(App.MainWindow, glyphTips, "保存失败", MessageBoxButtons.Ok);
                    return;
                }

                _viewModel.Save();
                await MsgBox.Show(App.MainWindow, "保存成功");
            }
            catch (Exception)
            {
                // Any exception from validation, the glyph check or Save ends here.
                await MsgBox.Show(App.MainWindow, "保存失败");
            }
        }

        private async void BtnRestoreDefault_OnClick(object sender, RoutedEventArgs e)
        {
            var result = await MsgBox.Show(App.MainWindow, "是否确认恢复默认设置", "恢复默认",
                MessageBoxButtons.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            _viewModel = SetPageViewModel.GetInstance(false, true);
            // Emptied first: a binding republishes only a changed value, and a refused text was never written.
            DataContext = null;
            DataContext = _viewModel;
        }

        private async void InputElement_OnPointerPressed(object sender, global::Avalonia.Input.PointerPressedEventArgs e)
        {
            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
                return;

            var colorPicker = new SimpColorPickWindow();
            colorPicker.SelectColor = _viewModel.WatermarkColor;
            await colorPicker.ShowDialog(App.MainWindow);
            // Closing the picker without a choice keeps the current colour.
            if (!colorPicker.IsChoice)
                return;
            _viewModel.WatermarkColor = colorPicker.SelectColor;
        }
    }
}

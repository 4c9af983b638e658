/*
 * Gates opening a PDF behind a network check and a licence check, then shows the chosen file in a
 * signing window. The button's command raises the view model's OpenPdfAction interaction, and
 * OnOpenPdfBtnClicked handles it. A blank stored auth code takes the trial-user check; otherwise
 * the code itself is verified. Only after a passed check does a file dialog open, and the picked
 * PDF goes to a DisplayPdfWindow with the sign configuration of the enclosing VisualSignPage.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using PDFSignTool.ViewModels;
using Avalonia.Controls;
using PDFSignTool.Common;
using TelneLia.Core.Helper;
using System;
using PDFSignTool.Models;
using PDFSignTool.Core;
using TelneLia.Core.Lang;
using PDFSignTool.Controls;
using Avalonia.VisualTree;
using System.Threading.Tasks;
using System.Linq;

namespace PDFSignTool.Views
{
    public partial class OpenPdf : ReactiveUserControl<OpenPdfViewModel>
    {
        public OpenPdf()
        {
            // Both bindings live only while the control is active and are disposed through the
            // CompositeDisposable on deactivation.
            this.WhenActivated(RegisterAction);
            InitializeComponent();
            ViewModel = new OpenPdfViewModel();
        }

        private async Task OnOpenPdfBtnClicked(IInteractionContext<Unit, Unit> context)
        {
            if (!NetworkHelper.IsConnectInternet())
            {
                // This throws instead of setting the output, so the failure reaches whoever
                // awaited the interaction.
                throw new Exception("请确保网络已连接");
            }
            string authCode = AuthModel.AuthCode;
            if (string.IsNullOrWhiteSpace(authCode))
            {
                AuthResult authResult = await AuthHelper.VerifyTrialUser();
                if (authResult.Code != 0)
                {
                    await MessageBox.Show(App.MainWindow, authResult.Message);
                    context.SetOutput(Unit.Default);
                    return;
                }
            }
            else
            {
                var authResult = await AuthHelper.VerifyAuthCode(authCode);
                if (authResult.Code != 0)
                {
                    // Only code -2 has its server message replaced with the localized resource
                    // text.
                    if (authResult.Code == -2)
                    {
                        authResult.Message = AppResource.请求验证失败;
                    }
                    await MessageBox.Show(App.MainWindow, authResult.Message);
                    // Positive failure codes also open the registration dialog with the error
                    // prefilled, while negative codes only show the message.
                    if (authResult.Code > 0)
                    {
                        RegisterPage registerPage = new RegisterPage();
                        registerPage.ViewModel.AcitvationCodeError = authResult.Message;
                        await registerPage.ShowDialog(App.MainWindow);
                    }
                    // Each handled path sets the output so the interaction counts as handled and
                    // the command completes.
                    context.SetOutput(Unit.Default);
                    return;
                }
            }
            var dialog = new OpenFileDialog()
            {
                AllowMultiple = false,
            };
            dialog.Filters = Constants.Pdf;
            var result = await dialog.ShowAsync(App.MainWindow);
            // A cancelled dialog yields null or an empty result, and nothing is opened; with
            // AllowMultiple false, only the first path is used.
            if (result != null && result.Any())
            {
                var visualSignPage = this.FindAncestorOfType<VisualSignPage>();
                DisplayPdfWindow displayPdfWindow = new DisplayPdfWindow(result.First(), visualSignPage.GetSignConfiguration());
                await displayPdfWindow.ShowDialog(App.MainWindow);
            }
            context.SetOutput(Unit.Default);
        }

        private void RegisterAction(CompositeDisposable disposables)
        {
            this.BindInteraction(ViewModel, vm => vm.OpenPdfAction, OnOpenPdfBtnClicked)
                .DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.OpenPdf, v => v.OpenPdfBtn)
                .DisposeWith(disposables);
        }
    }
}

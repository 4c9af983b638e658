/*
 * Drives signing of a single PDF. CapturePdfToSign and CaptureConfiguration must be called before
 * signing, because SignImp writes the page and location into the captured config. SignWrapper is
 * enabled only while the PDF waits to be signed or has failed and a page above zero is chosen. It
 * asks the view for a location through GetSignLocation, and each location is piped into Sign. Sign
 * checks the trial or the auth code, then calls SignProxy. Afterwards SignDoneAction reports the
 * PDF's description if the status became Succeed.
 */
using PDFSignTool.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using PDFSignTool.Core;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using PDFSignTool.Controls;
using PDFSignTool.Views;

namespace PDFSignTool.ViewModels
{
    public class SignPanelViewModel : ViewModelBase
    {
        private VisualSignConfig _config;

        [Reactive]
        public SignPdfItem Pdf { get; private set; }

        [Reactive]
        public int SignPage { get; set; }

        public Interaction<Unit, SignLocation> GetSignLocation { get; }

        public Interaction<string, Unit> SignDoneAction { get; }

        public ReactiveCommand<Unit, SignLocation> SignWrapper { get; }

        public ReactiveCommand<SignLocation, Unit> Sign { get; }

        public IObservable<SignStatus> CurrentSignStatus { get; }

        public SignPanelViewModel()
        {
            GetSignLocation = new Interaction<Unit, SignLocation>();
            SignDoneAction = new Interaction<string, Unit>();

            CurrentSignStatus = this.WhenAnyValue(x => x.Pdf.Status)
                .WhereNotNull();

            // Failed counts as ready so that a failed signing can be retried; CombineLatest emits
            // nothing until both the status and the page have produced a value.
            var waitingToSign = CurrentSignStatus.Select(x => x == SignStatus.Waiting || x == SignStatus.Failed);
            var hasSignLocationSelected = this.WhenAnyValue(x => x.SignPage).Select(x => x > 0);

            var canSign = waitingToSign.CombineLatest(hasSignLocationSelected)
                .Select(tup => tup.First && tup.Second);
            SignWrapper = ReactiveCommand.CreateFromObservable(StartSign, canSign);
            Sign = ReactiveCommand.CreateFromTask<SignLocation, Unit>(SignImp);

            this.WhenActivated(disposables =>
            {
                // Null locations are dropped, so a view that answers the interaction with null
                // cancels the signing without calling Sign.
                SignWrapper.WhereNotNull().InvokeCommand(Sign).DisposeWith(disposables);

                Sign.Where(_ => Pdf.Status == SignStatus.Succeed)
                    .Subscribe(_ =>
                    {
                        // An interaction's handlers only run once its Handle result is subscribed
                        // to, so the empty Subscribe is what actually shows the notice.
                        SignDoneAction.Handle(Pdf.Description).Subscribe();
                    }).DisposeWith(disposables);
            });
        }

        public void CapturePdfToSign(string pdf)
        {
            this.Pdf = new SignPdfItem(pdf)
            {
                Description = "请在要签署的位置单击签名"
            };
        }

        public void CaptureConfiguration(VisualSignConfig config)
        {
            _config = config;
        }

        private IObservable<SignLocation> StartSign()
        {
            return GetSignLocation.Handle(Unit.Default);
        }

        private async Task<Unit> SignImp(SignLocation location)
        {
            var authCode = AuthModel.AuthCode;
            // Without an auth code the user is checked as a trial user, and any nonzero result
            // code stops signing after showing its message.
            if (String.IsNullOrWhiteSpace(authCode))
            {
                var authResult = await AuthHelper.VerifyTrialUser();

                if (authResult.Code != 0)
                {
                    await MessageBox.Show(App.MainWindow, authResult.Message);
                    return Unit.Default;
                }
            }
            else
            {
                var result = await AuthHelper.VerifyAuthCode(authCode);
                if (result.Code != 0)
                {
                    // A result code of -2 gets a localized message instead of the server's; only
                    // positive codes also open the registration dialog with that message as the
                    // activation error.
                    if (result.Code == -2)
                    {
                        result.Message = TelneLia.Core.Lang.AppResource.请求验证失败;
                    }
                    await MessageBox.Show(App.MainWindow, result.Message);

                    if (result.Code > 0)
                    {
                        await new RegisterPage
                        {
                            ViewModel = { AcitvationCodeError = result.Message },
                        }.ShowDialog(App.MainWindow);
                    }
                    return Unit.Default;
                }
            }

            //actual signing
            _config.SignPage = SignPage;
            // The shared config is changed in place, so the last page and location chosen are what
            // the next signing uses.
            _config.SignLocation = location;
            SetPageViewModel viewModel = SetPageViewModel.GetInstance(false, false);
            await SignProxy.SignAsync(Pdf, _config, viewModel);
            return Unit.Default;
        }
    }
}

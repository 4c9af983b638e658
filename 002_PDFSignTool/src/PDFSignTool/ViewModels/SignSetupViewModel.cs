/*
 * Drives batch signing through two chained reactive commands. SignWrapper asks the view for a
 * BatchSignConfig through the GetSignConfiguration interaction, and on activation its non-null
 * results are fed into Sign, which checks network and authorization and then signs each PDF in
 * turn. The outcome or any error reaches the user through the SignDoneAction interaction.
 * InitSignCommand has to run before activation, because the activation block subscribes to both
 * commands.
 */
using Avalonia.VisualTree;
using TelneLia.Core;
using TelneLia.Core.Helper;
using TelneLia.Core.Lang;
using NLog;
using PDFSignTool.Core;
using PDFSignTool.Models;
using PDFSignTool.Views;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace PDFSignTool.ViewModels
{
    public class SignSetupViewModel : SignSetupSimpleViewModel
    {
        /// <summary>
        /// The view's handler returns a config, or null to cancel; null results are dropped by
        /// WhereNotNull before Sign runs.
        /// </summary>
        public Interaction<Unit, BatchSignConfig?> GetSignConfiguration { get; }
        public Interaction<string, Unit> SignDoneAction { get; }
        /// <summary>
        /// Assigned only in InitSignCommand and null until then.
        /// </summary>
        public ReactiveCommand<Unit, BatchSignConfig> SignWrapper { get; private set; }
        public ReactiveCommand<BatchSignConfig, SignStatistics> Sign { get; private set; }

        public SignSetupViewModel()
        {
            GetSignConfiguration = new Interaction<Unit, BatchSignConfig?>();
            SignDoneAction = new Interaction<string, Unit>();

            this.WhenActivated(disposables =>
            {
                // These subscriptions are made on each activation and disposed on deactivation, so
                // repeated activation does not stack handlers.
                SignWrapper.WhereNotNull().InvokeCommand(Sign).DisposeWith(disposables);
                // A run with Total 0, such as when no file is Ready or Failed, shows no message.
                Sign.Where(statistics => statistics.Total > 0).Subscribe(statistics => SignDoneAction.Handle(statistics.ToString()).Subscribe()).DisposeWith(disposables);
                // Exceptions from SignPdfsAsync, including the network and authorization failures,
                // are shown to the user as their message.
                Sign.ThrownExceptions.Subscribe(ex => SignDoneAction.Handle(ex.Message).Subscribe()).DisposeWith(disposables);
            });
        }

        /// <summary>
        /// canExecute gates asking the view for a config, and canSign gates the signing itself.
        /// </summary>
        public void InitSignCommand(IObservable<bool> canExecute, IObservable<bool> canSign)
        {
            SignWrapper = ReactiveCommand.CreateFromObservable(StartSign, canExecute);
            Sign = ReactiveCommand.CreateFromTask<BatchSignConfig, SignStatistics>(SignPdfsAsync, canSign);
        }

        /// <summary>
        /// Network and authorization are checked before any file is touched, so a failed check
        /// throws without changing any PDF's status.
        /// </summary>
        private async Task<SignStatistics> SignPdfsAsync(BatchSignConfig? config)
        {
            if (!NetworkHelper.IsConnectInternet())
            {
                throw new Exception("请确保网络已连接");
            }

            var authcode = AuthModel.AuthCode;
            // With no auth code, the trial check is used, and any non-zero Code counts as failure.
            if (string.IsNullOrWhiteSpace(authcode))
            {
                var trial = await AuthHelper.VerifyTrialUser();
                if (trial.Code != 0)
                {
                    throw new Exception(trial.Message);
                }
            }
            else
            {
                var result = await AuthHelper.VerifyAuthCode(authcode);

                if (result.Code != 0)
                {
                    // Code -2 gets a localized message in place of the returned one.
                    if (result.Code == -2)
                    {
                        result.Message = AppResource.请求验证失败;
                    }

                    // Positive codes show the register view on the batch sign page, if that page
                    // is found in the main window.
                    if (result.Code > 0)
                    {
                        var vm = App.MainWindow?.FindDescendantOfType<BatchSignPage>()?.ViewModel;
                        vm?.ShowRegister(true);
                    }
                    // The thrown message joins -1, the result's ToString and its message,
                    // separated by vertical bars.
                    throw new Exception($"{-1}|{result}|{result.Message}");
                }
            }

            var setting = SetPageViewModel.GetInstance(isView: false, isCreate: false);

            // The null-forgiving operator relies on WhereNotNull upstream; files are signed one at
            // a time in list order, each awaited before the next.
            foreach (var pdf in config!.Pdfs)
            {
                await SignProxy.SignAsync(pdf, config, setting);
            }

            // Skipped counts as succeeded; for example, 5 files with 3 Succeed, 1 Skipped and 1
            // Failed give Total 5, Succeed 4 and Failed 1.
            return new SignStatistics
            {
                Total = config.Pdfs.Count,
                Succeed = config.Pdfs.Count(i => i.Status == SignStatus.Succeed || i.Status == SignStatus.Skipped)
            };
        }


        private IObservable<BatchSignConfig?> StartSign()
        {
            return GetSignConfiguration.Handle(Unit.Default);
        }

        public class SignStatistics
        {
            public int Total { get; set; }
            public int Succeed { get; set; }
            /// <summary>
            /// Failed is derived, so every status other than Succeed or Skipped counts as a
            /// failure.
            /// </summary>
            public int Failed => Total - Succeed;

            public override string ToString()
            {
                return $"共计签署{Total}份：{Environment.NewLine}成功{Succeed}份，失败{Failed}份。";
            }
        }
    }
}

/*
 * Holds the batch-signing page's state: it keeps the seal, PDF and sign setup view models handed
 * to its constructor and exposes reactive flags and texts for the activation panel, the trial date
 * and the version label. The constructor links the three setups by giving SignSetup the PDF
 * setup's NotOperating and the seal setup's IsValid. ShowRegister and ShowTrialDateText switch the
 * panel flags later on.
 */
using PDFSignTool.Common;
using PDFSignTool.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace PDFSignTool.ViewModels
{
    public class BatchSignPageViewModel : ViewModelBase
    {
        public SealSetupViewModel SealSetup { get; }

        public PdfSetupViewModel PdfSetup { get; }

        public SignSetupViewModel SignSetup { get; }

        [Reactive]
        public bool HasRegisterVisible { get; set; }

        [Reactive]
        public bool DoRegisterVisible { get; set; }

        [Reactive]
        public string TrialDateText { get; set; }

        [Reactive]
        public bool TrialDateVisible { get; set; }


        [Reactive]
        public string VersionText { get; set; }

        /// <summary>
        /// 当前版本文案前缀
        /// </summary>
        [Reactive]
        public string CurrentVersionText { get; set; }


        public BatchSignPageViewModel(SealSetupViewModel sealSetup,
            PdfSetupViewModel pdfSetup,
            SignSetupViewModel signSetup)
        {
            DoRegisterVisible = true;
            CurrentVersionText = TelneLia.Core.Lang.AppResource.当前版本;

            SealSetup = sealSetup;
            PdfSetup = pdfSetup;
            SignSetup = signSetup;
            // The sign command is built only here, from state owned by the two other setups, so
            // those setups must be fully constructed before this view model is.
            SignSetup.InitSignCommand(pdfSetup.NotOperating, sealSetup.IsValid);

            if (Constants.Version != null)
            {
                VersionText = "V" + Constants.Version.ToString(3);
            }
        }

        /// <summary>
        /// 控制激活面板是否显示
        /// </summary>
        public void ShowRegister(bool show = false)
        {
            // The activation panel is shown whenever no auth code is stored or the caller forces
            // it; otherwise the registered panel is shown and any trial date text is hidden.
            if (string.IsNullOrWhiteSpace(AuthModel.AuthCode) || show)
            {
                DoRegisterVisible = true;
                HasRegisterVisible = false;
            }
            else
            {
                DoRegisterVisible = false;
                HasRegisterVisible = true;
                TrialDateVisible = false;
            }
        }

        public void ShowTrialDateText(string text)
        {
            TrialDateText = text;
            TrialDateVisible = true;
        }
    }
}

/*
 * Page view model for visual signing that composes the seal, sign and open-PDF setups, links the
 * open-PDF command to the seal setup's validity, and builds a version label.
 */
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;

namespace PDFSignTool.ViewModels
{
    public class VisualSignPageViewModel : ViewModelBase
    {
        public SealSetupViewModel SealSetup { get; }
        public SignSetupSimpleViewModel SignSetup { get; }
        public OpenPdfViewModel OpenPdf { get; }

        [Reactive]
        public string? VersionText { get; set; }

        public VisualSignPageViewModel(
            SealSetupViewModel sealSetup,
            SignSetupSimpleViewModel signSetup,
            OpenPdfViewModel openPdf)
        {

            SealSetup = sealSetup;
            SignSetup = signSetup;
            OpenPdf = openPdf;

            // The seal setup's IsValid is passed to the open-PDF command, so opening a PDF is tied
            // to the seal settings.
            OpenPdf.InitOpenPdfCommand(SealSetup.IsValid);

            if (Common.Constants.Version != null)
            {
                VersionText = TelneLia.Core.Lang.AppResource.当前版本 + " V" + Common.Constants.Version.ToString(3);
            }
        }
    }
}

/*
 * Snapshot of batch-signing settings taken from the batch page view model, plus the PDFs to sign.
 */
using PDFSignTool.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace PDFSignTool.Models
{
    public class BatchSignConfig : SignConfigBase
    {
        public List<SignPdfItem> Pdfs { get; }

        public BatchSignConfig(BatchSignPageViewModel signVm) : base(signVm.SealSetup, signVm.SignSetup)
        {
            // Only Ready or Failed items are taken, so a rerun retries failures but does not
            // re-sign succeeded or skipped files.
            Pdfs = signVm.PdfSetup.Pdfs.Where(i => i.Status is SignStatus.Ready or SignStatus.Failed).ToList();
        }
    }
}

/*
 * Captures certificate settings and the pending PDFs from the encrypt/decrypt page view model as a
 * fixed snapshot for one run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using PDFSignTool.ViewModels;

namespace PDFSignTool.Models
{
    public class EncOrDecConfig
    {
        public CertSource CertFrom { get; }
        public string? CertPath { get; }
        public string? CertPassword { get; }
        public X509Certificate2? StoreCert { get; }
        public List<SignPdfItem> Pdfs { get; }

        public EncOrDecConfig(EncOrDecPageViewModel vmod)
        {
            // TriggerValidate on the certificate setup runs before any certificate field is read.
            vmod.CertSetup.TriggerValidate();
            CertFrom = vmod.CertSetup.CertFrom;
            CertPath = vmod.CertSetup.CertPath;
            CertPassword = vmod.CertSetup.CertPassword;
            StoreCert = vmod.CertSetup.StoreCert;
            // Only Ready or Failed items are selected, and ToList builds a separate list, so
            // adding or removing files on the page afterwards does not change this run.
            Pdfs = vmod.PdfSetup.Pdfs.Where(a => a.Status is SignStatus.Ready or SignStatus.Failed).ToList();
        }
    }
}

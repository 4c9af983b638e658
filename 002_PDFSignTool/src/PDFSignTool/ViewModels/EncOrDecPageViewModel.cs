/*
 * Builds the page from the certificate and PDF panels, letting a run start only while the PDF
 * panel is idle and proceed only while the certificate is valid.
 */
namespace PDFSignTool.ViewModels;

public class EncOrDecPageViewModel : ViewModelBase
{
    public CertSetupViewModel CertSetup { get; }
    public PdfSetupViewModel PdfSetup { get; }

    public EncOrDecPageViewModel(CertSetupViewModel certSetup,
        PdfSetupViewModel pdfSetup)
    {
        CertSetup = certSetup;
        PdfSetup = pdfSetup;
        CertSetup.InitEncOrDecCommond(pdfSetup.NotOperating, certSetup.IsValid);
    }
}

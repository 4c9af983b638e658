/*
 * Settings shared by batch and visual signing: certificate source and credentials, seal image and
 * sign flags. The values are copied once from the seal and sign setup view models when
 * constructed, so later edits in the UI do not change an existing config.
 */
using PDFSignTool.Common;
using PDFSignTool.ViewModels;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace PDFSignTool.Models
{
    public class SignConfigBase
    {
        public CertSource CertFrom { get; }
        public string? CertPath { get; }
        public string? CertPassword { get; }
        public X509Certificate2? StoreCert { get; }
        public string? SealImage { get; }
        public bool ShowSealImageOnly { get; }
        public bool InvisibleSign { get; }
        public bool LockAfterSign { get; }

        /// <summary>
        /// Reads the seal image file again on every access, with no caching; File.ReadAllBytes
        /// throws if SealImage is null or the file is missing.
        /// </summary>
        public byte[]? SealImageBytes => File.ReadAllBytes(SealImage);

        public SignConfigBase(SealSetupViewModel seal, SignSetupSimpleViewModel sign)
        {
            // Validation of the seal setup is triggered before its values are copied.
            seal.TriggerValidate();
            CertFrom = seal.CertFrom;
            CertPath = seal.CertPath;
            CertPassword = seal.CertPassword;
            StoreCert = seal.StoreCert;
            SealImage = seal.SealImage;
            ShowSealImageOnly = seal.ShowImageOnly;
            InvisibleSign = sign.InvisibleSign;
            LockAfterSign = sign.LockAfterSign;
        }
    }
}

/*
 * Signs one PDF and reports progress through the item's status: first Signing, then Skipped if the
 * file already has a signature, otherwise Succeed with the output path. The check and the signing
 * run on the thread pool, and any exception from either step is logged and shown as Failed. The
 * chain comes either from a store certificate or from a PKCS#12 blob, and the first certificate in
 * it holding a private key does the signing.
 */
using TelneLia.Core.Helper;
using NLog;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using System.Security.Cryptography.X509Certificates;

namespace PDFSignTool.Core
{
    public class SignProxy
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 签名
        /// </summary>
        public static async Task SignAsync(SignPdfItem pdf, SignConfigBase config, SetPageViewModel setting)
        {
            try
            {
                pdf.ToSigningStatus();
                // A file that already carries a signature is left as it is and marked Skipped.
                if (await Task.Run(() => PdfSignHelper.HasSignature(pdf.Path, setting.DocumentPassword)))
                {
                    pdf.ToSkippedStatus();
                    return;
                }
                var outPath = await Task.Run(() => SignSinglePdf(pdf, config, setting));
                pdf.ToSucceedStatus("签署成功，打开文件所在位置", outPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
                pdf.ToFailedStatus("签署失败: " + ex.Message);
            }
        }

        private static string SignSinglePdf(SignPdfItem pdf, SignConfigBase config, SetPageViewModel setting)
        {
            var builder = new SignParameterBuilder(pdf.Path, config, setting);
            var parameter = builder.Build();
            X509Certificate2Collection chain;
            if (config.CertFrom == CertSource.Store)
            {
                // The null-forgiving operator assumes StoreCert is set whenever the source is
                // Store. The chain then holds only that one certificate.
                chain = new X509Certificate2Collection(config.StoreCert!);
            }
            else
            {
                // The PFX bytes come from the builder and are opened with the configured password.
                chain = X509CertificateLoader.LoadPkcs12Collection(builder.RawPfx(), config.CertPassword);
            }
            // First throws InvalidOperationException when no certificate has a private key, and
            // SignAsync reports that as a failure.
            var certificate = chain.First(c => c.HasPrivateKey);

            // 输出到源文件所在目录，文件名加上后缀
            var outPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pdf.Path!))!,
                Path.GetFileNameWithoutExtension(pdf.Path) + setting.Suffix + ".pdf");
            // For example, a source of C:\docs\a.pdf with the suffix "_signed" gives
            // C:\docs\a_signed.pdf. The output extension is always ".pdf".
            PdfSignHelper.Sign(parameter, certificate, outPath, chain);

            return outPath;
        }
    }
}

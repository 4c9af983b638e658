/*
 * Runs certificate-based PDF encryption and decryption for one list item, doing the file work on a
 * thread-pool thread and reporting the outcome through the item's status methods. Each public
 * method marks the item as waiting, then awaits the worker. It then marks the item succeeded with
 * the output path, or failed with the exception message. Exceptions are logged and never reach the
 * caller.
 */
using TelneLia.Core.Helper;
using NLog;
using PDFSignTool.Models;
using System.Diagnostics;

namespace PDFSignTool.Core
{
    public class EncryptProxy
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private static readonly Stopwatch _watch = new Stopwatch();

        /// <summary>
        /// 加密
        /// </summary>
        public static async Task EncryptAsync(SignPdfItem pdf, EncOrDecConfig config)
        {
            try
            {
                pdf.ToWaitEncryptStatus();
                var outPath = await Task.Run(() => EncryptSinglePdf(pdf, config));
                pdf.ToSucceedStatus("加密成功，打开文件所在位置", outPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
                pdf.ToFailedStatus("加密失败: " + ex.Message);
            }
        }

        private static string EncryptSinglePdf(SignPdfItem pdf, EncOrDecConfig config)
        {
            _watch.Restart();

            byte[] pfxBytes = null;
            // A store certificate is passed as its RawData bytes; otherwise the whole file at
            // CertPath is read. Encryption takes no password.
            if (config.CertFrom == CertSource.Store)
            {
                pfxBytes = config.StoreCert.RawData;
            }
            else
            {
                pfxBytes = File.ReadAllBytes(config.CertPath);
            }

            var outPath = EncryptHelper.EncryptWithCert(pdf.Path, pfxBytes);

            _watch.Stop();

            return outPath;
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static async Task DecryptAsync(SignPdfItem pdf, EncOrDecConfig config)
        {
            try
            {
                pdf.ToWaitDecryptStatus();
                var outPath = await Task.Run(() => DecryptSinglePdf(pdf, config));
                pdf.ToSucceedStatus("解密成功，打开文件所在位置", outPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
                pdf.ToFailedStatus("解密失败: " + ex.Message);
            }
        }

        private static string DecryptSinglePdf(SignPdfItem pdf, EncOrDecConfig config)
        {
            _watch.Restart();
            byte[] pfxBytes = null;
            // Decryption needs a PFX file plus CertPassword, so a store-selected certificate
            // throws. DecryptAsync turns that exception into a failed status.
            if (config.CertFrom == CertSource.Store)
            {
                throw new Exception("请选择正确的证书");
            }
            else
            {
                pfxBytes = File.ReadAllBytes(config.CertPath);
            }

            var outPath = EncryptHelper.DecryptWithPfx(pdf.Path, pfxBytes, config.CertPassword);

            _watch.Stop();

            return outPath;
        }

    }
}

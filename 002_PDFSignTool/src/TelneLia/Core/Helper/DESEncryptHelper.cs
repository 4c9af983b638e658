using System.Security.Cryptography;
using System.Text;

namespace TelneLia.Core.Helper
{
    /// <summary>
    /// DES for the program's own files (registration file, sealsetup.json password).
    /// </summary>
    public static class DESEncryptHelper
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("TLPdfSgn");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("TLSigner");

        public static byte[] Encrypt(byte[] data)
        {
            using var des = DES.Create();
            return des.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] Decrypt(byte[] data)
        {
            using var des = DES.Create();
            return des.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>Base64 of the encrypted UTF-8 text; null or empty stays empty.</summary>
        public static string Encrypt(string? text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text)));
        }

        public static string Decrypt(string? text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(text)));
        }
    }
}

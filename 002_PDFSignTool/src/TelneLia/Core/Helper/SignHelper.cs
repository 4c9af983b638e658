using System.Security.Cryptography;
using System.Text;

namespace TelneLia.Core.Helper
{
    /// <summary>
    /// The licence client. The licence server is not part of this program: its address is a
    /// setting, and the vendor's public key is not shipped, so what needs it fails.
    /// </summary>
    public static class SignHelper
    {
        /// <summary>The licence server's base address; by default this machine, where nothing answers.</summary>
        public static string ServerAddress { get; set; } = "http://127.0.0.1:9/";

        /// <summary>The vendor's public key (PEM) that signs the server's answers; not shipped.</summary>
        public static string AuthPubKey { get; set; } = "";

        private static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>Posts the JSON to the server's action; the answer's body, empty on any failure.</summary>
        public static async Task<string> ForwardRequest(string json, string action, string? version)
        {
            try
            {
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync($"{ServerAddress}{action}?version={version}", content);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>The server's version endpoint; empty on any failure.</summary>
        public static async Task<string> GetRequest()
        {
            try
            {
                return await Client.GetStringAsync($"{ServerAddress}version");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>Base64 of the text encrypted with AuthPubKey.</summary>
        public static string RSAEncrypt(string content, bool fOAEP)
        {
            using var rsa = RSA.Create();
            rsa.ImportFromPem(AuthPubKey);
            var padding = fOAEP ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1;
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(content), padding));
        }

        /// <summary>Whether the signature over the text verifies with the PEM public key.</summary>
        public static bool VerifySignature(string publicKey, byte[] signature, string content)
        {
            try
            {
                using var rsa = RSA.Create();
                rsa.ImportFromPem(publicKey);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(content), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

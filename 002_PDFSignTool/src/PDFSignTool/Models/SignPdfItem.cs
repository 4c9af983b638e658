/*
 * One PDF in a signing or encrypt/decrypt queue, holding its path, status, short status text and
 * longer description for the UI. Each public transition goes through UpdateStatus, which sets
 * Status, StatusText and Description together, and Succeed is derived from Status by a reactive
 * pipeline set up in the constructor.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;

namespace PDFSignTool.Models
{
    public class SignPdfItem : ReactiveObject
    {
        private readonly bool fail;

        /// <summary>
        /// Path has no change notification, unlike the status properties below.
        /// </summary>
        public string? Path { get; set; }

        [Reactive]
        public SignStatus Status { get; set; }

        [Reactive]
        public string? StatusText { get; set; }

        [Reactive]
        public string? Description { get; set; }

        [ObservableAsProperty]
        public bool Succeed { get; }

        /// <summary>
        /// New items start as Ready, the status that the batch and encrypt/decrypt configs select.
        /// </summary>
        public SignPdfItem(string path)
        {
            Path = path;
            Status = SignStatus.Ready;
            StatusText = "等待操作...";
            Description = "等待操作...";

            // Succeed tracks Status and is true only while Status is Succeed; Skipped gives false
            // here.
            this.WhenAnyValue(x => x.Status).Select(status => status == SignStatus.Succeed).ToPropertyEx(this, x => x.Succeed);
        }

        public void ToSigningStatus()
        {
            UpdateStatus(SignStatus.Signing, "签署中...");
        }

        public void ToSkippedStatus()
        {
            UpdateStatus(SignStatus.Skipped, "文档已存在签名，已跳过");
        }

        /// <summary>
        /// text becomes StatusText, and output becomes Description unless it is blank, in which
        /// case Description repeats text.
        /// </summary>
        public void ToSucceedStatus(string text, string output)
        {
            UpdateStatus(SignStatus.Succeed, text, output);
        }

        public void ToFailedStatus(string error)
        {
            UpdateStatus(SignStatus.Failed, error);
        }

        /// <summary>
        /// A blank or whitespace description falls back to text; for example, ToFailedStatus with a
        /// timeout message sets both StatusText and Description to that message.
        /// </summary>
        private void UpdateStatus(SignStatus status, string text, string description = "")
        {
            if (string.IsNullOrWhiteSpace(description))
            {
                description = text;
            }

            Status = status;
            StatusText = text;
            Description = description;
        }

        /// <summary>
        /// Both wait states reuse Ready, so the encrypt/decrypt config still selects these items;
        /// only the text differs.
        /// </summary>
        public void ToWaitEncryptStatus()
        {
            UpdateStatus(SignStatus.Ready, "等待加密...");
        }

        public void ToWaitDecryptStatus()
        {
            UpdateStatus(SignStatus.Ready, "等待解密...");
        }

        public void ToEncryptStatus()
        {
            UpdateStatus(SignStatus.Encrypting, "加密中...");
        }

        public void ToDecryptStatus()
        {
            UpdateStatus(SignStatus.Decrypting, "解密中...");
        }
    }
}

using System.ComponentModel;

namespace PDFSignTool.Models
{
    public enum SignStatus
    {
        Ready,
        Waiting,
        Signing,
        Succeed,
        Failed,
        Skipped,
        Encrypting,
        Decrypting
    }

    public enum CertSource
    {
        File,
        Store
    }

    public enum EncryptEnum
    {
        Encrypt,
        Decrypt
    }

    public enum SignWay
    {
        [Description("数字签名")]
        DigitalSignature = 0
    }

    /// <summary>
    /// The digests the signing engine honours; the name is handed to it.
    /// </summary>
    public enum SignAlgo
    {
        SHA256,
        SHA1,
        SHA384,
        SHA512
    }

    public enum SignPages
    {
        SinglePage,
        MultiPage
    }

    /// <summary>
    /// Keyword placement has two names, one value: the engine's SignParameterViewModel.KeywordPosition.
    /// </summary>
    public enum PositionMethod
    {
        PositionDirectlyCtrl = 0,
        PositionByKeywordCtrl = 1,
        KeywordPosition = PositionByKeywordCtrl
    }

    /// <summary>
    /// NotAdd and None are one thing: no watermark.
    /// </summary>
    public enum WatermarkFill
    {
        NotAdd = 0,
        None = NotAdd,
        Adaptive = 1
    }

    /// <summary>
    /// The way the output is written: beside the source, its name ending in the suffix.
    /// </summary>
    public enum OutPutFileWay
    {
        SameFolderWithSuffix
    }

    public enum ThemeMode
    {
        Light,
        Dark,
        Industrial
    }
}

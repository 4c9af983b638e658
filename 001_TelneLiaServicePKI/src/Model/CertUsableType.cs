namespace TelneLia.Service.PKI.Model
{
    /// <summary>
    /// None (0) is the default; Unknow is 7, not 0.
    /// </summary>
    public enum CertUsableType
    {
        None = 0,//不可用
        Encryption = 1,//加密证书
        Signature = 2,//签名证书
        SignatureAndEncryption = 3,//签名+加密证书
        Decrypt = 4,//解密证书
        SignatureDisable = 5,//禁用签名证书
        DecryptAndSignatureDisable = 6,//禁用解密证书以及签名证书
        Unknow = 7,//未知
        EncryptFiles = 8,//文件加密证书
        DeviceCert = 9 //设备证书
    }
}

/*
 * Certificate purpose categories: client, code signing or server, numbered from zero.
 */
namespace TelneLia.Service.PKI.Model
{

    public enum CertificateType
    {
        Client = 0,
        CodeSign = 1,
        Server = 2,
    }
}

/*
 * Key algorithm choices. CRLGenerator signs with SHA-256 and RSA only for RSA, and uses SM2
 * otherwise.
 */
namespace TelneLia.Service.PKI.Model
{
    public enum CertAlgType
    {
        Unknown = 0,
        RSA = 1,
        SM2 = 2,
    }
}

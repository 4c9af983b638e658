namespace TelneLia.Service.PKI.Model
{
    /// <summary>
    /// Values start at zero, so L1 is 0 and L4 is 3.
    /// </summary>
    public enum CertificateLevel
    {
        One = 0,//L1
        Two = 1,//L2
        Three = 2,//L3
        Four = 3//L4
    }
}

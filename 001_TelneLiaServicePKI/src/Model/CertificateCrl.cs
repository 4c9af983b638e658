/*
 * CRL distribution settings: a URL string and the CRL validity in days.
 */
namespace TelneLia.Service.PKI.Model
{
    public class CertificateCrl
    {
        public string URL { get; set; }

        public int ExpiredDays { get; set; }

    }
}

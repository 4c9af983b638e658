/*
 * Holds one OCSP outcome: the certificate ID, its BouncyCastle status, and the thisUpdate and
 * nextUpdate times.
 */
using System;
using Org.BouncyCastle.Ocsp;

namespace TelneLia.Service.PKI.OCSP
{
    public class BusinessOCSPCheckResult
    {
        public CertificateID certificateID { get; set; }
        public CertificateStatus status { get; set; }

        public DateTime ThisUpdate { get; set; }

        public DateTime NextUpdate { get; set; }
    }
}

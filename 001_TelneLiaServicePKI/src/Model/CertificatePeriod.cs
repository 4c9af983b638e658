/*
 * Describes a validity length as a count of one time unit, for example Total 3 with Unit Month,
 * plus a separately stored end date.
 */
using System;

namespace TelneLia.Service.PKI.Model
{
    public enum CertificatePeriodUnit
    {
        Minute = 0,
        Hour = 1,
        Day = 2,
        Month = 3,
        Year = 4
    }
    public class CertificatePeriod
    {
        public CertificatePeriodUnit Unit { get; set; }

        public int Total { get; set; }


        public DateTime EndDate { get; set; }
    }
}

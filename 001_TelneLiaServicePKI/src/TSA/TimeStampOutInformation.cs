/*
 * Holds the details of one timestamp response for callers to read. TimeStampResponseProvider fills
 * it while building that response.
 */
using System;

namespace TelneLia.Service.PKI.TSA
{
    public class TimeStampOutInformation
    {
        public bool IsSucess { get; set; }

        public byte[] MessageImprint { get; set; }

        public string ResponseSerialNumber { get; set; }

        public string ResponseHashALG { get; set; }

        public DateTime GenTime { get; set; }

        public string CertififcateSerialNumber { get; set; }
    }
}

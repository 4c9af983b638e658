/*
 * One revocation record, which CRLGenerator passes to AddCrlEntry: serial number, revocation time
 * and numeric reason code.
 */
using Org.BouncyCastle.Math;
using System;

namespace TelneLia.Service.PKI.Model
{
    public class CrlEntry
    {

        public BigInteger SerialNumber { get; set; }

        public DateTime RovocationTime { get; set; }

        public int Reason { get; set; }

    }
}

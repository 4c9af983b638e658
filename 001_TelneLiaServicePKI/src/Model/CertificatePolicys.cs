/*
 * Certificate policy settings: a list of policy OID strings, plus one CPS OID and one CPS URL.
 */
using System.Collections.Generic;

namespace TelneLia.Service.PKI.Model
{
    public class CertificatePolicys
    {
        public List<string> PolicyOid { get; set; }

        public string PolicyCPSOid { get; set; }

        public string PolicyCPSUrl { get; set; }
    }
}

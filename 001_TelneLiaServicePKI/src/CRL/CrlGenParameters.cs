/*
 * Settings for CRLGenerator: the issuing certificate, validity in days, entries to revoke, an
 * optional earlier CRL to merge, the CRL number, the key algorithm, the HSM flag and extra signer
 * arguments.
 */
using TelneLia.Service.PKI.Model;
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace TelneLia.Service.PKI.CRL
{
    public class CrlGenParameters
    {
        public X509Certificate Issuer { get; set; }

        public int ExpiredDays { get; set; }

        public List<CrlEntry> CertificateList { get; set; }

        /// <summary>
        /// May be null, in which case no earlier entries are merged.
        /// </summary>
        public X509Crl PreviousCrl { get; set; }

        public long CrlNumber { get; set; }

        public CertAlgType CAlg { get; set; }


        /// <summary>
        /// 指示签名证书是否是HSM中证书
        /// </summary>
        public bool isSM2SignWithHSM { get; set; } = true;

        /// <summary>
        /// 生成CRL时携带的额外参数
        /// </summary>
        public object[] parameters { get; set; }
    }
}

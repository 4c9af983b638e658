/*
 * Issues X.509 v3 certificates from an X509Parameters description. The subject, validity, public
 * key and optional extensions are set on a BouncyCastle generator, and the signature comes from a
 * caller-supplied delegate wrapped in Asn1TelneLiaSignatureFactory. With no Issuer the certificate
 * is self-signed: the issuer name equals the subject, and the certificate's own key is used for
 * the check after signing. Otherwise the issuer certificate supplies the issuer name, the
 * authority key identifier and that key. Generate reads Parameters through private helpers for
 * expiry, signature algorithm and each extension, then checks the signed result before returning
 * it.
 */
using TelneLia.Service.PKI.Model;
using TelneLia.Service.PKI.Model.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneLia.Service.PKI.X509
{
    public class X509Generator
    {
        private X509Parameters Parameters;
        private Func<object[], byte[], string, byte[]> SignDelegate;
        /// <summary>
        /// Both arguments are stored as given, and nothing is checked until Generate runs.
        /// </summary>
        public X509Generator(X509Parameters parameters, Func<object[], byte[], string, byte[]> signDelegate)
        {
            Parameters = parameters;
            SignDelegate = signDelegate;
        }

        /// <summary>
        /// Any failure, from a malformed subject string to a failed check after signing, is
        /// rethrown as a plain Exception whose message carries the original message and stack
        /// trace.
        /// </summary>
        public X509Certificate Generate()
        {
            try
            {
                // The subject is parsed as a DN string, and true reverses the order of its parsed
                // components.
                X509Name subject = new X509Name(true, Parameters.Subject);
                X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
                // The serial is a 120-bit probable prime, so it is always positive and nonzero.
                gen.SetSerialNumber(BigInteger.ProbablePrime(120, new Random()));
                gen.SetIssuerDN(Parameters.Issuer == null ? subject : Parameters.Issuer.SubjectDN);
                // Validity starts at the current UTC time, and the end comes from GetNotAfter.
                gen.SetNotBefore(DateTime.UtcNow);
                gen.SetNotAfter(GetNotAfter());
                gen.SetSubjectDN(subject);
                gen.SetPublicKey(Parameters.Pkey);
                //设置自己的身份辨别码
                gen.AddExtension(
                 X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifier(
                    SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(Parameters.Pkey)));
                //设置发行者的身份辨别码
                if (Parameters.Issuer != null)
                {
                    // The authority key identifier is derived from the issuer certificate's public
                    // key, so it matches the issuer's own subject key identifier when that was
                    // built the same way.
                    gen.AddExtension(
                     X509Extensions.AuthorityKeyIdentifier, false,
                        new AuthorityKeyIdentifier(
                            SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(Parameters.Issuer.GetPublicKey())));
                }
                // Only the CA flag is set, with no path length limit. Criticality comes from the
                // parameters.
                gen.AddExtension(
                 X509Extensions.BasicConstraints, Parameters.CBasicConstraint.IsCritical,
                   new BasicConstraints(Parameters.CBasicConstraint.IsCA)
               );
                //设置密钥用法
                gen.AddExtension(
                 X509Extensions.KeyUsage, Parameters.CKeyUsage.IsCritical,
                         Parameters.CKeyUsage.CUseage);
                //增强性扩展
                if (Parameters.CExKeyUsage != null)
                {
                    // Extended key usage is added only when supplied.
                    gen.AddExtension(
                            X509Extensions.ExtendedKeyUsage, Parameters.CExKeyUsage.IsCritical,
                            Parameters.CExKeyUsage.ExUseage);
                }

                //SAN
                if (Parameters.CSAN != null)
                {
                    // Added whenever CSAN is set. The names come from splitting CSAN.SAN.
                    gen.AddExtension(X509Extensions.SubjectAlternativeName, false,
                              GetSubjectAlternative());
                }

                // 设置策略
                if (Parameters.CPolicys != null)
                {
                    // GetPolicy adds one entry per policy OID plus an optional CPS entry.
                    gen.AddExtension(X509Extensions.CertificatePolicies, false,
                            GetPolicy());
                }

                //AIA
                if (Parameters.CAIA != null)
                {
                    // Both access URLs are taken from CAIA.
                    gen.AddExtension(X509Extensions.AuthorityInfoAccess, false,
                            GetAuthorityInfoAccess());
                }

                //CRL
                if (Parameters.CCrl != null)
                {
                    // A single CRL URL is written as the only distribution point.
                    gen.AddExtension(X509Extensions.CrlDistributionPoints, false,
                            GetCRLSequence());
                }
                // Signing goes through the delegate with SignParameter. The algorithm name follows
                // CAlg, not the key itself.
                X509Certificate certificate = gen.Generate(new Asn1TelneLiaSignatureFactory(GetSignatureAlgorithm(), SignDelegate, Parameters.SignParameter, null));
                // Called with the issuer's key, or the certificate's own key when self-signed,
                // together with the isSM2SignWithHSM flag.
                certificate.Verify(Parameters.Issuer == null ? Parameters.Pkey : Parameters.Issuer.GetPublicKey(), Parameters.isSM2SignWithHSM);
                return certificate;
            }
            catch (Exception ex)
            {
                throw new Exception("message:" + ex.Message + ",stacktrace:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// A Total of 0 returns the explicit EndDate unchanged. Otherwise Total units are added to
        /// the current UTC time: Unit Month with Total 13 gives now plus 13 months.
        /// </summary>
        private DateTime GetNotAfter()
        {
            if (Parameters.CPerid.Total == 0)
            {
                return Parameters.CPerid.EndDate;
            }
            switch (Parameters.CPerid.Unit)
            {
                case CertificatePeriodUnit.Minute:
                    return DateTime.UtcNow.AddMinutes(Parameters.CPerid.Total);
                case CertificatePeriodUnit.Hour:
                    return DateTime.UtcNow.AddHours(Parameters.CPerid.Total);
                case CertificatePeriodUnit.Day:
                    return DateTime.UtcNow.AddDays(Parameters.CPerid.Total);
                case CertificatePeriodUnit.Month:
                    return DateTime.UtcNow.AddMonths(Parameters.CPerid.Total);
                case CertificatePeriodUnit.Year:
                    return DateTime.UtcNow.AddYears(Parameters.CPerid.Total);
                // Any other unit value throws, and Generate rewraps the error.
                default:
                    throw new Exception("The CertificatePeriodUnit is error.");
            }
        }

        /// <summary>
        /// Every algorithm type other than RSA is signed as SM3 with SM2.
        /// </summary>
        private string GetSignatureAlgorithm()
        {
            if (Parameters.CAlg != CertAlgType.RSA)
            {
                return "SM3WITHSM2";
            }
            return "SHA256WithRSAEncryption";
        }

        /// <summary>
        /// CSAN.SAN is comma-separated, and every entry gets the same name type without trimming.
        /// For example, "a.example,b.example" with Domain yields two DNS names. Email maps to
        /// rfc822Name, and any other type maps to IP address.
        /// </summary>
        private GeneralName[] GetSANS()
        {
            List<GeneralName> generalNames = new List<GeneralName>();
            string[] SANs = Parameters.CSAN.SAN.Split(',');
            if (SANs.Length == 0)
            {
                return null;
            }
            foreach (string san in SANs)
            {
                int type = Parameters.CSAN.Type == SANType.Domain ? GeneralName.DnsName : Parameters.CSAN.Type == SANType.Email ? GeneralName.Rfc822Name : GeneralName.IPAddress;
                generalNames.Add(new GeneralName(type, san));
            }
            return generalNames.ToArray();
        }

        /// <summary>
        /// Wraps the names for the extension and returns null when none were produced.
        /// </summary>
        private GeneralNames GetSubjectAlternative()
        {
            GeneralName[] generalNames = GetSANS();
            if (generalNames == null || generalNames.Length == 0)
            {
                return null;
            }
            return new GeneralNames(generalNames);
        }

        /// <summary>
        /// Adds one policy per non-empty OID. When a CPS URL is set, it adds one more policy under
        /// PolicyCPSOid with that URL as its CPS qualifier.
        /// </summary>
        private CertificatePolicies GetPolicy()
        {
            List<PolicyInformation> policys = new List<PolicyInformation>();
            if (Parameters.CPolicys != null && Parameters.CPolicys.PolicyOid != null)
            {
                foreach (var policyoid in Parameters.CPolicys.PolicyOid)
                {
                    if (!string.IsNullOrEmpty(policyoid))
                    {
                        policys.Add(new PolicyInformation(new DerObjectIdentifier(policyoid)));
                    }
                }
            }
            if (!string.IsNullOrEmpty(Parameters.CPolicys.PolicyCPSUrl))
            {
                PolicyQualifierInfo policyQualifierInfo = new PolicyQualifierInfo(Parameters.CPolicys.PolicyCPSUrl);
                PolicyInformation policyInformation =
                new PolicyInformation(new DerObjectIdentifier(Parameters.CPolicys.PolicyCPSOid),
                    new DerSequence(policyQualifierInfo.ToAsn1Object()));
                policys.Add(policyInformation);
            }

            return new CertificatePolicies(policys.ToArray());
        }

        /// <summary>
        /// The OCSP entry is written before the CA issuers entry. Each URL becomes a URI general
        /// name.
        /// </summary>
        private DerSequence GetAuthorityInfoAccess()
        {
            Asn1EncodableVector aivec = new Asn1EncodableVector();
            AccessDescription issuerAccessDescription =
                new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, Parameters.CAIA.IssuerAddress));
            AccessDescription ocspAccessDescription =
                new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, Parameters.CAIA.OCSPUrl));
            aivec.Add(new Asn1Encodable[] { ocspAccessDescription });
            aivec.Add(new Asn1Encodable[] { issuerAccessDescription });
            return new DerSequence(aivec);
        }

        /// <summary>
        /// Builds one distribution point holding a full-name URI, with no reasons and no CRL
        /// issuer.
        /// </summary>
        private CrlDistPoint GetCRLSequence()
        {
            DistributionPointName distributionPointName =
                new DistributionPointName(DistributionPointName.FullName,
                new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, Parameters.CCrl.URL)));
            return new CrlDistPoint(new DistributionPoint[] { new DistributionPoint(distributionPointName, null, null) });
        }
    }
    /// <summary>
    /// Settings read by X509Generator. Subject, Pkey, CBasicConstraint, CKeyUsage and CPerid are
    /// read without null checks, so they must be set. Issuer must be set unless the certificate is
    /// meant to be self-signed.
    /// </summary>
    public class X509Parameters
    {
        /// <summary>
        /// 签发者证书，不是CA构建的时候，一定要有。
        /// </summary>
        public X509Certificate Issuer { get; set; }
        /// <summary>
        /// 算法
        /// </summary>
        public CertAlgType CAlg { get; set; }
        /// <summary>
        /// 基本约束
        /// </summary>
        public CertificateBasicConstraint CBasicConstraint { get; set; }
        /// <summary>
        /// 证书策略
        /// </summary>
        public CertificatePolicys CPolicys { get; set; }
        /// <summary>
        /// 申请者标识
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 密钥用法
        /// </summary>
        public CertificateKeyUsage CKeyUsage { get; set; }
        /// <summary>
        /// 证书增强性扩展
        /// </summary>
        public CertificateExtendKeyUsage CExKeyUsage { get; set; }
        /// <summary>
        /// 证书AIA
        /// </summary>
        public CertificateAuthorityInfoAccess CAIA { get; set; }
        /// <summary>
        /// CRL
        /// </summary>
        public CertificateCrl CCrl { get; set; }
        /// <summary>
        /// 证书在线时间段
        /// </summary>
        public CertificatePeriod CPerid { get; set; }
        /// <summary>
        /// 公钥
        /// </summary>
        public Org.BouncyCastle.Crypto.AsymmetricKeyParameter Pkey { get; set; }
        /// <summary>
        /// 签名所需要的参数 3 个参数， localkeyid，dn，counter。
        /// </summary>
        public object[] SignParameter { get; set; }
        /// <summary>
        /// SAN
        /// </summary>
        public CertificateSAN CSAN { get; set; }
        /// <summary>
        /// 是都调用HSM 签名，默认是的
        /// </summary>
        public bool isSM2SignWithHSM { get; set; } = true;
    }
}

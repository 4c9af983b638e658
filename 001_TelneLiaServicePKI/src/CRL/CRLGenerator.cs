using TelneLia.Service.PKI.Model;
using Org.TelneLia.BouncyCastle.Asn1;
using Org.TelneLia.BouncyCastle.Asn1.X509;
using Org.TelneLia.BouncyCastle.Math;
using Org.TelneLia.BouncyCastle.OpenSsl;
using Org.TelneLia.BouncyCastle.Pkcs;
using Org.TelneLia.BouncyCastle.Security;
using Org.TelneLia.BouncyCastle.X509;
using Org.TelneLia.BouncyCastle.X509.Extension;
using System;

namespace TelneLia.Service.PKI.CRL
{
    public class CRLGenerator
    {
        private CrlGenParameters Parameters;
        private Func<object[], byte[], string, byte[]> SignDelegate;

        public CRLGenerator(CrlGenParameters _parameters, Func<object[], byte[], string, byte[]> _signDelegate)
        {
            Parameters = _parameters;
            SignDelegate = _signDelegate;
        }


        public X509Crl Generate()
        {
            try
            {
                X509V2CrlGenerator crlGen = new X509V2CrlGenerator();
                crlGen.SetIssuerDN(Parameters.Issuer.SubjectDN);
                crlGen.SetNextUpdate(DateTime.UtcNow.AddDays(Parameters.ExpiredDays));
                crlGen.SetSignatureAlgorithm(GetSignatureAlgorithm());
                crlGen.SetThisUpdate(DateTime.UtcNow);
                foreach (CrlEntry entry in Parameters.CertificateList)
                {
                    crlGen.AddCrlEntry(entry.SerialNumber, entry.RovocationTime, entry.Reason);
                }
                if (Parameters.PreviousCrl != null)
                {
                    crlGen.AddCrl(Parameters.PreviousCrl);
                }

                crlGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                   new AuthorityKeyIdentifierStructure(Parameters.Issuer.GetPublicKey()));
                crlGen.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(Parameters.CrlNumber)));

                var crl = crlGen.Generate(SignDelegate, Parameters.parameters);
                crl.Verify(Parameters.Issuer.GetPublicKey(), Parameters.isSM2SignWithHSM);

                return crl;
            }
            catch (Exception ex)
            {
                throw new Exception($"message:{ex.Message},stacktrace:{ex.StackTrace}");
            }
        }

        private string GetSignatureAlgorithm()
        {
            if (Parameters.CAlg != CertAlgType.RSA)
            {
                return "SM3WITHSM2";
            }
            else
            {
                return "SHA256WithRSAEncryption";
            }
        }
    }
}

/*
 * Builds and signs an X.509 v2 certificate revocation list from a CrlGenParameters object, handing
 * the signing step to a function supplied by the caller. Generate sets the issuer and update
 * times, adds the listed entries and the entries of any previous CRL, and attaches the authority
 * key identifier and CRL number extensions. It then signs through Asn1TelneLiaSignatureFactory and
 * verifies the result against the issuer's public key. Parameters is held by reference, so changes
 * made to it between calls show up in the next Generate.
 */
using TelneLia.Service.PKI.Model;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using System;
using CrlEntry = TelneLia.Service.PKI.Model.CrlEntry;

namespace TelneLia.Service.PKI.CRL
{
    public class CRLGenerator
    {
        private CrlGenParameters Parameters;
        /// <summary>
        /// Receives an object array, a byte array and a string and returns bytes; it is only passed
        /// to the signature factory, and this class holds no private key.
        /// </summary>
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
                // ExpiredDays is counted from the current UTC time, so a value of 7 puts
                // nextUpdate seven days after thisUpdate.
                crlGen.SetNextUpdate(DateTime.UtcNow.AddDays(Parameters.ExpiredDays));
                crlGen.SetThisUpdate(DateTime.UtcNow);
                foreach (CrlEntry entry in Parameters.CertificateList)
                {
                    crlGen.AddCrlEntry(entry.SerialNumber, entry.RovocationTime, entry.Reason);
                }
                if (Parameters.PreviousCrl != null)
                {
                    // AddCrl copies the revoked entries of the earlier CRL into this one, so older
                    // revocations carry forward next to the new list.
                    crlGen.AddCrl(Parameters.PreviousCrl);
                }

                crlGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                   new AuthorityKeyIdentifierStructure(Parameters.Issuer.GetPublicKey()));
                // The long CrlNumber is converted to BigInteger for the non-critical CRL number
                // extension.
                crlGen.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(Parameters.CrlNumber)));

                var crl = crlGen.Generate(new Asn1TelneLiaSignatureFactory(GetSignatureAlgorithm(), SignDelegate, Parameters.parameters, null));
                // The freshly signed CRL is checked with the issuer's public key before it is
                // returned, with the HSM flag passed along.
                crl.Verify(Parameters.Issuer.GetPublicKey(), Parameters.isSM2SignWithHSM);

                return crl;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message holds the original
                // message and stack trace text, so the original exception type is not kept.
                throw new Exception($"message:{ex.Message},stacktrace:{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Any value other than RSA, Unknown included, selects SM3 with SM2. For example, CAlg =
        /// Unknown returns "SM3WITHSM2".
        /// </summary>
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

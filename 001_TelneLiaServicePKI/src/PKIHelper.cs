/*
 * Wraps BouncyCastle to read and write PEM objects, check that a certificate was signed by a
 * parent's key, and pull a private key and its chain out of a PKCS#12 blob. The PEM reader returns
 * whatever object the text holds, and ReadKey narrows that object to a private key.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using System.Collections.Generic;
using System.IO;

namespace TelneLia.Service.PKI
{
    public class PKIHelper
    {
        public static AsymmetricKeyParameter ReadKey(string pem)
        {
            object obj = PemReader(pem);
            // A key pair yields its private half. A null read result passes through the cast as
            // null, and any other non-key object makes the cast throw InvalidCastException.
            return obj is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)obj;
        }

        public static object PemReader(string pem)
        {
            using (var reader = new StringReader(pem))
            {
                return new Org.BouncyCastle.OpenSsl.PemReader(reader).ReadObject();
            }
        }

        public static string PemWriter(object obj)
        {
            using (var writer = new StringWriter())
            {
                var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(writer);
                pemWriter.WriteObject(obj);
                // The PEM writer's buffered text must be flushed into the StringWriter before
                // ToString, or the result may come back short.
                pemWriter.Writer.Flush();
                return writer.ToString();
            }
        }

        public static bool ValidateUsingParent(X509Certificate parent, X509Certificate cert)
        {
            if (parent == null)
            {
                return false;
            }
            try
            {
                // Verify throws when the signature does not match the parent's public key. The
                // catch turns that, and any other exception, into false.
                cert.Verify(parent.GetPublicKey());
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool GetKeyPairFromP12(byte[] pfx, string password, ref AsymmetricKeyParameter key, ref List<X509Certificate> certs)
        {
            // A null password is read as an empty one.
            var store = new Pkcs12Store(new MemoryStream(pfx), (password ?? "").ToCharArray());
            // Only the first alias holding a key is used. When no alias holds a key, the ref
            // arguments keep their incoming values and the method returns false.
            foreach (string alias in store.Aliases)
            {
                if (!store.IsKeyEntry(alias))
                {
                    continue;
                }
                key = store.GetKey(alias).Key;
                certs = new List<X509Certificate>();
                foreach (X509CertificateEntry entry in store.GetCertificateChain(alias))
                {
                    certs.Add(entry.Certificate);
                }
                return true;
            }
            return false;
        }
    }
}

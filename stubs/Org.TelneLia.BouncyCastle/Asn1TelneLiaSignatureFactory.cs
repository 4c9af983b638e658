// Stand-in for the maker's BouncyCastle build: the signature factory it added, which knows
// "SM3WITHSM2" and lets a caller's delegate (an HSM, say) produce the signature.
using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto.Operators
{
    public class Asn1TelneLiaSignatureFactory : ISignatureFactory
    {
        private readonly string algorithm;
        private readonly Func<object[], byte[], string, byte[]> signDelegate;
        private readonly object[] parameters;
        private readonly AsymmetricKeyParameter privateKey;

        public Asn1TelneLiaSignatureFactory(string algorithm, Func<object[], byte[], string, byte[]> signDelegate,
            object[] parameters, AsymmetricKeyParameter privateKey)
        {
            this.algorithm = algorithm;
            this.signDelegate = signDelegate;
            this.parameters = parameters;
            this.privateKey = privateKey;
        }

        private bool IsSM2 => algorithm.ToUpperInvariant() == "SM3WITHSM2";

        public object AlgorithmDetails => IsSM2
            ? new AlgorithmIdentifier(GMObjectIdentifiers.sm2sign_with_sm3)
            : new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance);

        public IStreamCalculator CreateCalculator() => new Calculator(this);

        private byte[] Sign(byte[] data)
        {
            if (signDelegate != null)
            {
                return signDelegate(parameters, data, algorithm);
            }
            ISigner signer = SignerUtilities.GetSigner(IsSM2 ? "SM3withSM2" : "SHA256withRSA");
            signer.Init(true, privateKey);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        private class Calculator : IStreamCalculator
        {
            private readonly Asn1TelneLiaSignatureFactory factory;
            private readonly MemoryStream stream = new MemoryStream();

            public Calculator(Asn1TelneLiaSignatureFactory factory)
            {
                this.factory = factory;
            }

            public Stream Stream => stream;

            public object GetResult() => new Result(factory.Sign(stream.ToArray()));
        }

        private class Result : IBlockResult
        {
            private readonly byte[] signature;

            public Result(byte[] signature)
            {
                this.signature = signature;
            }

            public byte[] Collect() => signature;

            public int Collect(byte[] destination, int offset)
            {
                Array.Copy(signature, 0, destination, offset, signature.Length);
                return signature.Length;
            }
        }
    }
}

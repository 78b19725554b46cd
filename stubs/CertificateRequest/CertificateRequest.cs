// Stand-in for the framework's CertificateRequest (System.Security.Cryptography.X509Certificates), which Mono 6.8
// lacks (TypeLoadException): the PKCS#10 request CryptoAPI.CreateCSR makes, built and signed with BouncyCastle.
// Declared in SmartCardLib, so CryptoAPI's lines find it before the framework's.
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace SmartCardLib
{
    internal sealed class CertificateRequest
    {
        private readonly string _subjectName;
        private readonly RSA _key;
        private readonly HashAlgorithmName _hashAlgorithm;

        /// <summary>
        /// subjectName is a distinguished name as the framework writes it, most significant part last
        /// ("CN=…, O=…, C=…"); the signature is PKCS#1 v1.5, the padding CreateCSR asks for.
        /// </summary>
        public CertificateRequest(string subjectName, RSA key, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            _subjectName = subjectName;
            _key = key;
            _hashAlgorithm = hashAlgorithm;
        }

        /// <summary>The DER of the request, signed with the key.</summary>
        public byte[] CreateSigningRequest()
        {
            AsymmetricCipherKeyPair keyPair = DotNetUtilities.GetRsaKeyPair(_key.ExportParameters(true));
            var signatureFactory = new Asn1SignatureFactory(_hashAlgorithm.Name + "WITHRSA", keyPair.Private);
            return new Pkcs10CertificationRequest(signatureFactory, new X509Name(true, _subjectName), keyPair.Public, new DerSet()).GetDerEncoded();
        }
    }
}

/*
 * Produces Base64 RSA signatures from a PEM private key. Sign loads the key through
 * GetPrivateKeyCryptoServiceProvider, then signs the UTF-8 bytes of the payload with SHA-256 and
 * PKCS#1 v1.5 padding. It disposes that provider afterwards, while callers of
 * GetPrivateKeyCryptoServiceProvider own the provider it returns.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;

namespace zenraLix.Helpers
{
    /// <summary>
    ///     helper class for encryption operations
    /// </summary>
    public static class CryptoHelper
    {
        public static string Sign(string payload, string privateKey)
        {
            using var cryptoServiceProvider = GetPrivateKeyCryptoServiceProvider(privateKey);

            var signature = cryptoServiceProvider.SignData(System.Text.Encoding.UTF8.GetBytes(payload),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

            return Convert.ToBase64String(signature);
        }

        public static RSACryptoServiceProvider GetPrivateKeyCryptoServiceProvider(string privateKey)
        {
            using (var reader = new StringReader(privateKey))
            {
                var pemReader = new PemReader(reader);

                // The PEM text must hold an RSA key pair, and any other object makes the cast
                // throw InvalidCastException. Text with no PEM object leaves keyPair null, so the
                // next line throws.
                var keyPair = (AsymmetricCipherKeyPair)pemReader.ReadObject();
                var keyParameters = (RsaPrivateCrtKeyParameters)keyPair.Private;

                // BouncyCastle's CRT components map one to one onto RSAParameters.
                // ToByteArrayUnsigned drops the sign byte that a signed encoding would add.
                var rsaParameters = new RSAParameters
                {
                    Modulus = keyParameters.Modulus.ToByteArrayUnsigned(),
                    P = keyParameters.P.ToByteArrayUnsigned(),
                    Q = keyParameters.Q.ToByteArrayUnsigned(),
                    DP = keyParameters.DP.ToByteArrayUnsigned(),
                    DQ = keyParameters.DQ.ToByteArrayUnsigned(),
                    InverseQ = keyParameters.QInv.ToByteArrayUnsigned(),
                    D = keyParameters.Exponent.ToByteArrayUnsigned(),
                    Exponent = keyParameters.PublicExponent.ToByteArrayUnsigned()
                };
                var rsaProvider = new RSACryptoServiceProvider();

                rsaProvider.ImportParameters(rsaParameters);

                return rsaProvider;
            }
        }
    }
}

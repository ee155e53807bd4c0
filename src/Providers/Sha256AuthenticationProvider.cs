/*
 * Verifies an RSA signature over a message using a PEM public key. The key is read with
 * BouncyCastle and copied into an RSACryptoServiceProvider. That provider checks a base64 SHA-256
 * PKCS#1 v1.5 signature over the message's UTF-8 bytes. Username/password authentication is not
 * supported.
 */
using Org.BouncyCastle.OpenSsl;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace zenraLix.Providers
{
    public class Sha256AuthenticationProvider : IAuthenticationProvider
    {
        public bool IsAuthenticated(string message, string signature, string publicKey)
        {
            try
            {
                byte[] signatureBytes = Convert.FromBase64String(signature);
                using (RSACryptoServiceProvider rsaProvider = GetPublicKeyCryptoServiceProvider(publicKey))
                {
                    byte[] dataBytes = Encoding.UTF8.GetBytes(message);
                    return rsaProvider.VerifyData(dataBytes, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException)
            {
                return false;
            }
        }

        public bool IsAuthenticated(string username, string password)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a new provider that the caller owns and must dispose; the string reader is
        /// needed only while the PEM is parsed.
        /// </summary>
        private RSACryptoServiceProvider GetPublicKeyCryptoServiceProvider(string publicKey)
        {
            using(var reader = new StringReader(publicKey))
            {
                Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters publicKeyParams = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)new PemReader(reader).ReadObject();

                RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider();
                // ToByteArrayUnsigned gives the big-endian magnitude with no sign byte, which is
                // the form RSAParameters expects.
                RSAParameters rsaParameters = new RSAParameters
                {
                    Modulus = publicKeyParams.Modulus.ToByteArrayUnsigned(),
                    Exponent = publicKeyParams.Exponent.ToByteArrayUnsigned()
                };

                cryptoProvider.ImportParameters(rsaParameters);

                return cryptoProvider;
            }
        }
    }
}

/*
 * Checks two crypto helpers end to end. EncryptionService must give the text back under the same
 * key and throw CryptographicException under another. A signature made by CryptoHelper.Sign with a
 * new RSA private key in PEM must verify through Sha256AuthenticationProvider with the matching
 * public key, and fail for changed text.
 */
using System.Security.Cryptography;
using zenraLix.Common.Services;
using zenraLix.Helpers;
using zenraLix.Providers;
using Xunit;

namespace zenraLix.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBackOnlyWithTheSameKey()
        {
            var service = new EncryptionService();

            var cipher = service.Encrypt("card 4111", "key one");

            Assert.NotEqual("card 4111", cipher);
            Assert.Equal("card 4111", service.Decrypt(cipher, "key one"));
            Assert.Throws<CryptographicException>(() => service.Decrypt(cipher, "key two"));
        }

        [Fact]
        public void SignatureFromPrivateKeyIsVerifiedWithPublicKey()
        {
            using var rsa = RSA.Create(2048);
            var privateKey = rsa.ExportRSAPrivateKeyPem();
            var publicKey = rsa.ExportSubjectPublicKeyInfoPem();
            var provider = new Sha256AuthenticationProvider();

            var signature = CryptoHelper.Sign("order 42", privateKey);

            Assert.True(provider.IsAuthenticated("order 42", signature, publicKey));
            Assert.False(provider.IsAuthenticated("order 43", signature, publicKey));
        }
    }
}

/*
 * Encrypts and decrypts strings with Triple DES, using a key derived from a passphrase. Encrypt
 * turns UTF-8 text into Base64 ciphertext and Decrypt reverses it. Both build their provider
 * through BuildTripleDESCryptoServiceProvider, so text encrypted with one key string decrypts only
 * with the same key string.
 */
using zenraLix.Common.Services.Contracts;
using System;
using System.Security.Cryptography;
using System.Text;

namespace zenraLix.Common.Services
{
    public class EncryptionService : IEncryptionService
    {
        public EncryptionService()
        {
        }

        public string Encrypt(string plainText, string key)
        {
            var valueArray = Encoding.UTF8.GetBytes(plainText);
            var cryptoServiceProvider = BuildTripleDESCryptoServiceProvider(key);
            // ECB mode uses no IV, so the same plaintext and key always give the same ciphertext.
            // PKCS7 pads the input to whole 8-byte blocks, so 5 bytes become 8 and 8 bytes become
            // 16.
            var result = cryptoServiceProvider.CreateEncryptor().TransformFinalBlock(valueArray, 0, valueArray.Length);

            cryptoServiceProvider.Clear();

            return Convert.ToBase64String(result, 0, result.Length);
        }

        public string Decrypt(string cipherString, string key)
        {
            var valueArray = Convert.FromBase64String(cipherString);
            var cryptoServiceProvider = BuildTripleDESCryptoServiceProvider(key);
            var resultArray = cryptoServiceProvider.CreateDecryptor().TransformFinalBlock(valueArray, 0, valueArray.Length);

            cryptoServiceProvider.Clear();

            return Encoding.UTF8.GetString(resultArray);
        }

        public TripleDESCryptoServiceProvider BuildTripleDESCryptoServiceProvider(string key)
        {
            var hashProvider = new MD5CryptoServiceProvider();
            // The MD5 digest is 16 bytes, a key length Triple DES accepts, so a passphrase of any
            // length gives a valid key.
            var tDESKey = hashProvider.ComputeHash(Encoding.UTF8.GetBytes(key));

            hashProvider.Clear();

            return new TripleDESCryptoServiceProvider
            {
                Key = tDESKey,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
        }
    }
}

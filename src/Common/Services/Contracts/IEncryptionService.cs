/*
 * Encrypts and decrypts strings with a key the caller supplies.
 */
namespace zenraLix.Common.Services.Contracts
{
    public interface IEncryptionService
    {
        string Encrypt(string plainText, string key);
        string Decrypt(string cipherString, string key);
    }
}

/*
 * Verifies either a signed message with a public key or a username and password.
 */
namespace zenraLix.Providers
{
    public interface IAuthenticationProvider
    {
        bool IsAuthenticated(string message, string signature, string publicKey);

        bool IsAuthenticated(string username, string password);
    }
}

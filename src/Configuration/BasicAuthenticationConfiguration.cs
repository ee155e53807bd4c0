/*
 * A settings holder for a username and password pair used with basic authentication.
 */
namespace zenraLix.Configuration
{
    public class BasicAuthenticationConfiguration
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}

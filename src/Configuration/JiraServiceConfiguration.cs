/*
 * A settings holder with a URL, a username and password, and a board name for an issue tracker
 * connection.
 */
namespace zenraLix.Configuration
{
    public class JiraServiceConfiguration
    {
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Board { get; set; }
    }
}

/*
 * A settings holder exposing a single string setting for the email service.
 */
namespace zenraLix.Configuration
{
    public class EmailServiceConfiguration
    {
        public string EmailServiceApi { get; set; }
    }
}

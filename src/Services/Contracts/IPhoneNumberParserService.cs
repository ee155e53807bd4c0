/*
 * Turns a raw phone number string into a parsed PhoneNumber value.
 */
namespace zenraLix.Services.Contracts
{
    public interface IPhoneNumberParserService
    {
        PhoneNumber Parse(string rawPhoneNumber);
    }
}

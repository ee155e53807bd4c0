/*
 * Holds a parsed phone number's country code and national number as strings; either may be null.
 */
namespace zenraLix.Services
{
    public class PhoneNumber
    {
        public string CountryCode { get; set; }
        public string NationalNumber { get; set; }
    }
}

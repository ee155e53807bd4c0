/*
 * Parses raw phone-number text with libphonenumber and returns its country code and national
 * number as strings.
 */
using zenraLix.Extensions;
using zenraLix.Services.Contracts;
using PhoneNumbers;

namespace zenraLix.Services
{
    public class PhoneNumberParserService : IPhoneNumberParserService
    {
        private readonly PhoneNumberUtil m_phoneNumberParser;

        public PhoneNumberParserService()
        {
            m_phoneNumberParser = PhoneNumberUtil.GetInstance();
        }
        
        public PhoneNumber Parse(string rawPhoneNumber)
        {
            // "US" is the default region for numbers written without an international prefix; for
            // example, "(202) 555-0100" gives country code 1 and national number 2025550100. Text
            // that cannot be parsed makes the library throw.
            var parsedPhoneNumber = m_phoneNumberParser.Parse(rawPhoneNumber, "US");
            
            return new PhoneNumber
            {
                CountryCode = parsedPhoneNumber.HasCountryCode ? parsedPhoneNumber.CountryCode.ToString() : null,
                NationalNumber = parsedPhoneNumber.HasNationalNumber ? parsedPhoneNumber.NationalNumber.ToString() : null
            };
        }
    }
}

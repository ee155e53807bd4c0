/*
 * Defines the USD currency code as a shared read-only string.
 */
namespace zenraLix.Integrations.CurrencyLayer
{
    public class Constants
    {
        public static readonly string USD = "USD";
    }
}

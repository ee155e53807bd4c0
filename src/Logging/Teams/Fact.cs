/*
 * A name/value pair shown in a Teams message section.
 */
namespace zenraLix.Logging.Teams
{
    public class Fact
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

/*
 * One section of a Teams card: a heading, body text and its facts.
 */
using System.Collections.Generic;

namespace zenraLix.Logging.Teams
{
    public class Section
    {
        public string ActivityTitle { get; set; }
        public string Text { get; set; }
        public IEnumerable<Fact> Facts { get; set; }
    }
}

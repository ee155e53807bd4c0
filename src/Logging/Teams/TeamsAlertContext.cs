/*
 * Holds the formatted log text and the serialized log state for a Teams alert.
 */
using Microsoft.Extensions.Logging;
using System;

namespace zenraLix.Logging.Teams
{   
    public class TeamsAlertContext
    {
        public string Exception { get; set; }
        public string EventContext { get; set; }
    }
}

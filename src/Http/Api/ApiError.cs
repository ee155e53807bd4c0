/*
 * The error part of a JSON error reply: the exception's type and message, its stack lines unless
 * they are masked, and the plain values (numbers, strings, dates and the like) of its Data.
 */
using System.Collections.Generic;

namespace zenraLix.Http.Api
{
    public class ApiError
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public string[] DebugInfo { get; set; }
        public Dictionary<string, object> Data { get; set; }
    }
}

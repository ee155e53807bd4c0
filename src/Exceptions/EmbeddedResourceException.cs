/*
 * An exception type that carries only a message, with no inner-exception constructor.
 */
using System;

namespace zenraLix.Exceptions
{
    public class EmbeddedResourceException : Exception
    {
        public EmbeddedResourceException(string message) : base(message)
        {
            
        }
    }
}

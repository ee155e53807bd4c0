/*
 * A process-wide singleton that records whether an address-in-use socket error has been seen.
 */
namespace zenraLix.Services.SocketException
{
    public class SocketExceptionState
    {
        public static SocketExceptionState Current { get; } = new SocketExceptionState();

        private SocketExceptionState() { }

        public bool HasSocketExceptionOccured { get; set; }
    }
}

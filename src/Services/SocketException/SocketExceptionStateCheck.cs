/*
 * Reads the shared socket-exception flag from SocketExceptionState.Current for use by health
 * checks.
 */
namespace zenraLix.Services.SocketException
{
    public class SocketExceptionStateCheck : ISocketExceptionStateCheck
    {
        public bool HasSocketExceptionOccured()
        {
            return SocketExceptionState.Current.HasSocketExceptionOccured;
        }
    }
}

/*
 * Reports through a boolean check whether a socket exception has occurred.
 */
namespace zenraLix.Services.SocketException
{
    public interface ISocketExceptionStateCheck
    {
        bool HasSocketExceptionOccured();
    }
}

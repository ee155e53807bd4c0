/*
 * Sets a process-wide flag when a first-chance exception is a socket error for an address already
 * in use. This happens even if that exception is caught later.
 */
using System;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;

namespace zenraLix.Services.SocketException
{
    public static class SocketExceptionHandler
    {
        public static void HandleException(Object source, FirstChanceExceptionEventArgs eventArguments)
        {
            if (eventArguments.Exception is System.Net.Sockets.SocketException socketException && socketException.SocketErrorCode == SocketError.AddressAlreadyInUse)
            {
                SocketExceptionState.Current.HasSocketExceptionOccured = true;
            }
        }
    }
}

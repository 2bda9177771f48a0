/*
 * Wraps an exception thrown by a gateway event handler so NotificationUnhandledException
 * subscribers receive it instead of the code raising the event.
 */
namespace Fentetia.Interop
{
    using System;

    public class NotificationUnhandledExceptionEventArgs : EventArgs
    {
        private Exception exception;

        public NotificationUnhandledExceptionEventArgs(Exception exception)
        {
            this.exception = exception;
        }

        public Exception Exception
        {
            get { return this.exception; }
        }
    }
}

using System;
using System.IO;
using System.IO.Pipes;
using System.Diagnostics;
using System.Security.Principal;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// Provides support for restricting an application to a single instance.
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private readonly string uniqueInstanceName;
        private NamedPipeServerStream pipeServer;

        public event EventHandler<ReceiveArgumentsCompletedEventArgs> ReceiveArgumentsCompleted;

        /// <summary>
        /// Creating this object claims the pipe name. Only the first process to do so becomes the
        /// first instance, and it holds the name until disposed.
        /// </summary>
        public SingleInstance(string uniqueInstanceName, bool allowMultipleSessions)
        {
            if (string.IsNullOrEmpty(uniqueInstanceName))
            {
                throw new ArgumentException(uniqueInstanceName);
            }

            this.uniqueInstanceName = "SingleInstance_" + uniqueInstanceName;

            if (allowMultipleSessions == true)
            {
                // With allowMultipleSessions, each logon session gets its own name, e.g.
                // "SingleInstance_Foo" plus "-2" for session 2, so one instance may run per
                // session.
                this.uniqueInstanceName += "-" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
            }

            try
            {
                // A limit of one server instance makes creation throw in any later process,
                // leaving pipeServer null. Asynchronous is required for BeginWaitForConnection.
                pipeServer = new NamedPipeServerStream(this.uniqueInstanceName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }
            catch (IOException)
            {
                // Pipe was already created by another instance.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is the first instance of this process.
        /// </summary>
        public bool IsFirstInstance
        {
            get
            {
                return (pipeServer != null);
            }
        }

        /// <summary>
        /// Passes the given arguments to the first running instance of the application.
        /// </summary>
        /// <param name="arguments">The string arguments to the first instance.</param>
        public void SendArgumentsToFirstInstance(string[] arguments)
        {
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", uniqueInstanceName, PipeDirection.Out))
            {
                try
                {
                    // Waits with no timeout until the first instance is listening.
                    pipeClient.Connect();

                    // Write each string argument to the pipe stream writer.
                    BinaryWriter writer = new BinaryWriter(pipeClient);
                    try
                    {
                        // The wire format is an Int32 count followed by length-prefixed strings,
                        // and it must match the reads in ListenForArgumentsCallback. Neither
                        // arguments nor any element may be null.
                        writer.Write(arguments.Length);
                        foreach (string arg in arguments)
                        {
                            writer.Write(arg);
                        }

                        // Keeps the client open until the reader has consumed every byte, so
                        // disposing it does not cut the message short.
                        pipeClient.WaitForPipeDrain();
                    }
                    catch (IOException)
                    {
                        // Error on write, so there's no way to send the data to the original instance - terminate.
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Listens asynchronously for arguments being passed from successive instances of the applicaiton.
        /// </summary>
        public void ListenForArguments()
        {
            if (pipeServer != null)
            {
                try
                {
                    pipeServer.BeginWaitForConnection(new AsyncCallback(ListenForArgumentsCallback), null);
                }
                catch
                {
                    // Stream was disposed or is otherwise dead.
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the SingleInstance class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the SingleInstance class, allow for overrides.
        /// </summary>
        /// <param name="disposing">Was this disposed directly, or from the garbage collector?</param>
        protected virtual void Dispose(bool disposing)
        {
            if (pipeServer != null)
            {
                try
                {
                    pipeServer.Dispose();
                }
                catch
                { }
            }

            // Null marks the object as disposed. ListenForArguments and the callback both check
            // for it and then do nothing.
            pipeServer = null;
        }

        private void ListenForArgumentsCallback(IAsyncResult result)
        {
            // Any failure while reading disposes the server, which ends listening for the rest of
            // this process.
            string[] received = null;
            try
            {
                if (pipeServer != null)
                {
                    // Runs on whichever thread completes the wait, not necessarily the UI thread.
                    // Handlers must marshal UI work themselves.
                    pipeServer.EndWaitForConnection(result);

                    BinaryReader reader = new BinaryReader(pipeServer);
                    int argumentCount = reader.ReadInt32();
                    string[] arguments = new string[argumentCount];
                    for (int i = 0; i < argumentCount; i++)
                    {
                        arguments[i] = reader.ReadString();
                    }

                    // Stop listening to other invocations, otherwise we'll get stuck sending 'extra processes', then wait again to listen.
                    pipeServer.Disconnect();
                    // Re-arm only after the Disconnect above, because the single server instance
                    // must be free before the next launch can connect.
                    ListenForArguments();
                    received = arguments;
                }
            }
            catch
            {
                // Stream was disposed or is otherwise dead.
                Dispose();
            }

            // The event is raised after re-arming, so a slow handler does not hold up the next
            // launch, and outside the try, so a throwing handler does not close the pipe.
            EventHandler<ReceiveArgumentsCompletedEventArgs> completed = ReceiveArgumentsCompleted;
            if (received != null && completed != null)
            {
                completed(this, new ReceiveArgumentsCompletedEventArgs(received));
            }
        }
    }

    /// <summary>
    /// Provides data for the ReceiveArgumentsCompleted event.
    /// </summary>
    public class ReceiveArgumentsCompletedEventArgs : EventArgs
    {
        private string[] arguments;

        /// <summary>
        /// Initializes a new instance of the ReceiveArgumentsCompletedEventArgs class.
        /// </summary>
        /// <param name="arguments">Arguments received.</param>
        public ReceiveArgumentsCompletedEventArgs(string[] arguments)
        {
            this.arguments = arguments;
        }

        /// <summary>
        /// Gets the arguments received.
        /// </summary>
        public string[] Arguments
        {
            get
            {
                return arguments;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Window message identifiers, as NativeMethods.MessageHandler receives them.
    /// </summary>
    public enum WM
    {
        NULL = 0x0000,
    }

    /// <summary>
    /// The application that SingleInstance hands a later start's arguments to.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// One running instance per unique name. The first process holds a named mutex and listens on
    /// a named pipe; a later process sends its command-line arguments through that pipe, and the
    /// first one passes them to SignalExternalCommandLineArgs on its UI thread.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static NamedPipeServerStream pipeServer;

        /// <summary>
        /// True for the first process with this name, which then keeps listening; false for a
        /// later one, after its arguments have been handed to the first.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string pipeName = uniqueName + ":SingleInstance";
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, uniqueName, out firstInstance);
            if (firstInstance)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                Thread listener = new Thread(() => Listen(pipeName, dispatcher));
                listener.IsBackground = true;
                listener.Start();
            }
            else
            {
                // The first argument is the program itself.
                SignalFirstInstance(pipeName, NativeMethods.CommandLineToArgvW(Environment.CommandLine).Skip(1).ToList());
            }
            return firstInstance;
        }

        /// <summary>
        /// Releases the mutex and stops listening.
        /// </summary>
        public static void Cleanup()
        {
            if (pipeServer != null)
            {
                pipeServer.Dispose();
                pipeServer = null;
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void Listen(string pipeName, Dispatcher dispatcher)
        {
            try
            {
                pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1);
                while (true)
                {
                    pipeServer.WaitForConnection();
                    try
                    {
                        BinaryReader reader = new BinaryReader(pipeServer);
                        List<string> args = new List<string>();
                        for (int count = reader.ReadInt32(); count > 0; count--)
                        {
                            args.Add(reader.ReadString());
                        }
                        dispatcher.BeginInvoke(new Action(() =>
                            ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                    }
                    catch (IOException)
                    {
                        // A later process broke off before its message was complete.
                    }
                    pipeServer.Disconnect();
                }
            }
            catch (Exception)
            {
                // Cleanup closed the pipe.
            }
        }

        private static void SignalFirstInstance(string pipeName, IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(3000);
                    BinaryWriter writer = new BinaryWriter(client);
                    writer.Write(args.Count);
                    foreach (string arg in args)
                    {
                        writer.Write(arg);
                    }
                    writer.Flush();
                }
            }
            catch (Exception)
            {
                // The first instance is not listening (yet); this process still ends.
            }
        }
    }
}

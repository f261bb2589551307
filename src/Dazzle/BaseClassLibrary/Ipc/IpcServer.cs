using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using Dazzle.Logger;

namespace Dazzle.BaseClassLibrary.Ipc
{
    /// <summary>
    /// A named-pipe server. A client connects, sends its request as one line of UTF-8 text and
    /// reads the handler's reply as one line; connections are served one after another, on a
    /// background thread, until Stop.
    /// </summary>
    public class IpcServer
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly string _pipeName;
        private readonly Func<string, string> _handler;
        private volatile bool _stopping;
        private Task _serving;

        public IpcServer(string pipeName, Func<string, string> handler)
        {
            _pipeName = pipeName;
            _handler = handler;
        }

        public void Start()
        {
            _serving = Task.Run(Serve);
        }

        /// <summary>
        /// Stops waiting for clients and returns when the connection being served, if any, is done.
        /// Not every platform cancels a wait for a client, so a connection of its own ends the wait.
        /// </summary>
        public void Stop()
        {
            _stopping = true;
            try
            {
                using (var wake = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut))
                    wake.Connect(1000);
            }
            catch (Exception ex)
            {
                Tracer.Misc.UninterestingError(ex, "IpcServer {0}: no wait to end.", _pipeName);
            }
            _serving?.Wait();
        }

        private async Task Serve()
        {
            while (!_stopping)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await pipe.WaitForConnectionAsync();
                        var reader = new StreamReader(pipe, Utf8, false, 4096, true);
                        var request = await reader.ReadLineAsync();
                        if (request == null || _stopping)
                            continue;
                        using (var writer = new StreamWriter(pipe, Utf8, 4096, true))
                            await writer.WriteLineAsync(_handler(request));
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Misc.Error(ex, "IpcServer {0}: connection failed.", _pipeName);
                    // A pipe that cannot be made (another instance serves it) is tried again a second later.
                    await Task.Delay(1000);
                }
            }
        }
    }
}

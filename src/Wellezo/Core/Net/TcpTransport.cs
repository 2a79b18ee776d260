/*
 * Adapts a single TcpClient to the TransportBase task API by wrapping the Begin/End socket calls
 * in TaskCompletionSource objects. Failures are caught in the callbacks and returned as error
 * results, so the tasks complete with a Result instead of faulting. The callbacks complete the
 * tasks on whatever thread the socket operation finishes on, with no dispatcher involved.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public class TcpTransport : TransportBase
    {
        private readonly TcpClient _client;

        public TcpTransport()
        {
            _client = new TcpClient();
        }

        public override bool Connected
        {
            get { return _client.Connected; }
        }

        public override Task<Result> Connect(string host, int port)
        {
            TaskCompletionSource<Result> src = new TaskCompletionSource<Result>();

            _client.BeginConnect(host, port, (ar) =>
            {
                try
                {
                    _client.EndConnect(ar);
                    src.SetResult(Result.Success());
                }
                catch (Exception e)
                {
                    src.SetResult(Result.Error(null, "Error connecting to " + host + ":" + port, null, e));
                }
            }, null);

            return src.Task;
        }

        public override Task<TransportReadResult> Read(byte[] readBuffer, int offset, int size)
        {
            TaskCompletionSource<TransportReadResult> src = new TaskCompletionSource<TransportReadResult>();

            // GetStream is called before the read starts and needs a connected client, so Connect
            // must have succeeded first. The same applies to Write.
            _client.GetStream().BeginRead(readBuffer, offset, size, (ar) =>
            {
                try
                {
                    int bytesRead = _client.GetStream().EndRead(ar);
                    // bytesRead may be less than size. Zero means the remote end closed the
                    // stream, as with any NetworkStream read.
                    src.SetResult(new TransportReadResult(bytesRead));
                }
                catch (Exception e)
                {
                    src.SetResult(new TransportReadResult(new ErrorInfo(null, "Error reading " + size + " bytes from the input stream.", null, e)));
                    return;
                }
            }, null);

            return src.Task;
        }

        public override Task<Result> Write(string message)
        {
            TaskCompletionSource<Result> src = new TaskCompletionSource<Result>();

            // The message is sent as UTF-8, with no length prefix or terminator added.
            byte[] buffer = Encoding.UTF8.GetBytes(message);
            _client.GetStream().BeginWrite(buffer, 0, buffer.Length, (ar) =>
            {
                try
                {
                    _client.GetStream().EndWrite(ar);
                    _client.GetStream().Flush();
                    src.SetResult(Result.Success());
                }
                catch (Exception e)
                {
                    src.SetResult(Result.Error(null, "Error writing " + message + " to the input stream.", null, e));
                }
            }, null);
            return src.Task;
        }

        public override void Dispose()
        {
            // Closes the one TcpClient this transport owns, so the transport cannot connect again
            // after this.
            _client.Close();
        }
    }
}

/*
 * Abstract contract for a byte-stream connection: connect, read into a caller's buffer, write a
 * string and dispose. Outcomes come back as Result values inside tasks.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public abstract class TransportBase : IDisposable
    {
        public abstract bool Connected { get; }
        public abstract Task<Result> Connect(string host, int port);
        public abstract Task<TransportReadResult> Read(byte[] readBuffer, int offset, int size);
        public abstract Task<Result> Write(string message);
        public abstract void Dispose();
    }
}

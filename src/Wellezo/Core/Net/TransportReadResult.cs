/*
 * Result of one transport read: either the count of bytes read on success, or an ErrorInfo on
 * failure, in which case BytesRead stays 0.
 */
using System.Net.Sockets;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public class TransportReadResult : Result
    {
        public TransportReadResult(int bytesRead)
        {
            this.BytesRead = bytesRead;
        }

        public TransportReadResult(ErrorInfo errorInfo) 
            : base(errorInfo)
        {
        }

        public int BytesRead { get; private set; }
    }
}

/*
 * Factory that returns a new TcpTransport on every call, each with its own unconnected TcpClient.
 */
using System.Net.Sockets;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public class TcpTransportFactory : TransportFactoryBase
    {
        public TcpTransportFactory()
        {
        }

        public override TransportBase CreateTransport()
        {
            return new TcpTransport();
        }
    }
}

/*
 * Abstract source of new transports, so callers can choose which transport kind to use.
 */
namespace Wellezo.Core.Net
{
    public abstract class TransportFactoryBase
    {
        public abstract TransportBase CreateTransport();
    }
}

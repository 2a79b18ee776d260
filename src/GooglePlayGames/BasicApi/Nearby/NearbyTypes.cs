/*
 * Listener contracts for nearby discovery and messaging, plus the result codes of initialization.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// A lost endpoint is reported by id only, while a found one carries its full details.
        /// </summary>
        void OnEndpointLost(string lostEndpointId);
    }

    public interface IMessageListener
    {
        /// <summary>
        /// The flag marks whether the message was sent as reliable.
        /// </summary>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }

    public enum InitializationStatus
    {
        Success = 0,
        VersionUpdateRequired = 1,
        InternalError = 2,
    }
}

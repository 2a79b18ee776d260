/*
 * Transport failure codes; None is positive and every failure code is negative.
 */
namespace Wellezo.Dravalin.Services.Common
{
	public enum TransportError
    {
		None = 1,
        Unknown = -1,
        InternalError = -2,
        CouldNotSerializeRequest = -3,
        CouldNotDeserializeResponse = -4,
        Timeout = -5
    }
}

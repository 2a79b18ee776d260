/*
 * Graph service error codes, all negative, counting down from -1.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum GraphServiceError
    {
        Unknown = -1,
        InternalError = -2,
        PlayerIdNotFound = -3,
        NoHits = -4,
        FailedPrecondition = -5
    }
}

using HTTP;

namespace Legacy.Wellezo.Dravalin
{
    /// <summary>
    /// This provides a callback to be called from the ZSR after it receives our
    /// response.
    /// </summary>
    public interface IZSRCallback
    {
        /// <summary>
        /// Receives the raw status code and body, so the handler does its own parsing and checks.
        /// </summary>
        void Handle(int statusCode, Headers headers, string responseBody, ZSRRequest request);
    }
}

/*
 * Read-only response contract that exposes its Url, Text and Error strings.
 */
namespace Legacy.Wellezo.Dravalin
{
    public interface IWebResponse
    {
        string Url { get; }
        string Text { get; }
        string Error { get; }
    }
}

/*
 * Delegate signature for handlers that take a single DapiResponse and return nothing.
 */
namespace Legacy.Wellezo.Dravalin
{
    public delegate void DapiResponseCallback(DapiResponse response);
}

/*
 * Delegate signature that takes a single DapiClientV2 instance and returns nothing.
 */
namespace Legacy.Wellezo.Dravalin
{
    public delegate void DapiClientListener(DapiClientV2 dapiClient);
}

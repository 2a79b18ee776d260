/*
 * Callback type told only whether a delayed web request failed.
 */
namespace Wellezo.Core.Net
{
	public delegate void DelayedWebRequest( bool failure );

}

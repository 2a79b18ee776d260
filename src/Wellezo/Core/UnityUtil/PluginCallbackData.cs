/*
 * Adds no members and passes the callback ID, data and optional error on to PluginCallbackResult.
 */
namespace Wellezo.Core.UnityUtil
{
	public class PluginCallbackData : PluginCallbackResult
	{
		public PluginCallbackData(string callbackId, object data, object error = null) : base(callbackId, data, error)
		{
		}
	}
}

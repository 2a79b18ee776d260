// Stands in for Status of the Google Play services Java bindings (Com.Google.Android.Gms.Common.Api) that the Google Play Games plugin for Unity bundles (only named in Result).
namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// The status a Play services call ended with.
	/// </summary>
	public class Status
	{
	}
}

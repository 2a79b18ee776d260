// Stands in for the Unity Ads service's Advertisement. This stand-in has no ad: no placement is
// ever ready, and a show ends at once as Failed.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool initialized;

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized
		{
			get { return initialized; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			initialized = true;
		}

		public static PlacementState GetPlacementState(string placementId)
		{
			return PlacementState.NotAvailable;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}

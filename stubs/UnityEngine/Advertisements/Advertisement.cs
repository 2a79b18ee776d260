// Stands in for the Unity Ads service's Advertisement. Once initialized, every placement has a blank
// ad ready; a show plays that blank ad to its end at once and reports Finished.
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
			return initialized ? PlacementState.Ready : PlacementState.NotAvailable;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(initialized ? ShowResult.Finished : ShowResult.Failed);
			}
		}
	}
}

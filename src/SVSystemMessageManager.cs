using System.Collections;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// Messages the game's operators put over the game through the runtime settings. The forced
/// upgrade: when the settings ask for a newer app version ("ForceUpgradeVersion") than this build's
/// (WellezoConstants.AppVersionRequiredByForcedUpdate), a dialog that cannot be closed sends the
/// player to the store page of the app.
/// </summary>
public static class SVSystemMessageManager
{
	const string kRequiredVersionKey = "ForceUpgradeVersion";
	const string kTitleKey = "ForceUpgrade_Title";
	const string kBodyKey = "ForceUpgrade_Body";
	const string kButtonKey = "ForceUpgrade_Button";

	static SVGenericMultifunctionDialog _forceUpgradeDialog;

	/// <summary>
	/// The steps of a coroutine: when an upgrade is required, waits until the interface can show
	/// dialogs and then shows the upgrade dialog, once while it is open.
	/// </summary>
	public static IEnumerable ShowForceUpgrade()
	{
		if (!IsUpgradeRequired())
		{
			yield break;
		}

		while (SVUIManager.Instance == null)
		{
			yield return null;
		}

		if (_forceUpgradeDialog != null)
		{
			yield break;
		}

		_forceUpgradeDialog = SVGenericMultifunctionDialog.OpenLocalized(kTitleKey, kBodyKey, kButtonKey);
		if (_forceUpgradeDialog != null)
		{
			_forceUpgradeDialog.ShowCloseButton = false;
			_forceUpgradeDialog.DismissOnFocusOutside = false;
			// The back button presses the store button, which leaves the dialog open.
			_forceUpgradeDialog.HardwareBackButtonIndex = 0;
			_forceUpgradeDialog.SetButtonCallbacks(OpenStore);
		}
	}

	static bool IsUpgradeRequired()
	{
		return SVZRuntime.GetOrDefault(kRequiredVersionKey, 0) > WellezoConstants.AppVersionRequiredByForcedUpdate;
	}

	/// <summary>
	/// Opens the app's store page: the runtime setting "RateUsURL" + the store (the platform's, or
	/// Amazon's on Amazon devices), as the rating card does.
	/// </summary>
	static void OpenStore()
	{
		string storeType = SVPlugin.GetManufacturer() == WellezoConstants.Amazon ? WellezoConstants.Amazon : GameHelper.PlatformId;
		string url = SVZRuntime.GetOrDefault("RateUsURL" + storeType, null);
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// The loading screen shown while the game starts: it shows the start-up and entity loading
/// progress (a text and a bar) and the promotion picture chosen the last time the game data was
/// there. Once the player's game has loaded it reports its phase finished and goes away.
/// </summary>
public class LoadingScreenController : MonoBehaviour, IPhaseFinished
{
	const string kPromoPrefKey = "LoadingScreenPromo";
	const string kPromoSetting = "LoadingScreenPromo";

	public UILabel progressLabel;
	public UISlider progressBar;
	public UITexture promoTexture;

	/// <summary>
	/// Called when the loading screen is done.
	/// </summary>
	public Action Finished { get; set; }

	bool _gameDidLoad;

	/// <summary>
	/// Remembers the promotion picture the game data names, for the next start's loading screen
	/// (which shows before the game data is read).
	/// </summary>
	public static void SetPromoData()
	{
		PlayerPrefs.SetString(kPromoPrefKey, PelneVexDatabase.GetSettingOrDefault(kPromoSetting, string.Empty));
	}

	void Awake()
	{
		SVStartupManager.LoadingScreenProgressFunc = ShowProgress;
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		string promo = PlayerPrefs.GetString(kPromoPrefKey, string.Empty);
		if (promoTexture != null && !string.IsNullOrEmpty(promo))
		{
			promoTexture.mainTexture = SVAssetManager.Load<Texture2D>(promo);
		}
	}

	void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		if (SVStartupManager.LoadingScreenProgressFunc == (LoadingScreenProgressFunc)ShowProgress)
		{
			SVStartupManager.LoadingScreenProgressFunc = null;
		}
	}

	void ShowProgress(string locKey, float progress, params object[] replacements)
	{
		if (progressBar != null)
		{
			progressBar.value = Mathf.Clamp01(progress);
		}
		if (progressLabel != null)
		{
			progressLabel.text = Mathf.RoundToInt(Mathf.Clamp01(progress) * 100f).ToStringInvariant() + "%";
		}
	}

	void OnGameDidLoad()
	{
		_gameDidLoad = true;
	}

	void Update()
	{
		if (_gameDidLoad)
		{
			_gameDidLoad = false;
			ShowProgress(null, 1f);
			if (Finished != null)
			{
				Finished();
			}
			Destroy(gameObject);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// The game settings dialog: the sound effects and music switches, the language (its picker), the
/// account page with the social network connect buttons, the notification settings and the player
/// support page; and the links out of the game: the player support page, the +1 page and any page
/// given, with the device data that support needs appended to the address.
/// </summary>
public class GameSettingsDialog : MonoBehaviour
{
	const string kSupportUrlKey = "PlayerSupportURL";
	const string kSupportUrlDefault = "https://support.example/prod/cs/?id=";
	const string kPlusOneUrlKey = "PlusOneURL";

	static readonly List<KeyValuePair<string, string>> _deviceData = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// On while the sound effects (and the doobers' sounds with them) play.
	/// </summary>
	public UIToggle SoundToggle;

	/// <summary>
	/// On while the music plays.
	/// </summary>
	public UIToggle MusicToggle;

	/// <summary>
	/// The language the game is in (its name in that language); the button opens the picker.
	/// </summary>
	public UILabel LanguageLabel;
	public SVButtonCallDelegate LanguageButton;
	public LanguagePicker LanguagePickerPrefab;

	/// <summary>
	/// Shows the account page, where the player connects a social network.
	/// </summary>
	public SVButtonCallDelegate AccountButton;
	public GameSettingsAccountPage AccountPage;

	/// <summary>
	/// Opens the notification settings; shown only where they are on (NotificationSettingsDialog.IsEnabled).
	/// </summary>
	public SVButtonCallDelegate NotificationSettingsButton;

	public SVButtonCallDelegate SupportButton;

	void Start()
	{
		SVSoundManager sound = SVSoundManager.Instance;
		if (SoundToggle != null)
		{
			SoundToggle.value = sound == null || !sound.GetGroupMute(ProtoSoundGroup.fx);
			EventDelegate.Add(SoundToggle.onChange, OnSoundToggleChanged);
		}
		if (MusicToggle != null)
		{
			MusicToggle.value = sound == null || !sound.GetGroupMute(ProtoSoundGroup.music);
			EventDelegate.Add(MusicToggle.onChange, OnMusicToggleChanged);
		}
		if (LanguageButton != null)
		{
			LanguageButton.Clicked += OnLanguageClick;
		}
		ShowLanguage();
		if (AccountButton != null)
		{
			AccountButton.Clicked += OnAccountClick;
		}
		if (NotificationSettingsButton != null)
		{
			NotificationSettingsButton.gameObject.SetActive(NotificationSettingsDialog.IsEnabled);
			NotificationSettingsButton.Clicked += OnNotificationSettingsClick;
		}
		if (SupportButton != null)
		{
			SupportButton.Clicked += OnSupportClick;
		}
	}

	void OnSoundToggleChanged()
	{
		SVSoundManager sound = SVSoundManager.Instance;
		if (sound != null)
		{
			// The doober group has no switch of its own and follows the sound effects, as
			// SettingsManager restores it.
			sound.SetGroupMute(ProtoSoundGroup.fx, !SoundToggle.value);
			sound.SetGroupMute(ProtoSoundGroup.doober, !SoundToggle.value);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	void OnMusicToggleChanged()
	{
		SVSoundManager sound = SVSoundManager.Instance;
		if (sound != null)
		{
			sound.SetGroupMute(ProtoSoundGroup.music, !MusicToggle.value);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	void ShowLanguage()
	{
		string name;
		if (LanguageLabel != null && ZLocManager.Instance != null && ZLocManager._languageLocaleTranslation.TryGetValue(ZLocManager.Instance.Locale, out name))
		{
			LanguageLabel.text = name;
		}
	}

	void OnLanguageClick(SVButtonCallDelegate dispatchingComponent)
	{
		if (LanguagePickerPrefab == null)
		{
			return;
		}
		LanguagePicker picker = NGUITools.AddChild(gameObject, LanguagePickerPrefab.gameObject).GetComponent<LanguagePicker>();
		picker.onPick = OnLanguagePicked;
	}

	/// <summary>
	/// The picked language becomes the game's: its text is loaded, and the labels shown redo
	/// themselves.
	/// </summary>
	void OnLanguagePicked(string languageName, string languageCode)
	{
		if (ZLocManager.Instance != null && ZLocManager.Instance.SwitchLocale(languageCode))
		{
			ShowLanguage();
			SVGameManager.RequestSaveUserBlob();
		}
	}

	void OnAccountClick(SVButtonCallDelegate dispatchingComponent)
	{
		if (AccountPage != null)
		{
			AccountPage.gameObject.SetActive(true);
			AccountPage.Network = GameSettingsAccountPage.NetworkType.WithFriendsNetwork;
		}
	}

	void OnNotificationSettingsClick(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.OpenCustomDialog<NotificationSettingsDialog>();
	}

	void OnSupportClick(SVButtonCallDelegate dispatchingComponent)
	{
		ShowPlayerSupportPage(false);
	}

	/// <summary>
	/// Reads the device data sent along to support: the player, the device, its system and the
	/// game's version.
	/// </summary>
	public static void GetDeviceData()
	{
		_deviceData.Clear();
		_deviceData.Add(new KeyValuePair<string, string>("playerId", SVGameManager.PlayerIDString));
		_deviceData.Add(new KeyValuePair<string, string>("device", SystemInfo.deviceModel));
		_deviceData.Add(new KeyValuePair<string, string>("os", SystemInfo.operatingSystem));
		_deviceData.Add(new KeyValuePair<string, string>("version", Application.version));
	}

	/// <summary>
	/// The device data as the rest of a query: the player id first (the addresses end in "id="),
	/// then each other value as "&amp;name=value", escaped.
	/// </summary>
	public static string ConstructQueryString()
	{
		if (_deviceData.Count == 0)
		{
			GetDeviceData();
		}
		StringBuilder query = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in _deviceData)
		{
			if (query.Length == 0)
			{
				query.Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
			}
			else
			{
				query.Append('&').Append(pair.Key).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
			}
		}
		return query.ToString();
	}

	/// <summary>
	/// Opens the player support page; from an error, the page says so.
	/// </summary>
	public static void ShowPlayerSupportPage(bool fromError)
	{
		GetDeviceData();
		string url = SVZRuntime.GetOrDefault(kSupportUrlKey, kSupportUrlDefault) + ConstructQueryString() + "&locale=" + WellezoConstants.LocaleCode;
		if (fromError)
		{
			url += "&error=1";
		}
		VisitUrl(url);
	}

	/// <summary>
	/// Opens the game's +1 page, when the runtime settings give one.
	/// </summary>
	public static void GoToPlusOneURL()
	{
		string url = SVZRuntime.GetOrDefault(kPlusOneUrlKey, string.Empty);
		if (!string.IsNullOrEmpty(url))
		{
			VisitUrl(url);
		}
	}

	/// <summary>
	/// Opens the page in the device's browser.
	/// </summary>
	public static void VisitUrl(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}

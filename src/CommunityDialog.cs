using System;
using UnityEngine;

/// <summary>
/// The community dialog: tabs for the farm club (alliance), social boosts, gifting (send,
/// receive, requests) and the birdhouse (tweets). It opens on its default tab, the first tab
/// unless one was set, and announces that it started so callers can pick another tab.
/// </summary>
public class CommunityDialog : MonoBehaviour
{
	public GameSettingsTab FarmClubTab;

	public GameSettingsTab BoostTab;

	public GameSettingsTab GiftingSendTab;

	public GameSettingsTab GiftingReceiveTab;

	public GameSettingsTab GiftingRequestTab;

	public GameSettingsTab TwitterTab;

	/// <summary>
	/// The open community dialog, null when none is open.
	/// </summary>
	public static CommunityDialog Instance { get; private set; }

	/// <summary>
	/// Raised when the dialog started, its default tab selected.
	/// </summary>
	public static event Action OnCommunityDialogStarted;

	private GameSettingsTab _defaultTab;

	/// <summary>
	/// The name of the tab to open on, when set by name.
	/// </summary>
	public string DefaultTabName;

	private bool _started;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		_started = true;
		GameSettingsTab tab = _defaultTab;
		GameSettingsTab[] tabs = GetComponentsInChildren<GameSettingsTab>(true);
		if (tab == null && !string.IsNullOrEmpty(DefaultTabName))
		{
			tab = Array.Find(tabs, t => t.name == DefaultTabName);
		}
		if (tab == null)
		{
			tab = tabs.Length > 0 ? tabs[0] : null;
		}
		if (tab != null)
		{
			tab.Select();
		}
		if (OnCommunityDialogStarted != null)
		{
			OnCommunityDialogStarted();
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The tab to open on; once started, it is selected at once.
	/// </summary>
	public void SetDefaultTab(GameSettingsTab tab)
	{
		_defaultTab = tab;
		if (_started && tab != null)
		{
			tab.Select();
		}
	}

	/// <summary>
	/// The tab to open on, by its object's name (set on the prefab before the dialog opens).
	/// </summary>
	public void SetDefaultTab(string tabName)
	{
		DefaultTabName = tabName;
	}

	/// <summary>
	/// Moves from one gifting panel to another.
	/// </summary>
	public void TransitionToGiftingTab(GameSettingsTab tab)
	{
		if (tab != null)
		{
			tab.Select();
		}
	}

	public void Close()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}

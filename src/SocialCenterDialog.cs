/*
 * Runs the social center window with four tabs: buddies, sunshine, recommended and inbox.
 * Initialize subscribes OnTabSelected to every tab and stores this instance's
 * NotifyAllPropertiesChanged in a static hook that RaiseNotifyChanges invokes. It then selects the
 * tab named by the first model, or a default, and asks the cache manager to refresh friends and
 * inbox. Each tab switch raises the static SocialCenterDialogTabChange with the tab being left.
 * Update watches connectivity every frame and closes the window and related dialogs once it drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialCenterDialog : ViewModelBase
{
	/// <summary>
	/// Assigned with = in Initialize, so only the most recently initialized dialog is refreshed.
	/// </summary>
	private static Action OnNotifyChanges;

	public GameSettingsTab BuddiesTab;

	public GameSettingsTab SunshineTab;

	public GameSettingsTab RecommendedTab;

	public GameSettingsTab InboxTab;

	public UILabel NothingToShowLabel;

	public const string RECOMMENDED_FRIENDS_TAB = "recommended_friends";

	public const string INBOX_TAB = "inbox";

	public const string SUNSHINE_TAB = "sunshine";

	public const string BUDDIES_TAB = "beach_buddies";

	private string currentTab;

	private bool closingDueToConnectionLoss;

	/// <summary>
	/// Returns title-case names, distinct from the lower-case constants that ActiveTabName returns;
	/// it falls back to Buddies when no other tab is active.
	/// </summary>
	public string CurrentTab
	{
		get
		{
			if (InboxTab.IsActive)
			{
				return "Inbox";
			}
			if (SunshineTab.IsActive)
			{
				return "Sunshine";
			}
			if (RecommendedTab.IsActive)
			{
				return "Recommended";
			}
			return "Buddies";
		}
	}

	public bool ShowTabHeader
	{
		get
		{
			return SunshineTab.IsActive;
		}
	}

	public bool GraphServiceAvailable
	{
		get
		{
			return GraphManager.ShouldUseGraphService();
		}
	}

	public bool SocialSunshineGiftingAvailable
	{
		get
		{
			return SocialGiftManager.ShouldReplaceFacebookGifting;
		}
	}

	public bool ShowTabs
	{
		get
		{
			// For example, level 3 hides the tabs even with sunshine gifting available, and
			// visiting always hides them.
			return SocialSunshineGiftingAvailable && !IsVisiting && SVLevelManager.Instance.Level >= 4;
		}
	}

	public bool IsVisiting
	{
		get
		{
			return SVGameManager.VisitMode;
		}
	}

	public int InboxUnreadCount
	{
		get
		{
			return SocialCenterCacheManager.Instance.GetUnreadInboxMessageCount();
		}
	}

	public static event Action<string> SocialCenterDialogTabChange;

	public static void RaiseNotifyChanges()
	{
		if (OnNotifyChanges != null)
		{
			OnNotifyChanges();
		}
	}

	private void RaiseSocialCenterDialogTabChange(string previousTab)
	{
		if (SocialCenterDialogTabChange != null)
		{
			SocialCenterDialogTabChange(previousTab);
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		bool tabSelected = false;
		BuddiesTab.Selected += OnTabSelected;
		SunshineTab.Selected += OnTabSelected;
		RecommendedTab.Selected += OnTabSelected;
		InboxTab.Selected += OnTabSelected;
		OnNotifyChanges = NotifyAllPropertiesChanged;
		if (models != null && models.Length > 0)
		{
			string tabName = models[0] as string;
			if (!SVExtensions.IsNullOrEmpty(tabName))
			{
				switch (tabName)
				{
				// Any name that matches no constant selects the Buddies tab, while currentTab
				// still keeps the given name.
				default:
					BuddiesTab.Select();
					break;
				case "recommended_friends":
					RecommendedTab.Select();
					break;
				case "inbox":
					InboxTab.Select();
					break;
				case "sunshine":
					SunshineTab.Select();
					break;
				}
				tabSelected = true;
				currentTab = tabName;
			}
		}
		if (!tabSelected)
		{
			SetDefaultTab();
		}
		SocialCenterCacheManager.Instance.CheckUpdateFriendsList();
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
	}

	private void OnTabSelected(ToggleTab tab)
	{
		// The previous name is raised before currentTab is updated, so listeners such as the inbox
		// content learn which tab was left.
		RaiseSocialCenterDialogTabChange(currentTab);
		currentTab = ActiveTabName;
		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Closing while the buddies tab was current marks app friends as seen.
		if (SocialManager.Instance != null && currentTab == "beach_buddies")
		{
			SocialCenterCacheManager.Instance.MarkAppFriendsAsSeen();
		}
		if (StatManager.Instance != null)
		{
			string activeTabName = ActiveTabName;
			StatManager.Instance.TrackCount("hud_clicks", "social_center", activeTabName, "close", 1);
		}
	}

	private string ActiveTabName
	{
		get
		{
			// Defaults to sunshine when none of the other three tabs is active.
			string result = "sunshine";
			if (BuddiesTab.IsActive)
			{
				result = "beach_buddies";
			}
			else if (InboxTab.IsActive)
			{
				result = "inbox";
			}
			else if (RecommendedTab.IsActive)
			{
				result = "recommended_friends";
			}
			return result;
		}
	}

	private void Update()
	{
		// The flag makes the shutdown run once, although Update keeps running until the object is
		// gone.
		if (!closingDueToConnectionLoss && !SocialManager.FastConnectivityCheck())
		{
			ToasterHelper.WaitAndShowMDSToaster(0.25f, 5f);
			closingDueToConnectionLoss = true;
			SVUIManager.Instance.CloseDialog(base.gameObject, false);
			List<string> list = new List<string>
			{
				"ActivationCodeCard",
				"GenericDialog",
				"InviteFriendsDialog",
				"Invitesv2_InviteFriendsDialog",
				"InviteInfoDialog",
				"RichProfile",
				"SpeedSeedInfoGuide"
			};
			IEnumerable<SVDialog> openDialogs = SVUIManager.Instance.GetOpenDialogs();
			// Closes any open dialog whose identifier is in the list above, so these dialogs do
			// not stay open after this window closes.
			foreach (SVDialog item in openDialogs)
			{
				if (list.Contains(item.dialogIdentifier))
				{
					SVUIManager.Instance.CloseDialog(item.gameObject, false);
				}
			}
		}
	}

	public void SetDefaultTab(GameSettingsTab tab = null)
	{
		// The inbox is preferred only when the graph service is on, the cache manager exists and
		// has inbox messages, and the player is not visiting; otherwise Buddies is selected.
		if (GraphServiceAvailable && SocialCenterCacheManager.Instance != null && SocialCenterCacheManager.Instance.HasAnyInboxMessages() && !IsVisiting)
		{
			InboxTab.Select();
			currentTab = "inbox";
		}
		else
		{
			BuddiesTab.Select();
			currentTab = "beach_buddies";
		}
	}
}

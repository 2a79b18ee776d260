/*
 * Fills the inbox tab with two views: a table of message cards built from
 * SocialCenterCacheManager, and a snapped reel of news cards built from SocialCenterNewsManager.
 * Initialize subscribes to cache updates, dialog tab changes and panel snaps, and OnDestroy
 * removes the same three handlers before marking messages read. Each card's view model is
 * initialized with this object as its parent, and gift cards use that parent to remove themselves.
 * The reel keeps the index of the visible card, which moves by snapping or through IncrementIndex
 * and DecrementIndex. Each move sends a view stat keyed by the card's news type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SocialCenterInboxContent : ViewModelBase
{
	[System.NonSerialized]
	public SocialCenterDialog dialog;

	public UITable Table;

	public UIGrid NewsGrid;

	public SVSnappedPanel SnappedPanel;

	public GameObject FriendRequestPrefab;

	public GameObject NewsCardPrefab;

	public GameObject GiftCardPrefab;

	public GameObject NewsHintPrefab;

	public GameObject NewsMOTDPrefab;

	public GameObject NewsUpdatePrefab;

	public GameObject NewsAlertPrefab;

	private List<BaseInboxMessage> _messages;

	private List<YellowboxConfiguration> _currentYellowBox;

	private List<ProtoGameNews> _currentNews;

	private int _currentIndex;

	private int _newsCount;

	public int MaxMOTDBannersToShow
	{
		get
		{
			return (int)PelneVexDatabase.GetSetting("MaxMOTDBannersToShow");
		}
	}

	public int MaxBannersToShow
	{
		get
		{
			return (int)PelneVexDatabase.GetSetting("MaxBannersToShow");
		}
	}

	public string[] YellowBoxAlerts
	{
		get
		{
			string setting = (string)PelneVexDatabase.GetSetting("YellowBoxAlerts");
			if (setting.IsNotNullOrEmpty())
			{
				// Spaces are removed before splitting on commas, so "a, b" gives ["a", "b"]; an
				// empty setting gives null.
				return setting.Replace(" ", string.Empty).Split(',');
			}
			return null;
		}
	}

	public string[] YellowBoxAlertOverrides
	{
		get
		{
			string setting = (string)PelneVexDatabase.GetSetting("YellowBoxAlertOverrides");
			if (setting.IsNotNullOrEmpty())
			{
				return setting.Replace(" ", string.Empty).Split(',');
			}
			return null;
		}
	}

	public bool IsLoading
	{
		get
		{
			return !SocialCenterCacheManager.Instance.AreInboxMessagesLoaded();
		}
	}

	public bool HaveThingsToShowInInbox
	{
		get
		{
			return _messages != null && _messages.Count > 0;
		}
	}

	public int NewsReelIndex
	{
		get
		{
			return _currentIndex;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (parent != null)
		{
			dialog = (parent as SocialCenterDialog);
		}
		SocialCenterCacheManager.OnInboxMessagesUpdated += SocialCenterCacheManager_OnInboxMessagesUpdated;
		SocialCenterDialog.SocialCenterDialogTabChange += OnMainDialogTabChange;
		TormeVexNotifications.PanelSnapped += TormeVexNotifications_PanelSnapped;
		UpdateInboxTable();
		if (SocialCenterNewsManager.Instance.InGameMessagingAvailable())
		{
			UpdateNewsReel();
		}
	}

	private void Start()
	{
		// When no parent has initialized this content, it initializes itself with no parent or
		// models.
		if (!IsInitialized)
		{
			Initialize(null, null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SocialCenterCacheManager.OnInboxMessagesUpdated -= SocialCenterCacheManager_OnInboxMessagesUpdated;
		SocialCenterDialog.SocialCenterDialogTabChange -= OnMainDialogTabChange;
		TormeVexNotifications.PanelSnapped -= TormeVexNotifications_PanelSnapped;
		// Destroying the content counts the listed messages as read.
		MarkMessagesRead();
	}

	private void SocialCenterCacheManager_OnInboxMessagesUpdated()
	{
		UpdateInboxTable();
	}

	private void OnMainDialogTabChange(string previousTab)
	{
		// The argument is the tab being left. Leaving the inbox marks messages read, and any other
		// change rebuilds the news reel from scratch while this component is active and enabled.
		if (previousTab == "inbox")
		{
			MarkMessagesRead();
		}
		else if (base.isActiveAndEnabled && SocialCenterNewsManager.Instance.InGameMessagingAvailable())
		{
			NGUITools.DestroyChildren(NewsGrid.transform);
			UpdateNewsReel();
			NewsGrid.Reposition();
		}
	}

	private void TormeVexNotifications_PanelSnapped(GameObject panel, GameObject gameObject)
	{
		// Reacts only to this content's own snapped panel; the index becomes the snapped child's
		// position in the grid.
		if (SocialCenterNewsManager.Instance.InGameMessagingAvailable() && SnappedPanel != null && SnappedPanel.Panel == panel)
		{
			UIGrid component = SnappedPanel.Grid.GetComponent<UIGrid>();
			if (component != null)
			{
				_currentIndex = component.GetIndex(gameObject.transform);
				SendViewStat();
				NotifyAllPropertiesChanged();
			}
		}
	}

	public void RemoveInboxItem(GameObject inboxCard, BaseInboxMessage message)
	{
		// The card is destroyed after 1 second and the table is repositioned at 1.1 seconds, once
		// the card is gone. The message leaves the list at once, so HaveThingsToShowInInbox
		// updates.
		Object.Destroy(inboxCard, 1f);
		StartCoroutine(RepositionAfterSeconds(1.1f));
		_messages.Remove(message);
		NotifyAllPropertiesChanged();
	}

	private IEnumerator RepositionAfterSeconds(float delay)
	{
		yield return new WaitForSeconds(delay);
		Table.Reposition();
	}

	private void RefreshMessages()
	{
		_messages = SocialCenterCacheManager.Instance.GetInboxMessages();
	}

	public void UpdateNewsReel()
	{
		_currentNews = new List<ProtoGameNews>();
		_currentIndex = 0;
		// Downloaded yellowbox configs become cards first and use up the banner budget without
		// being capped by it. Each later source is passed the remaining budget, and its return
		// value is subtracted. For example, a setting of 5 with 2 configs passes 3 to the
		// yellowbox call; if that call returns 1, the update banners get 2.
		int maxBannersToShow = MaxBannersToShow;
		_currentYellowBox = SocialCenterNewsManager.Instance.GetDownloadedYellowboxData();
		for (int i = 0; i < _currentYellowBox.Count; i++)
		{
			CreateNewsCard(NewsAlertPrefab, _currentYellowBox[i]);
		}
		maxBannersToShow -= _currentYellowBox.Count;
		maxBannersToShow -= SocialCenterNewsManager.Instance.GetCurrentYellowboxData(ref _currentNews, maxBannersToShow);
		maxBannersToShow -= SocialCenterNewsManager.Instance.GetCurrentUpdateBannerData(ref _currentNews, maxBannersToShow);
		maxBannersToShow -= SocialCenterNewsManager.Instance.GetCurrentMOTDBannerData(ref _currentNews, maxBannersToShow);
		maxBannersToShow -= SocialCenterNewsManager.Instance.GetCurrentHintBannerData(ref _currentNews, maxBannersToShow);
		// Cards follow _currentNews order after the downloaded configs, and SendViewStat relies on
		// this order to map the index back to an item.
		for (int j = 0; j < _currentNews.Count; j++)
		{
			switch (_currentNews[j].type)
			{
			case ProtoGameNews.NEWSTYPE.HINT:
				CreateNewsCard(NewsHintPrefab, _currentNews[j]);
				break;
			case ProtoGameNews.NEWSTYPE.MOTD:
				CreateNewsCard(NewsMOTDPrefab, _currentNews[j]);
				break;
			case ProtoGameNews.NEWSTYPE.UPDATE:
				CreateNewsCard(NewsUpdatePrefab, _currentNews[j]);
				break;
			case ProtoGameNews.NEWSTYPE.YELLOWBOX:
				CreateNewsCard(NewsAlertPrefab, _currentNews[j]);
				break;
			}
		}
		_newsCount = _currentYellowBox.Count + _currentNews.Count;
		SendViewStat();
	}

	public void UpdateInboxTable()
	{
		// Skipped while inbox messages are loading; the cache update event calls this again later.
		if (IsLoading)
		{
			return;
		}
		// Existing cards are destroyed first, so a rebuild does not stack duplicates.
		NGUITools.DestroyChildren(Table.transform);
		RefreshMessages();
		if (_messages == null)
		{
			return;
		}
		for (int i = 0; i < _messages.Count; i++)
		{
			CreateCard(_messages[i]);
		}
		Table.Reposition();
		NotifyAllPropertiesChanged();
	}

	private void CreateCard(BaseInboxMessage message)
	{
		// Inactive messages get no card. The first matching type decides the prefab, and other
		// message types are skipped.
		if (message.IsActive)
		{
			if (message is GraphInviteInboxMessage)
			{
				CreateMessageCard(FriendRequestPrefab, message);
			}
			else if (message is IAcceptableGiftInboxMessage)
			{
				CreateMessageCard(GiftCardPrefab, message);
			}
			else if (message is NewsInboxMessage)
			{
				CreateMessageCard(NewsCardPrefab, message);
			}
		}
	}

	private void CreateMessageCard(GameObject prefab, BaseInboxMessage message)
	{
		ViewModelBase viewModelBase = Table.gameObject.AddChild(prefab).GetComponent<ViewModelBase>();
		if (viewModelBase != null)
		{
			viewModelBase.Initialize(this, message);
			// Only messages whose card has a view model are marked opened.
			message.MarkOpened();
		}
	}

	private void MarkMessagesRead()
	{
		if (_messages != null)
		{
			for (int i = 0; i < _messages.Count; i++)
			{
				// Every message in the list is marked read, including inactive ones that got no
				// card.
				_messages[i].MarkRead();
			}
		}
		SocialCenterNewsManager.Instance.RemoveAlerts();
	}

	private void CreateNewsCard(GameObject prefab, object gameNews)
	{
		ViewModelBase viewModelBase = NewsGrid.gameObject.AddChild(prefab).GetComponent<ViewModelBase>();
		if (viewModelBase != null)
		{
			viewModelBase.Initialize(this, gameNews);
		}
	}

	public void IncrementIndex()
	{
		// Wraps around: with 3 news cards, index 2 moves to 0, and DecrementIndex moves 0 to 2.
		if (_currentIndex < _newsCount - 1)
		{
			_currentIndex++;
		}
		else
		{
			_currentIndex = 0;
		}
		SendViewStat();
		NotifyAllPropertiesChanged();
	}

	public void DecrementIndex()
	{
		if (_currentIndex > 0)
		{
			_currentIndex--;
		}
		else
		{
			_currentIndex = _newsCount - 1;
		}
		SendViewStat();
		NotifyAllPropertiesChanged();
	}

	public void SendViewStat()
	{
		// Nothing is sent without a stat manager or when the reel is empty.
		if (!(StatManager.Instance != null) || (_currentYellowBox.Count <= 0 && _currentNews.Count <= 0))
		{
			return;
		}
		string key = string.Empty;
		if (_currentYellowBox.Count > 0)
		{
			// Indices below the downloaded count are yellowbox cards, and higher ones map into
			// _currentNews; for example, with 2 configs, index 3 reads _currentNews[1].
			if (_currentIndex < _currentYellowBox.Count)
			{
				key = WellezoConvert.ToStringInvariant(ProtoGameNews.NEWSTYPE.YELLOWBOX);
			}
			else
			{
				key = WellezoConvert.ToStringInvariant(_currentNews[_currentIndex - _currentYellowBox.Count].type);
			}
		}
		else
		{
			key = WellezoConvert.ToStringInvariant(_currentNews[_currentIndex].type);
		}
		StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "view", key, string.Empty);
	}
}

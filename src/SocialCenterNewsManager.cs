using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The news reel of the social center's inbox: the downloaded alerts (yellow boxes) and the game
/// data's news (alerts, update, message-of-the-day and hint banners) whose requirements hold, and
/// the alert badge of unseen news.
/// </summary>
public class SocialCenterNewsManager : MonoBehaviour
{
	/// <summary>
	/// The alert badge key of unseen news.
	/// </summary>
	public const string NewsAlertId = "socialCenterNews";

	public static SocialCenterNewsManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// News is shown while the game data has news or alerts were downloaded.
	/// </summary>
	public bool InGameMessagingAvailable()
	{
		Dictionary<string, ProtoGameNews> news = PelneVexDatabase.GetDataByType<ProtoGameNews>();
		return (news != null && news.Count > 0) || GameNewsManager.HasYellowboxConfigurationArrived();
	}

	/// <summary>
	/// The downloaded alerts.
	/// </summary>
	public List<YellowboxConfiguration> GetDownloadedYellowboxData()
	{
		GameNewsConfiguration config = GameNewsManager.GetYellowboxConfiguration();
		return config != null ? new List<YellowboxConfiguration>(config.YellowBoxConfigs) : new List<YellowboxConfiguration>();
	}

	public int GetCurrentYellowboxData(ref List<ProtoGameNews> news, int max)
	{
		return AddNews(news, ProtoGameNews.NEWSTYPE.YELLOWBOX, max);
	}

	public int GetCurrentUpdateBannerData(ref List<ProtoGameNews> news, int max)
	{
		return AddNews(news, ProtoGameNews.NEWSTYPE.UPDATE, max);
	}

	public int GetCurrentMOTDBannerData(ref List<ProtoGameNews> news, int max)
	{
		return AddNews(news, ProtoGameNews.NEWSTYPE.MOTD, max);
	}

	public int GetCurrentHintBannerData(ref List<ProtoGameNews> news, int max)
	{
		return AddNews(news, ProtoGameNews.NEWSTYPE.HINT, max);
	}

	/// <summary>
	/// Adds at most max news of this type whose requirements hold; returns how many.
	/// </summary>
	private static int AddNews(List<ProtoGameNews> news, ProtoGameNews.NEWSTYPE type, int max)
	{
		Dictionary<string, ProtoGameNews> all = PelneVexDatabase.GetDataByType<ProtoGameNews>();
		if (all == null || max <= 0)
		{
			return 0;
		}
		List<string> ids = new List<string>(all.Keys);
		ids.Sort(string.CompareOrdinal);
		int added = 0;
		foreach (string id in ids)
		{
			ProtoGameNews item = all[id];
			if (item.type != type || (item.showRequirements != null && !item.showRequirements.EvaluateOrDefault(false)))
			{
				continue;
			}
			news.Add(item);
			added++;
			if (added >= max)
			{
				break;
			}
		}
		return added;
	}

	/// <summary>
	/// The news was seen: its alert badge goes.
	/// </summary>
	public void RemoveAlerts()
	{
		SVAlertManager.RemoveAlertById(NewsAlertId);
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Game analytics: counts, economy flows, milestones, social and message events, and timings.
/// Each event is handed to the track service the SDK's track package gives
/// (DRAVALINPackageManager.TrackService), which sends it in batches, and is kept, newest last, in
/// Events (at most kMaxEvents of them) as its fields in order.
/// </summary>
public class StatManager : MonoBehaviour
{
	const int kMaxEvents = 1000;
	const string kSessionDayKey = "StatManager.SessionDay";
	const string kSessionCountKey = "StatManager.SessionCount";

	/// <summary>
	/// The session moments that session stats are taken at.
	/// </summary>
	public enum SessionTrackState
	{
		Start,
		Resume
	}

	public static StatManager Instance { get; private set; }

	/// <summary>
	/// Set while session-start stats are not to be sent again (a reload within the session).
	/// </summary>
	public bool SkipSessionStartStats { get; set; }

	/// <summary>
	/// Sessions started today, this one included.
	/// </summary>
	public int SessionCountToday { get; private set; }

	readonly Queue<string[]> _events = new Queue<string[]>();
	readonly Dictionary<string, Stopwatch> _perfTimers = new Dictionary<string, Stopwatch>();

	/// <summary>
	/// The events kept, oldest first; each is its kind followed by its fields.
	/// </summary>
	public IEnumerable<string[]> Events
	{
		get { return _events; }
	}

	void Awake()
	{
		Instance = this;
		CountSession();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void CountSession()
	{
		string today = SVDateTime.Now.ToString("yyyy-MM-dd");
		int count = PlayerPrefs.GetString(kSessionDayKey) == today ? PlayerPrefs.GetInt(kSessionCountKey) : 0;
		SessionCountToday = count + 1;
		PlayerPrefs.SetString(kSessionDayKey, today);
		PlayerPrefs.SetInt(kSessionCountKey, SessionCountToday);
	}

	void Record(string kind, params object[] fields)
	{
		string[] entry = new string[fields.Length + 1];
		entry[0] = kind;
		for (int i = 0; i < fields.Length; i++)
		{
			entry[i + 1] = fields[i] == null ? string.Empty : fields[i].ToStringInvariant();
		}
		_events.Enqueue(entry);
		while (_events.Count > kMaxEvents)
		{
			_events.Dequeue();
		}
		Send(kind, fields);
	}

	/// <summary>
	/// Hands the event to the track service as the call of its kind: a count (its counter, the
	/// taxonomy, the value last when it is a number), an economy flow, a milestone, a social event, a
	/// visit; any other kind goes as a count named after it, with its fields as the taxonomy.
	/// </summary>
	static void Send(string kind, object[] fields)
	{
		Wellezo.Dravalin.Services.Track.ITrackService track = DRAVALINPackageManager.TrackService;
		if (track == null)
		{
			return;
		}
		switch (kind)
		{
		case "count":
			bool valued = fields.Length > 1 && (fields[fields.Length - 1] is int || fields[fields.Length - 1] is long);
			int? value = valued ? (int?)Convert.ToInt32(fields[fields.Length - 1]) : null;
			track.LogCount(Text(fields, 0), value, TaxonomyOf(fields, 1, valued ? fields.Length - 1 : fields.Length));
			break;
		case "economy":
			track.LogEconomy(Convert.ToInt32(fields[0]), Text(fields, 1), TaxonomyOf(fields, 3, fields.Length), currencyFlow: Text(fields, 2));
			break;
		case "milestone":
			track.LogMilestone(Text(fields, 0), Text(fields, 1));
			break;
		case "social":
			track.LogSocial(Text(fields, 0), null, TaxonomyOf(fields, 1, fields.Length));
			break;
		case "visit":
			track.LogVisit(true, TaxonomyOf(fields, 0, fields.Length));
			break;
		default:
			track.LogCount(kind, null, TaxonomyOf(fields, 0, fields.Length));
			break;
		}
	}

	static string Text(object[] fields, int index)
	{
		return index < fields.Length && fields[index] != null ? fields[index].ToStringInvariant() : null;
	}

	/// <summary>
	/// The fields from start to end (at most five) as a taxonomy: kingdom, phylum, class, family, genus.
	/// </summary>
	static Wellezo.Dravalin.Services.Track.Taxonomy TaxonomyOf(object[] fields, int start, int end)
	{
		return new Wellezo.Dravalin.Services.Track.Taxonomy(start < end ? Text(fields, start) : null, start + 1 < end ? Text(fields, start + 1) : null,
			start + 2 < end ? Text(fields, start + 2) : null, start + 3 < end ? Text(fields, start + 3) : null, start + 4 < end ? Text(fields, start + 4) : null);
	}

	/// <summary>
	/// A count in the counter's taxonomy (kingdom, phylum, class, family, genus), with the value
	/// last when the caller gives one.
	/// </summary>
	public void TrackCount(string counter, params object[] taxonomyAndValue)
	{
		object[] fields = new object[taxonomyAndValue.Length + 1];
		fields[0] = counter;
		Array.Copy(taxonomyAndValue, 0, fields, 1, taxonomyAndValue.Length);
		Record("count", fields);
	}

	/// <summary>
	/// A count given by name: context1 is the counter, context2 to context6 its taxonomy and
	/// accumulateCount the value; recorded as the positional form records it.
	/// </summary>
	public void TrackCount(string context1, string context2, string context3, string context4, string context5, string context6, int accumulateCount)
	{
		TrackCount(context1, new object[] { context2, context3, context4, context5, context6, accumulateCount });
	}

	/// <summary>
	/// An amount of a currency flowing in or out, with where it went.
	/// </summary>
	public void TrackEconomy(long amount, string currency, string flow, params object[] taxonomy)
	{
		object[] fields = new object[taxonomy.Length + 3];
		fields[0] = amount;
		fields[1] = currency;
		fields[2] = flow;
		Array.Copy(taxonomy, 0, fields, 3, taxonomy.Length);
		Record("economy", fields);
	}

	public void TrackMilestone(string milestone, string value = "")
	{
		Record("milestone", milestone, value);
	}

	/// <summary>
	/// A gifting event: its kind (a name or a request type), what happened and a detail.
	/// </summary>
	public void TrackSocialGifting(object kingdom, string phylum, object classs = null)
	{
		Record("social_gifting", kingdom, phylum, classs);
	}

	public void TrackSocial(string sEvent, string s2 = "", string s3 = "", string s4 = "")
	{
		Record("social", sEvent, s2, s3, s4);
	}

	public void TrackVisit(string source)
	{
		Record("visit", source);
	}

	public void TrackMessage(List<long> recipients, string channel, string status, string source, string sourceArgName, string sourceArgValue, string time)
	{
		Record("message", string.Join(",", recipients), channel, status, source, sourceArgName, sourceArgValue, time);
	}

	public void TrackLocalNotifStatus(LocalNotif notif, string status)
	{
		Record("local_notif", notif, status);
	}

	public void TrackSpecialInventoryGain(string itemId, int amount, string source, string detail)
	{
		Record("special_inventory_gain", itemId, amount, source, detail);
	}

	public void TrackAssociateWithDeviceId(string reason)
	{
		Record("associate_device", reason, SystemInfo.deviceUniqueIdentifier);
	}

	public void SocialHelpThanksCollected(Dictionary<string, int> drops, Friend friend)
	{
		foreach (KeyValuePair<string, int> drop in drops)
		{
			Record("social_help_thanks", friend != null ? friend.PlayerID : string.Empty, drop.Key, drop.Value);
		}
	}

	public void SocialHelpViewVisitorDialog(int requestCount)
	{
		Record("social_help_view_visitors", requestCount);
	}

	public void OnCommunityLinkUsed(string url)
	{
		Record("community_link", url);
	}

	/// <summary>
	/// Starts timing the named operation.
	/// </summary>
	public void InitTrackPerf(string name)
	{
		_perfTimers[name] = Stopwatch.StartNew();
	}

	/// <summary>
	/// Ends timing the named operation and records its milliseconds; nothing when it was not started.
	/// </summary>
	public void CompleteTrackPerf(string name)
	{
		Stopwatch timer;
		if (_perfTimers.TryGetValue(name, out timer))
		{
			_perfTimers.Remove(name);
			Record("perf", name, timer.ElapsedMilliseconds);
		}
	}
}

using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.MarketV2Model;
using UnityEngine;

/// <summary>
/// The market items of the player's alliance members (the alliance-wide boosts among them):
/// fetched when the alliance changes and every refresh interval; each item not seen before is
/// announced as a new trade.
/// </summary>
public class AllianceMarketV2Manager : MonoBehaviour
{
	/// <summary>
	/// Seconds between two fetches of the members' items.
	/// </summary>
	public float RefreshInterval = 300f;

	public static AllianceMarketV2Manager Instance { get; private set; }

	public static event Action<MarketV2EntityType, MarketV2EntityBase> NewTrade;

	/// <summary>
	/// Raised after each fetch of the members' items.
	/// </summary>
	public static event Action Refreshed;

	private readonly Dictionary<string, MarketDataModel> _items = new Dictionary<string, MarketDataModel>();

	private float _nextRefresh;

	private bool _fetching;

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		AllianceManager.CurrentAllianceChanged += OnCurrentAllianceChanged;
	}

	private void OnDisable()
	{
		AllianceManager.CurrentAllianceChanged -= OnCurrentAllianceChanged;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		if (AllianceManager.CurrentAlliance != null && Time.time >= _nextRefresh)
		{
			Refresh();
		}
	}

	private void OnCurrentAllianceChanged()
	{
		_items.Clear();
		Refresh();
	}

	/// <summary>
	/// The entities of this type among the members' items.
	/// </summary>
	public IEnumerable<T> GetEntities<T>(MarketV2EntityType type) where T : MarketV2EntityBase
	{
		foreach (MarketDataModel item in new List<MarketDataModel>(_items.Values))
		{
			if (item.GetEntityType() == type)
			{
				T entity = item.GetEntity<T>();
				if (entity != null)
				{
					yield return entity;
				}
			}
		}
	}

	/// <summary>
	/// Fetches the items of the alliance's members.
	/// </summary>
	public void Refresh()
	{
		_nextRefresh = Time.time + RefreshInterval;
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance == null || _fetching)
		{
			return;
		}
		List<string> memberIds = new List<string>(alliance.MemberRoles.Keys);
		if (memberIds.Count == 0)
		{
			return;
		}
		_fetching = true;
		MarketV2.Fetch.PlayerMarketItems(memberIds, delegate(MarketV2.CallbackArgs<FetchMultiPlayerItemsResult> args)
		{
			_fetching = false;
			if (args.Result != MarketV2.Result.Success || args.ResponseContainer == null || args.ResponseContainer.Data == null)
			{
				return;
			}
			AddItems(args.ResponseContainer.Data.AllItems);
			if (Refreshed != null)
			{
				Refreshed();
			}
		});
	}

	/// <summary>
	/// Keeps the items; those not seen before are announced.
	/// </summary>
	public void AddItems(IEnumerable<MarketDataModel> items)
	{
		foreach (MarketDataModel item in items)
		{
			if (item == null || item.MarketId == null)
			{
				continue;
			}
			bool isNew = !_items.ContainsKey(item.MarketId);
			_items[item.MarketId] = item;
			if (isNew && NewTrade != null)
			{
				MarketV2EntityBase entity = item.GetEntity<MarketV2EntityBase>();
				if (entity != null)
				{
					NewTrade(item.GetEntityType(), entity);
				}
			}
		}
	}
}

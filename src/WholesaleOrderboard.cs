using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wholesaler: a timed board whose orders are sold as a set. Friends can fill its orders for
/// the player, and completing the set earns a share of the orders' xp as a bonus.
/// </summary>
public class WholesaleOrderboard : TimedOrderboard
{
	private const string HAS_SEEN_INTRO_KEY = "hasSeenIntro";

	private bool _hasSeenIntro;

	public WholesaleOrderboard(ProtoOrderboard data) : base(data)
	{
	}

	/// <summary>
	/// A friend's help fills the order: its rewards wait for the player, no item is taken. False
	/// when the order can't be filled.
	/// </summary>
	public bool MarkOrderFulfilled(int orderIndex)
	{
		return FillOrder(orderIndex);
	}

	/// <summary>
	/// The board's success bonus ratio of the xp of the current orders, rounded.
	/// </summary>
	public int GetBonusXpAmount()
	{
		int xp = 0;
		List<Order> orders = GetCurrentOrders();
		for (int i = 0; i < orders.Count; i++)
		{
			xp += orders[i].XpAmt;
		}
		return Mathf.RoundToInt(xp * _data.successBonusXPRatio);
	}

	public bool HasSeenIntro()
	{
		return _hasSeenIntro;
	}

	public void MarkIntroSeen()
	{
		_hasSeenIntro = true;
		SVGameManager.RequestSaveUserBlob();
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = base.GetBlobDataToSave();
		blob.Add(HAS_SEEN_INTRO_KEY, _hasSeenIntro);
		return blob;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
		_hasSeenIntro = membersAndValues.GetOrDefault<bool>(HAS_SEEN_INTRO_KEY, false);
	}
}

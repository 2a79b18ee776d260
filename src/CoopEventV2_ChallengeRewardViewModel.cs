/*
 * Backs the challenge reward popup. Setup initializes it from an event context with no parent and
 * stores an optional callback. The getters describe the current challenge's reward loot table, and
 * OnButtonClick runs the callback when one was given.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Text;

[Unbindable]
public class CoopEventV2_ChallengeRewardViewModel : ViewModelBase
{
	protected CoopEventV2Manager.EventContext _eventContext;
	protected System.Action _callback;

	public void Setup(CoopEventV2Manager.EventContext _eventContext, System.Action callback = null)
	{
		// Setup must run before any reward getter is useful, because Initialize leaves
		// _eventContext null unless it receives a single EventContext.
		Initialize(null, _eventContext);
		_callback = callback;
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models.Length != 1 || !(models[0] is CoopEventV2Manager.EventContext))
		{
			LogError("Wrong argument types");
			return;
		}
		_eventContext = models[0] as CoopEventV2Manager.EventContext;
	}

	public string rewardName
	{
		get 
		{ 
			if(_eventContext == null || _eventContext.CurrentChallengeData == null) {
				return string.Empty;
			}

			ProtoLootTable table = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_eventContext.CurrentChallengeData.rewardsLootTableId);
			if (table == null) {
				return string.Empty;
			}
			// Builds one "key(amount);" piece per loot entry in dictionary enumeration order, so
			// {coins:100, xp:5} gives "coins(100);xp(5);". The table lookup above only gates this,
			// returning empty when the table id is unknown.
			Dictionary<string, int> resources = LootTableManager.Instance.PeekDoobers(_eventContext.CurrentChallengeData.rewardsLootTableId);
			StringBuilder builder = new StringBuilder();
			foreach(KeyValuePair<string, int> item in resources) 
			{
				builder.Append(item.Key);
				builder.Append("(");
				builder.Append(item.Value);
				builder.Append(");");
			}

			return builder.ToString();
		}
	}

	public string rewardImage
	{
		get 
		{ 
			if(_eventContext != null && _eventContext.CurrentChallengeData != null) {
				IProtoLootTable table = PelneVexDatabase.GetDataByTypeAndId<IProtoLootTable>(_eventContext.CurrentChallengeData.rewardsLootTableId);
				if (table != null) {
					return table.icon;
				}
			}
			return string.Empty;
		}
	}

	public string challengeName
	{
		get 
		{
			if(_eventContext != null && _eventContext.CurrentChallengeData != null) {
				// Shows the raw challenge id, not a localized name.
				return _eventContext.CurrentChallengeData.challengeId;
			}
			return string.Empty;
		}
	}

	private void OnButtonClick()
	{
		if(_callback != null)
			_callback();
	}
}

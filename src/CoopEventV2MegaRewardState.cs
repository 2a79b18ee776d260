/*
 * Runs the co-op event's final reward step. On entering, whether fresh or restored from a save, it
 * opens the reward dialog named by the event's ProtoCoopEventV2 and hands the dialog a callback
 * that fires EndEvent. If there is no co-op proto, no dialog or no view model, EndEvent fires at
 * once. On leaving, it spawns the mega-reward loot at the screen centre, records what was granted
 * in stats, and asks for a save.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CoopEventV2MegaRewardState : EventV2State<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public CoopEventV2MegaRewardState()
	{
	}

	/// <summary>
	/// Both flags are constant true: while in this state the event counts as active for the player
	/// and for everyone.
	/// </summary>
	public override bool IsActiveForMeState
	{
		get
		{
			return true;
		}
	}

	public override bool IsActiveForAllState
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// A state restored from the save reopens the dialog, so the reward can still be claimed after
	/// a reload.
	/// </summary>
	protected override void DoEnteringFromStorage()
	{
		this.Log("DoEnteringFromStorage()");
		this.OpenRewardDialog();
	}

	protected override void DoEntering()
	{
		this.Log("DoEntering()");
		this.OpenRewardDialog();
	}

	protected override void DoExiting()
	{
		this.Log("DoExiting()");
		// The loot is granted only when the state is left, which the shown code reaches through
		// EndEvent. Nothing is granted if the proto is not a co-op proto or the loot table id does
		// not resolve.
		if (this._context != null && this._context.ProtoEventV2 is ProtoCoopEventV2)
		{
			ProtoLootTable lootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>((this._context.ProtoEventV2 as ProtoCoopEventV2).megaRewardLootTableId);
			if (lootTable != null && LootTableManager.Instance != null)
			{
				LootArgs lootArgs = new LootArgs(lootTable.id);
				// Viewport (0.5, 0.5) is the screen centre, and z = 10 places the doobers 10 units
				// in front of the main camera. The returned dictionary holds the spawned rewards
				// that are tracked below.
				Dictionary<string, int> rewards = LootTableManager.Instance.SpawnDoobersAt(lootArgs, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f)), 0f, null, false, null);
				this.TrackExitingStats(rewards);
				// The save is requested after spawning, so the granted rewards reach the user
				// blob.
				SVGameManager.RequestSaveUserBlob();
			}
		}
	}

	protected void OpenRewardDialog()
	{
		if (this._context != null && this._context.ProtoEventV2 is ProtoCoopEventV2)
		{
			string rewardDialog = (this._context.ProtoEventV2 as ProtoCoopEventV2).RewardDialog;
			GameObject dialogObject = SVUIManager.Instance.OpenDialogByName(rewardDialog);
			CoopEventV2_MegaRewardViewModel rewardViewModel = (dialogObject != null) ? dialogObject.GetComponent<CoopEventV2_MegaRewardViewModel>() : null;
			if (rewardViewModel != null)
			{
				// The machine leaves this state only when the view model invokes this callback.
				rewardViewModel.Setup(this._context, delegate
				{
					this._machine.Trigger(CoopEventV2Manager.Trigger.EndEvent);
				});
			}
			else
			{
				this._machine.Trigger(CoopEventV2Manager.Trigger.EndEvent);
			}
		}
		else
		{
			// Without a co-op proto there is no dialog to show, so EndEvent fires immediately and
			// the machine does not stay in this state.
			this._machine.Trigger(CoopEventV2Manager.Trigger.EndEvent);
		}
	}

	private void TrackExitingStats(Dictionary<string, int> rewards)
	{
		if (this._context != null)
		{
			// Rewards are flattened in enumeration order, for example {"coins":50,"gems":2}
			// becomes "coins(50);gems(2);". An empty dictionary gives "".
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, int> keyValuePair in rewards)
			{
				stringBuilder.Append(keyValuePair.Key);
				stringBuilder.Append("(");
				stringBuilder.Append(keyValuePair.Value);
				stringBuilder.Append(");");
			}
			StatManager.Instance.TrackMilestone(this._context.ID + "_reward_redeemed", stringBuilder.ToString());
			StatManager.Instance.TrackCount("game_stats", "num_event_finalreward", this._context.ID, stringBuilder.ToString(), 1);
		}
	}
}

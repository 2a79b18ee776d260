/*
 * Shows the end-of-challenge dialog, and on exit grants the reward for a completed challenge.
 * Entering, fresh or from storage, queues the configured reward dialog if the current challenge is
 * completed, or the lost dialog if not. Once that dialog finishes, or straight away when its asset
 * fails to load, it fires EndSharedGoal, which the manager maps to the cooldown state. On exit, a
 * completed challenge spawns its loot table rewards at the screen centre and records them as a
 * milestone. A user blob save is then requested.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CoopEventV2ChallengeRewardState : EventV2State<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public override bool IsActiveForMeState
	{
		get
		{
			return true; //hub is always on so that the machine stays active
		}
	}

	public override bool IsActiveForAllState
	{
		get
		{
			return true; //hub is always on so that the machine stays always active
		}
	}

	protected override void DoEnteringFromStorage()
	{
		Log("DoEnteringFromStorage()");
		CheckChallengeCompletion();
	}

	protected override void DoEntering()
	{
		Log("DoEntering()");
		CheckChallengeCompletion();
	}

	protected override void DoExiting()
	{
		Log("DoExiting()");

		// Completion is checked again on exit, so the loot is spawned only if the challenge is
		// still completed when the state is left.
		if (_context != null && _context.CurrentChallenge != null && _context.CurrentChallenge.isCompleted())
		{
			var args = new LootArgs(_context.CurrentChallengeData.rewardsLootTableId);
			// Viewport point (0.5, 0.5, 10) is the centre of the main camera's view, 10 units in
			// front of it, where the rewards appear.
			Dictionary<string,int> rewards = LootTableManager.Instance.SpawnDoobersAt(args, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10)));

			TrackExitingStats(rewards);
		}

		SVGameManager.RequestSaveUserBlob();
	}

	private void CheckChallengeCompletion()
	{
		// If the context is missing or its proto is not a coop proto, no dialog is queued and no
		// trigger fires, so the machine stays here until another trigger such as Reset arrives.
		if (_context != null && _context.ProtoEventV2 is ProtoCoopEventV2)
		{
			if (_context.CurrentChallenge != null && _context.CurrentChallenge.isCompleted())
			{
				string challengeRewardDialog = (_context.ProtoEventV2 as ProtoCoopEventV2).ChallengeRewardDialog;
				SVDialog dialog = SVAssetManager.Load<SVDialog>(challengeRewardDialog);

				if (dialog != null)
				{
					SVUIManager.Instance.QueueDialog(dialog, (go, data) =>
					{
						var viewModel = go != null ? go.GetComponent<CoopEventV2_ChallengeRewardViewModel>() : null;
						if (viewModel != null)
						{
							// The transition is handed to the view model's callback, so the
							// machine waits for the reward view to finish; a dialog without the
							// view model ends the state at once.
							viewModel.Setup(_context, () => EndRewardState()); 
						}
						else
						{
							EndRewardState();
						}
					}, null);
				}
				else
				{
					EndRewardState();
				}
			}
			else
			{
				string challengeLostDialog = (_context.ProtoEventV2 as ProtoCoopEventV2).ChallengeLostDialog;
				SVDialog dialog = SVAssetManager.Load<SVDialog>(challengeLostDialog);
				
				if (dialog != null)
				{
					SVUIManager.Instance.QueueDialog(dialog, (arg1, arg2) =>
					{
						EndRewardState();
					}, null);
				}
				else
				{
					EndRewardState();
				}

			}
		}
	}

	private void EndRewardState()
	{
		_machine.Trigger(CoopEventV2Manager.Trigger.EndSharedGoal);
	}

	private void TrackExitingStats(Dictionary<string,int> rewards)
	{
		if (_context == null)
		{
			return;
		}
		var challenge = _context.CurrentChallenge;
		if (challenge == null)
			return;

		var s = new StringBuilder();
		// Builds one "key(value);" entry per reward in the dictionary's enumeration order, for
		// example gold 5 and gem 2 give "gold(5);gem(2);".
		foreach (var item in rewards)
		{
			s.Append(item.Key);
			s.Append("(");
			s.Append(item.Value);
			s.Append(");");
		}

		StatManager.Instance.TrackMilestone(
			challenge.id + "_reward_redeemed",
			s.ToString());
	}

}

/*
 * Shows a prize box's rewards in up to three tiers (bronze, silver and gold), each revealed after
 * its own delay. Setup hides the tap-to-open and amount labels. OnStartReveal then starts one
 * RevealPrizes coroutine per tier that has a container and a matching box. Each coroutine takes
 * its own consecutive slice of the shared _allPrizes list. It spawns reward cells from that tier's
 * box toward slots ordered left to right, and adds every cell to the shared _rewardControllers
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrizeBoxV2Connect4Dialog : PrizeBoxV2BaseDialog
{
	public float RewardGroupDelay;

	public GameObject BronzeRewardGroup;
	public int BronzeRewardAmount;

	public GameObject SilverRewardGroup;
	public int SilverRewardAmount;

	public GameObject GoldRewardGroup;
	public int GoldRewardAmount;

	public override void Setup(PrizeBoxV2Info prizeBox, System.Action onDialogClose)
	{
		base.Setup (prizeBox, onDialogClose);

		if (LabelTapToOpen != null)
		{
			LabelTapToOpen.SetActive(false);
		}

		if (LabelAmount != null)
		{
			LabelAmount.gameObject.SetActive(false);
		}
	}

	public override void OnStartReveal()
	{
		base.OnStartReveal ();

		if (LabelTapToOpen != null)
		{
			LabelTapToOpen.SetActive(false);
		}

		if (_allPrizes.Count > 0)
		{
			if (BronzeRewardGroup != null && _prizeBoxes.Length > 0)
			{
				// The tiers share one flat prize list, so each tier's start index is the sum of
				// the amounts before it. With amounts 2, 3 and 4, bronze takes indices 0–1, silver
				// 2–4 and gold 5–8. Silver waits one RewardGroupDelay and gold waits two. A tier
				// is skipped when its group is unassigned or when there are fewer boxes than its
				// position.
				StartCoroutine(RevealPrizes(0.0f, _prizeBoxes[0], BronzeRewardGroup, 0, BronzeRewardAmount));
			}

			if (SilverRewardGroup != null && _prizeBoxes.Length > 1)
			{
				StartCoroutine(RevealPrizes(this.RewardGroupDelay, _prizeBoxes[1], SilverRewardGroup, BronzeRewardAmount, SilverRewardAmount));
			}

			if (GoldRewardGroup != null && _prizeBoxes.Length > 2)
			{
				StartCoroutine(RevealPrizes(this.RewardGroupDelay + this.RewardGroupDelay, _prizeBoxes[2], GoldRewardGroup, BronzeRewardAmount + SilverRewardAmount, GoldRewardAmount));
			}
		}
	}

	/// <summary>
	/// Does nothing, not even the wait, if either object is missing. numPrizes sets both how many
	/// slots are read and how many cells are spawned. Slots come from the container's children
	/// numbered 1 through numPrizes.
	/// </summary>
	public IEnumerator RevealPrizes(float waitTime, GameObject spawnFrom, GameObject rewardContainer, int startPrizeIndex, int numPrizes)
	{
		if (spawnFrom != null && rewardContainer != null)
		{
			yield return new WaitForSeconds(waitTime);

			rewardContainer.SetActive(true);

			int which = 0;
			List<Vector3> spots = new List<Vector3>(0);

			for (which = 0; which < numPrizes; which++)
			{
				GameObject childSpot = UIHelper.GetChildByNumber(rewardContainer, which + 1);

				Vector3 childPos = Vector3.zero;
				if (childSpot != null)
				{
					// World positions are collected here because the cells are parented under
					// spawnFrom, not under the container. They are converted into each cell's
					// local space when it is set up.
					childPos = childSpot.transform.position;
				}

				spots.Add(childPos);
			}

			// Sorting by x makes prize order fill slots from left to right, whatever the child
			// numbering is. A missing slot child adds Vector3.zero, which is sorted along with the
			// others.
			spots.Sort((a, b) => a.x.CompareTo(b.x));

			which = 0;
			for (int prizeIndex = startPrizeIndex; prizeIndex < startPrizeIndex + numPrizes; prizeIndex++)
			{
				// Stops early when the shared list has fewer prizes than this tier's slice asks
				// for, so a short list leaves later slots empty.
				if (_allPrizes.Count <= prizeIndex)
				{
					break;
				}
				
				KeyValuePair<string, int> prize = _allPrizes[prizeIndex];
				GameObject rewardObject = (GameObject)GameObject.Instantiate(RewardCellPrefab);
				rewardObject.transform.parent = spawnFrom.transform;
				rewardObject.transform.localPosition = Vector3.zero;
				rewardObject.transform.localScale = Vector3.one;

				FarmSceneCollectReward reward = rewardObject.GetComponent<FarmSceneCollectReward>();
				
				int rewardAmount = prize.Value;
				
				// The fourth argument grows by 0.2 for each cell in this tier (0, 0.2, 0.4, …),
				// restarting at zero for every tier.
				reward.Setup(prize.Key, rewardAmount, rewardObject.transform.InverseTransformPoint(spots[which]), which * 0.2f);
				_rewardControllers.Add(reward);
				
				// When we're all done, notify that we can move on to a new box
				PrizeBoxV2 pb = spawnFrom.GetComponent<PrizeBoxV2>();
				// Only the tier's first cell hooks the box. The click effect plays once, and
				// OnDoneRevealing fires when that first cell reports it is ready to collect.
				if (pb != null && prizeIndex == startPrizeIndex)
				{
					pb.PlayClickEffect();

					// The variable is declared before the lambda is assigned so the lambda can
					// refer to itself and unsubscribe after its first call.
					System.Action onReadyToCollect = null;
					onReadyToCollect = () =>
					{
						pb.OnDoneRevealing();
						reward.OnReadyToCollect -= onReadyToCollect;
					};
					reward.OnReadyToCollect += onReadyToCollect;
				}

				which++;
			}
		}
	}
}

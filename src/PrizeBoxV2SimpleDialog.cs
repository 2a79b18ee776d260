/*
 * Shows a prize box's rewards in a single layout that is picked by how many prizes there are.
 * Setup fills the amount label from the box's stack count and shows the tap-to-open label.
 * OnStartReveal hides the amount and activates the layout child that matches the prize count,
 * capped at 20. It then spawns one reward cell per prize at that layout's slots, sorted left to
 * right, and adds each cell to the shared _rewardControllers list.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PrizeBoxV2SimpleDialog : PrizeBoxV2BaseDialog
{
	public override void Setup(PrizeBoxV2Info prizeBox, System.Action onDialogClose)
	{
		base.Setup (prizeBox, onDialogClose);

		if (LabelAmount != null)
		{
			LabelAmount.text = ZLoc.T2("Dialogs", "PrizeBox_Amount", new object[] { "amount", WellezoConvert.ToStringInvariant(prizeBox.StackCount ) } );
		}

		LabelTapToOpen.SetActive(true);
	}

	public override void OnStartReveal()
	{
		base.OnStartReveal ();

		if (LabelAmount != null)
		{
			LabelAmount.gameObject.SetActive(false);
		}
		
		if (RewardContainer != null)
		{
			if (_allPrizes.Count > 0)
			{
                int prizeBoxCapacity = 20;
				// With 25 prizes, maxQuantity is 20: the layout for 20 is used and only the first
				// 20 prizes get cells. With 3 prizes, the layout for 3 is used.
				int maxQuantity = Mathf.Min(_allPrizes.Count, prizeBoxCapacity);
				
				GameObject child = UIHelper.GetChildByNumber(RewardContainer, maxQuantity);
				if (child != null)
				{
					child.SetActive(true);

					int which = 0;
					List<Vector3> spots = new List<Vector3>(0);

					for (which = 0; which < _allPrizes.Count && which < maxQuantity; which++)
					{
						GameObject childSpot = UIHelper.GetChildByNumber(child, which + 1);

						Vector3 childPos = Vector3.zero;
						if (childSpot != null)
						{
							// Local positions are used here because the cells below are parented
							// under this same layout child.
							childPos = childSpot.transform.localPosition;
						}

						spots.Add(childPos);
					}

					// Sorting by x lets prizes fill the slots from left to right. A missing slot
					// falls back to Vector3.zero and is sorted with the rest.
					spots.Sort((a, b) => a.x.CompareTo(b.x));

					which = 0;
					foreach (KeyValuePair<string, int> prize in _allPrizes)
					{
						GameObject rewardObject = (GameObject)GameObject.Instantiate(RewardCellPrefab);
						rewardObject.transform.parent = child.transform;
						rewardObject.transform.localPosition = Vector3.zero;
						rewardObject.transform.localScale = Vector3.one;

						FarmSceneCollectReward reward = rewardObject.GetComponent<FarmSceneCollectReward>();

						int rewardAmount = prize.Value;

						reward.Setup(prize.Key, rewardAmount, spots[which], which * 0.2f);
						_rewardControllers.Add(reward);
						which++;

						// This cap matches the number of slots read above, so spots[which] stays
						// in range.
						if (which >= maxQuantity)
							break;
					}
				}
			}
		}
	}
}

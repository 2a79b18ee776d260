/*
 * For each lighthouse offer, by its position, turns on a can-sell flag when the offer's check
 * passes, or else a sold flag when its state is "complete". CheckAndUpdateVisual first clears
 * every flag, so with no manager, an unfinished first FTUE or a closed lighthouse merchant, all
 * flags stay off.
 */
using UnityEngine;
using System.Collections.Generic;

public class LighthouseOBUpdateVisual : MerchantUpdateVisual
{
	private MerchantManager _mm;
	private string id = "Lighthouse_01";
	public List<GameObject> soldFlags = new List<GameObject>(0);

	protected override void Start()
	{
		_mm = MerchantManager.Instance;
		base.Start();
	}

	public override void CheckAndUpdateVisual()
	{
		if (IsEnabled)
		{
			if (_mm == null)
			{
				return;
			}
			foreach (GameObject canSellFlag in canSellFlags)
			{
				canSellFlag.SetActive(false);
			}
			foreach (GameObject soldFlag in soldFlags)
			{
				soldFlag.SetActive(false);
			}
			if (!LighthouseMerchantBehavior.isFirstFtueFinished() || (LighthouseMerchantBehavior.Instance != null && !LighthouseMerchantBehavior.Instance.IsLighthouseMerchantOpen()))
			{
				return;
			}
			List<MerchantOffer> lighthouseOffers = _mm.GetLighthouseOffers(id);
			if (lighthouseOffers != null)
			{
				for (int i = 0; i < lighthouseOffers.Count; i++)
				{
					MerchantOffer merchantOffer = lighthouseOffers[i];
					if (merchantOffer.check())
					{
						ChangeFlagState(i, state: true);
					}
					else if (merchantOffer.state == "complete")
					{
						ChangeSoldFlagState(i, state: true);
					}
				}
			}
		}
	}

	protected void ChangeSoldFlagState(int index, bool state)
	{
		// An index past the end of soldFlags is ignored.
		if (soldFlags.Count > index)
		{
			soldFlags[index].SetActive(state);
		}
	}
}

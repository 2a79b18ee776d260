/*
 * Holds the boost list shown for a reward. When none of the given boosts is eligible for sale, the
 * first sale-eligible active boost is put at the front of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostRewardListViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected ProtoBoost[] _boosts;

	public override void Initialize(ViewModelBase parent, params System.Object[] models)
	{
		base.Initialize(parent, models);
		
		// Any other argument shape leaves the list unset and raises no property change.
		if(models.Length == REQUIRED_ARGUMENT_COUNT && models[0] is ProtoBoost[])
		{
			_boosts = models[0] as ProtoBoost[];

			string boostWithAmount = string.Empty;
			foreach(var i in _boosts)
			{
				if(ItemManager.Instance.IsItemEligibleForSale(i))
				{
					boostWithAmount = i.id;
				}
			}

			// boostWithAmount stays empty only when no given boost passed the sale-eligibility
			// check.
			if(boostWithAmount == string.Empty)
			{
				foreach(Boost activeBoost in BoostManager.Instance.ActiveBoosts)
				{
					if(ItemManager.Instance.IsItemEligibleForSale(activeBoost.Data))
					{
						List<ProtoBoost> boosts = new List<ProtoBoost>(_boosts);
						boosts.Insert(0, activeBoost.Data);
						_boosts = boosts.ToArray();
						break;
					}
				}
			}

			NotifyAllPropertiesChanged();
		}
	}

	public ProtoBoost[] getBoosts{
		get{
			return _boosts;
		}
	}

}

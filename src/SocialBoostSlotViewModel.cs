using UnityEngine;
using Legacy.Wellezo.Dravalin.MarketV2Entity;

public class SocialBoostSlotViewModel : DynamicBoostConfigViewModel
{
	/// <summary>
	/// The model for this object
	/// </summary>
	protected SocialBoostSlotModel _socialBoostModel = null;

	/// <summary>
	/// Initialize and return known data in the models list
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// only operate if I has right types passed in!
		if (models.Length < 1 || !(models[0] is SocialBoostSlotModel) || models[0] == null)
		{
			return;
		}

		_socialBoostModel = models[0] as SocialBoostSlotModel;
		// The slot model is swapped for its boost config (or null when there is no active boost)
		// before the base initializes, because the base class reads models[0] as the config.
		models[0] = (_socialBoostModel.HasBoost) ? DynamicBoostManager.Instance.GetConfigFromItem(_socialBoostModel.MarketItem.BoostId)
												 : null;

		// Setup a scheduler that waits until no longer "new" and then notifies
		// the property is changed.
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(SocialBoostSlotModel.NEW_DURATION * 1000 + 1, delegate()
		{
			NotifyPropertyChanged("IsNew");
		});

		// allow base to do init.
		base.Initialize(parent, models);
	}


	#region Properties

	// IS NEW
	public bool IsNew { get { return (_socialBoostModel != null) && _socialBoostModel.IsNew; } }

	// HAS BOOST
	public bool HasBoost { get { return (_socialBoostModel != null) && _socialBoostModel.HasBoost; } }

	// FRIEND OBJECT
	public Friend Friend
	{
		get
		{
			string id = FriendId;

			if (id.IsNullOrEmpty())
				return null;

			// The local player is not in the friend lookup, so it has a separate friend object.
			if (id == (SVGameManager.PlayerID.ToString()))
				return SocialManager.Instance.PlayerAsFriend;

			return SocialManager.Instance.GetFriendByPID(id, false);
		}
	}

	// FRIEND ID
	public string FriendId { get { return (HasBoost) ? _socialBoostModel.MarketItem.ActivatorId : null; } }

	// TIME TO DISPLAY
	[Observe(ObserveFrequency.Second)]
	public float TimeLeftRatio
	{
		get
		{
			if (_socialBoostModel != null && _boostConfig != null)
			{
				float duration = _boostConfig.Data.duration;
				// Ratio of remaining to full duration; for example, 30 seconds left of a 120
				// second boost gives 0.25.
				return (TimeLeft / duration);
			}

			return 0;
		}
	}

	// Seconds till time out
	[Observe(ObserveFrequency.Second)]
	public float TimeLeft
	{
		get
		{
			return (_socialBoostModel != null) ? _socialBoostModel.TimeLeft : 0;
		}
	}

	#endregion

	/// <summary>
	/// Button Callback
	/// </summary>
	public void OnClick()
	{
		if (_boostConfig == null)
			return;

		// play sound per rarity
		switch (_boostConfig.Data.rarity)
		{
			case ProtoBoostConfig.Rarity.RARE:
			{
				TormeVexNotifications.RaiseSound("sndTapActiveScrollRare", null);
				break;
			}
			case ProtoBoostConfig.Rarity.ULTRA_RARE:
			{
				TormeVexNotifications.RaiseSound("sndTapActiveScrollEpic", null);
				break;
			}
			default:
			{
				TormeVexNotifications.RaiseSound("sndTapActiveScrollCommon", null);
				break;
			}
		}
	}
}

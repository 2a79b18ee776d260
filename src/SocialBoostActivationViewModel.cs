/*
 * Drives the dialog for one boost the player owns, offering to activate it for the alliance or
 * sell it for soft currency. ActivateBoost asks for confirmation when the config already has an
 * active boost. ActivateBoostInternal then locks the dialog, sends the boost through
 * SocialBoostManager, and maps the asynchronous result to a toaster or error dialog before
 * closing. SellBoost confirms, then removes one item and adds the sell price. Extra activation
 * costs come only from the first entry of the config's cost list.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SocialBoostActivationViewModel : DynamicBoostConfigViewModel
{
	public SocialBoostActivationViewModel() { }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the new-item alert for this boost when the dialog goes away, using the id built
		// by the base class.
		SVAlertManager.RemoveAlertById(ItemAlertID);
	}

	/// <summary>
	/// True while the alliance send is in flight; bound views are notified on each change.
	/// </summary>
	public bool IsActivating { get; private set; }

	public bool HasExtraCost
	{
		get
		{
			// Only the first additionalActivationCosts entry counts, and it needs a non-empty key
			// and a positive amount; a first entry with amount 0 means no extra cost.
			return (_boostConfig != null &&
				_boostConfig.Data.additionalActivationCosts != null &&
				_boostConfig.Data.additionalActivationCosts.Length > 0 &&
				!_boostConfig.Data.additionalActivationCosts[0].Key.IsNullOrEmpty() &&
				_boostConfig.Data.additionalActivationCosts[0].Value > 0
			);
		}
	}

	public bool CanAffordExtra
	{
		// With no extra cost the boost is always affordable; otherwise the player's count of the
		// cost item must reach ExtraCostAmount.
		get { return (!HasExtraCost || InventoryHelper.Currency.GetCount(ExtraCostItem) >= ExtraCostAmount); }
	}

	public string ExtraCostItem
	{
		get { return (HasExtraCost ? _boostConfig.Data.additionalActivationCosts[0].Key : string.Empty); }
	}

	public int ExtraCostAmount
	{
		get { return (HasExtraCost ? _boostConfig.Data.additionalActivationCosts[0].Value : 0); }
	}

	public bool IsAtSelfLimit
	{
		// True while the feature clock has not yet passed the manager's limit reset timestamp.
		get { return SocialBoostManager.FeatureTime <= SocialBoostManager.Instance.LimitResetTimestamp; }
	}

	[Observe(ObserveFrequency.Second)]
	public int SecondsUntilLimitReset
	{
		// Re-read every second so a countdown stays current; the result is truncated to int.
		get { return (int)SVTime.SecondsUntilWithFeatureOffset("socialBoosts", SocialBoostManager.Instance.LimitResetTimestamp); }
	}

	public int SellPrice
	{
		get { return _boostItem != null ? _boostItem.sellPrice : 0; }
	}

	public const string CONFIRM_DUPLICATE_TITLE = "SocialBoost_Duplicate_Title";
	public const string CONFIRM_DUPLICATE_BODY = "SocialBoost_Duplicate_Body";
	/// <summary>
	/// These button labels are also reused by the sell confirmation.
	/// </summary>
	public const string CONFIRM_DUPLICATE_YES = "Yes";
	public const string CONFIRM_DUPLICATE_NO = "No";

	public void ActivateBoost()
	{
		// The use is tracked before any confirmation, so a cancelled duplicate prompt still
		// counts.
		StatManager.Instance.TrackCount("game_actions",
			"social_boosts",
			"use_boost",
			Config.Data.rarity.ToString(),
			Config.Data.template,
			Config.Data.id,
			1);
		// An already active boost from this config opens a yes/no prompt; only the first button
		// goes on to activation.
		if (_boostConfig.ActiveBoost != null)
		{
			SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(CONFIRM_DUPLICATE_TITLE,
				CONFIRM_DUPLICATE_BODY, 
				new string[] {CONFIRM_DUPLICATE_YES, CONFIRM_DUPLICATE_NO});
			mfd.SetButtonCallbacks(new System.Action [] {
				()=>	{
					if (mfd != null)
					{
						mfd.Close();
					}
					ActivateBoostInternal();
				},
				()=>	{
					if (mfd != null)
					{
						mfd.Close();
					}
				}
			});
		}
		else
		{
			ActivateBoostInternal();
		}
	}

	void ActivateBoostInternal()
	{
		// Tapping outside is disabled so the dialog stays open while the request runs; the dialog
		// is captured here so the callback can close it.
		SVDialog dialog = GetComponent<SVDialog>();
		SVUIManager.SetTapOutside(dialog, false);
		IsActivating = true;
		NotifyPropertyChanged("IsActivating");
		
			SocialBoostManager.Instance.SendBoostToAlliance(_boostItem.id, (SocialBoostManager.ActivationResult result) =>
				{
					switch (result)
					{
						case SocialBoostManager.ActivationResult.Success:
							StatManager.Instance.TrackCount(
								"game_actions",
								"farm_co-op",
								"social_boost",
								"use_boost",
								AllianceManager.CurrentAlliance.Id,
								1
							);
							// Only for these two templates, a warning toaster appears when the
							// weekly challenge event is in its reward or tournament reward state.
							if (_boostConfig.Data.template == "WRR_Add_Bonus_Doober" ||
								_boostConfig.Data.template == "WRR_Crafting_Bonus")
							{
								//check to see if we are in WRR reward or WRR tournament reward cycle
								EventV2StateBase eventState = WeeklyChallengeEventV2Manager.GetCurrentContext().manager.GetState();
								if (eventState is WeeklyChallengeEventV2RewardState ||
									eventState is WeeklyChallengeEventV2TournamentRewardState)
								{
									ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "SocialBoost_WRRWarning"), 2.0f);
								}
							}
							break;
						// Offline and ServerError share the same error dialog.
						case SocialBoostManager.ActivationResult.Offline:
						case SocialBoostManager.ActivationResult.ServerError:
							SVGenericMultifunctionDialog serverMfd = SVGenericMultifunctionDialog.OpenLocalized("SocialBoosts_ServerError_Title", "SocialBoosts_ServerError_Description", new string[] { "Okay" });
							serverMfd.DismissOnAnyButton = true;
							serverMfd.DismissOnFocusOutside = true;
							break;
						case SocialBoostManager.ActivationResult.TooManyActive:
							ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "SocialBoosts_SlotsFullFlyup"), 3.0f);
							break;
						case SocialBoostManager.ActivationResult.HitSinglePlayerLimit:
							SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalized("SocialBoosts_CooldownError_Title", "SocialBoosts_CooldownError_Description", new string[] { "Okay" });
							mfd.DismissOnAnyButton = true;
							mfd.DismissOnFocusOutside = true;
							break;
						case SocialBoostManager.ActivationResult.TimeMismatch:
							SVGenericMultifunctionDialog timeMfd = SVGenericMultifunctionDialog.OpenLocalized("SocialBoosts_TimeError_Title", "SocialBoosts_TimeError_Description", new string[] { "Okay" });
							timeMfd.DismissOnAnyButton = true;
							timeMfd.DismissOnFocusOutside = true;
							break;
					}
					// Reached for every result, including results without a case, so the busy flag
					// clears and the dialog closes whatever the outcome.
					IsActivating = false;
					if (dialog != null)
					{
						dialog.CloseDialog();
					}
				}
			);
	}

	public void SellBoost()
	{
		// Without a resolved item there is nothing to sell, so neither tracking nor the prompt
		// happens.
		if (_boostItem == null)
		{
			return;
		}
		StatManager.Instance.TrackCount("game_actions",
			"social_boosts",
			"sell_boost",
			Config.Data.rarity.ToString(),
			Config.Data.template,
			Config.Data.id,
			1);

		// The price placeholder in the localized body is filled from SellPrice.
		SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("SocialBoosts_SellConfirm_Title", "SocialBoosts_SellConfirm_Description", new Dictionary<string, object>() { { "price", SellPrice } }, new string[] { CONFIRM_DUPLICATE_YES, CONFIRM_DUPLICATE_NO });
		mfd.DismissOnAnyButton = true;
		mfd.DismissOnFocusOutside = true;
		mfd.SetButtonCallbacks(new System.Action[]{
				()=>{
					// On yes, one item is removed and SellPrice soft currency is added, with
					// doobers sprayed from the prompt's position; the second callback does nothing
					// and the prompt dismisses itself.
					InventoryHelper.Currency.Remove(_boostItem.id, 1, "Sell Boost");
					InventoryHelper.Currency.Add(GameProtoDatabase.GetSoftCostCurrencyName(), SellPrice, "Sell Boost");
					SVUIManager.Instance.SprayUIDoobersForResource(GameProtoDatabase.GetSoftCostCurrencyName(), SellPrice, 0,
					                                               mfd.gameObject.transform.position);
					SVDialog dialog = this.GetComponent<SVDialog>();
					if (dialog != null)
					{
						dialog.CloseDialog();
					}
				},
				()=>{}
			});
	}
}

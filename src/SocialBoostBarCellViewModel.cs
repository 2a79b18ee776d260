/*
 * Defines the model for one boost bar cell and the view model for that cell. The model stamps its
 * creation time and reports itself as new for under two seconds. The view model accepts only that
 * model type. Its add button opens the community dialog on the boost tab.
 */
using System.Collections.Generic;

public class SocialBoostBarCellModel : SocialBoostSlotModel
{
	public long creationTime;

	public SocialBoostBarCellModel()
		: base()
	{
		creationTime = SVTime.CurrentUnix();
	}

	public SocialBoostBarCellModel(Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityBoost item)
		: base(item)
	{
		creationTime = SVTime.CurrentUnix();
	}
	
	public override bool IsNew
	{
		// A cell created at 100 is new at 101 and no longer new at 102.
		get { return (SVTime.CurrentUnix() - creationTime) < 2L; }
	}
}
	
public class SocialBoostBarCellViewModel : SocialBoostSlotViewModel
{
	public SocialBoostBarCellViewModel()
	{
	}
	
	// Use this for initialization
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Accepts a null model or a SocialBoostBarCellModel; anything else leaves the cell
		// uninitialized.
		if (models.Length < 1 || (!(models[0] is SocialBoostBarCellModel) && models[0] != null))
		{
			return;
		}
		base.Initialize(parent, models);
	}
	
	public void OnClickAddBoostButton()
	{
		//Determine whether we are in an Offline scenario, and block Social Boost opening
		if (!SocialManager.FastConnectivityCheck())
		{
			ToasterHelper.ShowMDSToaster(5f);
			return;
		}
		// The active market boosts are copied here only to count them for tracking.
		List<Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityBoost> boostList = new List<Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityBoost>(SocialBoostManager.Instance.GetActiveMarketBoosts());
		int boostCount = boostList.Count;
		StatManager.Instance.TrackCount("hud_clicks",
		                                  "boost_HUD",
		                                  "click",
		                                  WellezoConvert.ToStringInvariant(boostCount),
		                                  1);
		CommunityDialog SocialCenter = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
		if (SocialCenter != null)
		{
			// Subscribes to the static start event so the boost tab is selected once the dialog is
			// up; the handler unsubscribes itself after one call.
			CommunityDialog.OnCommunityDialogStarted += SocialBoostTabSelect;
		}
	}
	
	private void SocialBoostTabSelect()
	{
		// Guards on BoostTab before selecting it.
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.BoostTab != null)
		{
			CommunityDialog.Instance.BoostTab.Select();
		}
		CommunityDialog.OnCommunityDialogStarted -= SocialBoostTabSelect;
	}
}

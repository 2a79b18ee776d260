/*
 * Backs the dialog listing a visited neighbour's help requests and owns the static item cache and
 * ItemCacheChanged event its cells share. Initialize creates the cache only when absent, loads the
 * neighbour's requests, drops them all when the first has expired, and hides the timer when none
 * remain; TimeUntilExpiration counts down to the first request's expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WholesalerVisitViewModel : ViewModelBase 
{
    private const string CURRENT_ORDERS_PROPERTY = "CurrentOrderModels";
    private const string INFO_LOC_LABEL = "InfoLocLabel";

    private List<SocialHelpRequest> requests;

	public GameObject   _timerContainer;

    public static Dictionary<string, int>   itemCache;
    public static event Action              ItemCacheChanged;

    public static void   RaiseItemCacheChanged()
    {
        if (ItemCacheChanged != null)
        {
            ItemCacheChanged();
        }
    }

    public WholesalerVisitViewModel() : base()
    {
        
    }
    public void Start()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        if (itemCache == null)
        {
            itemCache = new Dictionary<string, int>();
        }

		base.Initialize(parent, models);

        requests = SocialHelpManager.Instance.GetSocialRequestsForPlayer(WellezoConvert.ToStringInvariant(NeighborVisitManager.NeighborPlayerID));
        // Only the first request's expiry is checked; if it is in the past, the whole list is
        // cleared.
        if (requests.Count > 0 && requests[0]._expires < SVTime.CurrentUnix())
        {
            requests.Clear();
        }
        if (requests.Count == 0 && null != _timerContainer)
        {
			_timerContainer.SetActive(false);
        }

		NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
        NotifyPropertyChanged(INFO_LOC_LABEL);

        StatManager.Instance.SocialHelpViewVisitorDialog(requests.Count);
    }

    public void     OnDestroy()
	{
        if (null != VisitState.Instance)
        {
            // The visit HUD is set up again before the base teardown.
            VisitState.Instance.SetupHud();
        }
        base.OnDestroy();
	}

    public SocialHelpRequest[]  CurrentOrderModels
    {
        get { return requests.ToArray(); }
    }

    public string   InfoLocLabel
    {
        // An empty list shows the empty-visit instruction key; otherwise no label.
        get { return requests.Count == 0 ? "Wholesaler_Instruction_VisitEmpty" : string.Empty; }
    }

    [Observe(ObserveFrequency.Frame)]
    public float TimeUntilExpiration
    {
        // Read every frame; 0 when there are no requests.
        get { return (requests.Count > 0) ? SVTime.SecondsUntil(requests[0]._expires) : 0f; }
    }

	/// <summary>
	/// Fills the neighbour's requests shown in the dialog's cells, each as its cell fills it (only
	/// an open request the player has the goods for).
	/// </summary>
	public void FulfillOrder()
	{
		foreach (WholesalerVisitCellViewModel cell in GetComponentsInChildren<WholesalerVisitCellViewModel>())
		{
			cell.FulfillOrder();
		}
	}
}

/*
 * Backs the buy screen. It logs a view when initialized and exposes the manager's buy offers as
 * cards. From Initialize until destroy it listens for connection updates, and it closes its dialog
 * when the fast connectivity check fails.
 */
using UnityEngine;

public class SocialBoostBuyViewModel : ViewModelBase
{
    public SocialBoostBuyViewModel() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        StatManager.Instance.TrackCount("hud_clicks", "social",
                                        "boost_ui",
                                        "get_more_boosts",
                                        "view",
                                        1);
        NetStatus.ConnectionUpdated += OnConnectionUpdated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetStatus.ConnectionUpdated -= OnConnectionUpdated;
    }

    public SocialBoostBuyOffer[] BuyCards
    {
        // Read from the manager's data on each access rather than stored.
        get { return SocialBoostManager.Instance.Data.buyOffers; }
    }

    public void OnConnectionUpdated()
    {
        if (!SocialManager.FastConnectivityCheck())
        {
            SVDialog dialog = GetComponent<SVDialog>();
            if (dialog != null)
            {
                dialog.CloseDialog();
            }
        }
    }
}

/*
 * Shows an upsell control when a message card can be found for the player's first active crafting
 * event, and routes clicks to support or the market. Start resolves the event id, fetches the card
 * data and toggles the control. The purchase handler reuses that data, records a click stat,
 * closes dialogs and opens the market item.
 */
using UnityEngine;

public class PremiumUpsellHandler : MonoBehaviour
{
    public MotdCardType MOTD_Type;
    public GameObject uiCtrl;
    public bool handlePremiumUpSell;

    private ProtoMotd MotdData = null;

    void Start()
    {
        if( handlePremiumUpSell )
        {
            // Without an active crafting event id, MotdData stays null, so the control is hidden.
            string eventID = GetFirstEventID();
            if( !string.IsNullOrEmpty( eventID ) )
            {
                MotdData = MotdMainDialog.GetProtoMotdToShow( MOTD_Type, true, true, false, eventID, null );
            }
            if( uiCtrl != null )
            {
                uiCtrl.SetActive( MotdData != null );
            }
        }
    }

    void Update()
    {
    }

    public void OnPlayerSupportClick()
    {
        GameSettingsDialog.ShowPlayerSupportPage(false);
    }

    void OnPurchaseClick()
    {
        if( MotdData != null &&
            !string.IsNullOrEmpty( MotdData.marketItemId ) )
        {
            string eventID = string.Empty;
            eventID = GetFirstEventID();
            // The event id is read again at click time, so no stat or market dialog happens if the
            // event is no longer active.
            if( !string.IsNullOrEmpty( eventID ) )
            {
                StatManager.Instance.TrackCount( "hud_clicks", "motd", "premium_farmhand", "okay", MotdData.marketItemId, eventID, 1 );
                SVUIManager.Instance.CloseAllDialogs();
                Market.OpenDialog(MotdData.marketItemId);
            }
        }
    }

    private string GetFirstEventID()
    {
        // Returns null when there is no matching active event or its context is not the crafting
        // context type.
        CraftingEventV2Manager eventMgr = EventV2Manager.Instance.GetFirstActiveForMeEventManagerOfType<CraftingEventV2Manager>( true );
        if ( eventMgr == null )
        {
            return null;
        }
        CraftingEventV2Manager.EventContext context = eventMgr.Context as CraftingEventV2Manager.EventContext;
        if ( context == null )
        {
            return null;
        }
        return context.ID;
    }
}

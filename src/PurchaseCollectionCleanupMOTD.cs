using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Notice showing how many coins were collected in a purchase cleanup.
/// </summary>
public class PurchaseCollectionCleanupMOTD : MonoBehaviour, IMotdData
{
    public ProtoMotd MotdData { get; set; }		// required for IMotdData
    public MotdMainDialog MotdMainDialog { get; set; }

    public const string COIN_COUNT_LOC_KEY = "MOTDCard-Bono-Cleanup-count";
    public UILabel CoinCount;
    public UISprite CoinSprite;

    public void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so the static event keeps no dead panel.
        TormeVexNotifications.PanelSnapped += OnPanelSnapped;
    }

    public void OnDestroy()
    {
        TormeVexNotifications.PanelSnapped -= OnPanelSnapped;
    }

    public void Start()
    {
        if (!Application.isPlaying)
            return;
    }

    /// <summary>
    /// When the panel that this visual parents is snapped to ANOTHER panel, this event gets fired.
    /// We'll let the new panel do whatever adjustments it needs then.
    /// </summary>
    public void OnPanelSnapped(GameObject panel, GameObject snappedGameObject)
    {
        if (snappedGameObject == gameObject)
        {
        }
    }

    /// <summary>
    /// Callers must call Setup to fill in the count; the label shows the count localized as count.
    /// </summary>
    public void Setup(int coinsEarned)
    {
        if (CoinCount != null)
        {
            CoinCount.text = ZLoc.T2("Dialogs", COIN_COUNT_LOC_KEY, "count", coinsEarned.formatNumber());
        }
    }

    #region BUTTONS

    public void OnOkClick()
    {
        // OK closes without tracking; only the close button records a stat.
        ClosePanel();
    }

    public void OnCloseClick()
    {
        StatManager.Instance.TrackCount("hud_clicks", "motd", "purchase_collection_cleanup", "close");
        ClosePanel();
    }

    public void ClosePanel()
    {
        // When opened inside the MOTD dialog the whole dialog closes, otherwise just this object.
        if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        else SVUIManager.Instance.CloseDialog(gameObject);
    }

    #endregion
}

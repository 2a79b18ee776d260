/*
 * Opens the market dialog, or its tutorial variant while the static openTutorial flag is set. It
 * also keeps a sale badge in step with flash sales.
 */
using UnityEngine;

public class ButtonOpenMarketDialog : SVButtonOpenDialog 
{
    public SVDialog dialogPrefabFTUE;
    public static bool openTutorial = false;
    public GameObject SaleBadge;

    private void Awake()
    {
        if (SaleBadge != null)
            SaleBadge.SetActive(false);
        // Subscribed here and removed in OnDestroy; the badge stays hidden until the first refresh
        // event reports a flash sale.
        ItemManager.RefreshMarketFlashSales += OnRefreshMarketFlashSales;
    }

    private void OnDestroy()
    {
        ItemManager.RefreshMarketFlashSales -= OnRefreshMarketFlashSales;
    }

    private void OnRefreshMarketFlashSales(bool success)
    {
        if (this != null && SaleBadge != null)
            SaleBadge.SetActive(ItemManager.Instance != null && ItemManager.Instance.AnyFlashSalesInMarket());
    }

    protected override void OpenDialog()
    {
        // Ignored until all entities are loaded and while any dialog is queued.
        if(!SVEntityChunkManager.AllEntitiesLoaded ||
            DialogManager.Instance.AnyQueuedDialogs())
            return;

        SVDialog prefab = openTutorial ? dialogPrefabFTUE : dialogPrefab;

        SVUIManager.Instance.QueueOrOpenDialog(prefab, isQueued);
    }
}

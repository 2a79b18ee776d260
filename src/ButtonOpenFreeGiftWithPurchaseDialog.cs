/*
 * Closes the configured dialog, then opens the free gift prefab either at once or through the
 * queue, as isQueued decides.
 */
using UnityEngine;

public class ButtonOpenFreeGiftWithPurchaseDialog : SVButtonAction
{
    public SVDialog freeGiftWithPurchasePrefab;
    public GameObject dialogToClose;
    public bool isQueued;

    protected override void PerformAction()
    {
        SVUIManager.Instance.CloseDialog(dialogToClose);

        SVUIManager.Instance.QueueOrOpenDialog(freeGiftWithPurchasePrefab, isQueued, null);
    }
}

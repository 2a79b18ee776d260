/*
 * Shows a notification dialog for an inventory item. Queue defers the opening through
 * DialogManager, optionally until the player has been idle for a given time. Open tries the item's
 * own prefab first and falls back to the default ItemNotifyDialog. It fills the icon, name and
 * details through Setup. It then gives the companion SVGenericMultifunctionDialog its localized
 * title, body and single action button, and wires one callback to both the button and a tap
 * outside the dialog.
 */
using UnityEngine;

// =====================================================================================================================
[RequireComponent(typeof(SVGenericMultifunctionDialog))]
public class ItemNotifyDialog : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Details;
    public UILabel ItemName;
    public void Setup(ProtoInventoryItem item, string details)
    {
        // Without an Icon the whole method returns at once, so Details and ItemName are not filled
        // either; a null item hides the icon and likewise skips the text.
        if (Icon == null)
        {
            return;
        }
        if (item == null)
        {
            Icon.gameObject.SetActive(false);
            return;
        }
        UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon);
        // The sprite is changed only when some atlas holds the item's icon name; otherwise the
        // icon keeps whatever sprite it already had.
        if (atlas != null)
        {
            Icon.atlas = atlas;
            Icon.spriteName = item.icon;
            // MakePixelPerfect resizes the widget to the new sprite's native size.
            Icon.MakePixelPerfect();
        }
        if (Details != null)
        {
            Details.text = details;
        }
        if (ItemName != null)
        {
            ItemName.text = item.GetItemName();
        }
    }
    public static void Queue(ProtoInventoryItem item, float openWhenIdle = 0f)
    {
        if (item == null)
        {
            return;
        }

        System.Func<bool> predicate = null;
        // A positive openWhenIdle resets the idle counter, so the wait is measured from this call.
        // The dialog may then open only once IdleSeconds exceeds it. With zero or less, a null
        // predicate is passed.
        if (openWhenIdle > 0f)
        {
            DialogManager.Instance.IdleSeconds = 0f;
            predicate = () => DialogManager.Instance.IdleSeconds > openWhenIdle;
        }
        DialogManager.Instance.Add(() =>
        {
            if (item == null)
            {
                return;
            }
            Open(item);
        },
             predicate);
    }
    /// <summary>
    /// Open dereferences item without a null check; Queue filters out null items before it gets
    /// here.
    /// </summary>
    public static ItemNotifyDialog Open(ProtoInventoryItem item)
    {
        if (SVUIManager.Instance == null)
        {
            return null;
        }
        ItemNotifyDialog notifyDlg = null;
        // If a custom prefab is named but fails to open or lacks ItemNotifyDialog, notifyDlg stays
        // null and the default dialog is opened below.
        if (!string.IsNullOrEmpty(item.customNotifyPrefab))
        {
            GameObject dialogObject = SVUIManager.Instance.OpenDialogByName(item.customNotifyPrefab);
            if (dialogObject != null)
            {
                notifyDlg = dialogObject.GetComponent<ItemNotifyDialog>();
            }
        }

        if (notifyDlg == null)
        {
            notifyDlg = SVUIManager.Instance.OpenCustomDialog<ItemNotifyDialog>();
        }

        if (notifyDlg == null)
        {
            return null;
        }

        SVGenericMultifunctionDialog genericDlg = notifyDlg.gameObject.GetComponent<SVGenericMultifunctionDialog>();
        if (genericDlg == null)
        {
            return null;
        }
        // All texts come from keys built from the item id: an item "axe" uses
        // NotifyItem_axe_Details, NotifyItem_axe_Title, NotifyItem_axe_Body and
        // NotifyItem_axe_Action. The title uses T while the rest use T2.
        string details = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "NotifyItem_" + item.id + "_Details");
        //set item icon, details and name
        notifyDlg.Setup(item, details);
        //Set title, body and button text
        string title = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "NotifyItem_" + item.id + "_Title");
        string body = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "NotifyItem_" + item.id + "_Body");
        string action = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "NotifyItem_" + item.id + "_Action");
        genericDlg.SetRawText(title, body, new string[] { action });
        genericDlg.SwitchToReady();
        genericDlg.DismissOnAnyButton = true;
        genericDlg.DismissOnFocusOutside = true;
        // The same callback serves the action button and the out-of-bounds tap, so either path
        // evaluates the item's customNotifyExpression when one is set.
        System.Action buttonCallback = null;
        buttonCallback = () =>
        {
            if (item == null)
            {
                return;
            }
            if (item.customNotifyExpression == null)
            {
                return;
            }
            item.customNotifyExpression.RPNEvaluate();
        };
        genericDlg.SetButtonCallbacks(new System.Action[] { buttonCallback });
        genericDlg.SetOutOfBoundsCallback(buttonCallback);
        return notifyDlg;
    }
}

/*
 * On click, opens the sub-market dialog prefab and selects the configured category id in its
 * Market component.
 */
using UnityEngine;

public class ButtonOpenSubMarketDialog : MonoBehaviour
{
    public string marketCategory = "Special";
    public string MarketTitle = "Special";
    public SVDialog SubMarketDialogPrefab;
    public SVDialog MarketDialog;

    private void OnClick()
    {
        Market market = SVUIManager.Instance.OpenDialog(SubMarketDialogPrefab).GetComponent<Market>();
        market.SetCategoryByCategoryId(marketCategory);
    }
}

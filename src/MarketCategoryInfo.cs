/*
 * Links a market tab to one category. It caches the required SVTab in Awake, switches the parent
 * market to its categoryId on click, builds the tab's localized name from the id, and matches
 * items by comparing their category number with its own.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

[RequireComponent(typeof(SVTab))]
public class MarketCategoryInfo : MonoBehaviour
{
    #region Unity_Inspector_fields
    public string categoryId;
    public MarketCategory marketCategory;
    public MarketCard cellPrefab;
    public MarketCard cellPrefabLarge;
    public GameObject InfoPrefab;
    public float InfoHeight = 300f;
    public int levelUnlock;
    #endregion

    [HideInInspector]
    public Market parentMarket;

    public SVTab Tab { get { return _tab; } }
    private SVTab _tab;

	void Awake()
    {
        _tab = GetComponent<SVTab>();
    }

    void OnClick()
    {
        if (parentMarket != null)
            parentMarket.SetCategoryByCategoryId(categoryId);
    }

    public string LocalizedName()
    {
        // Localization key is "MarketTab_" followed by the category id.
        return ZLoc.T("Dialogs", "MarketTab_" + categoryId);
    }

    public bool IsItemInCategory(IProtoMarketItem item)
    {
        // Compares the item's integer category with this tab's enum value.
        return (item.marketCategory == (int)marketCategory);
    }
}

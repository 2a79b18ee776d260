using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Dialog shown when a themed event ends; coins are granted when it is destroyed, not when it is
/// set up.
/// </summary>
public class EventExpiredDialog : MonoBehaviour
{
    public UISprite[] _itemSprites;
    public UISprite _coinSprite;
    public UILabel _coinCountLabel;
    public UILabel _eventMessageLabel;

    private int _coinsToAward;

	public void Setup(int numCoinsGranted, ProtoThemedContent protoTheme)
    {
        if (protoTheme == null)
        {
            return;
        }

        // Cache the values so they can be applied later. Apply on component destroy after dialog
        //  has gone away.
        _coinsToAward = numCoinsGranted;

        // Make sure all the item sprites are set correctly
        string spriteName = protoTheme.iconName;
        foreach (UISprite sprite in _itemSprites)
        {
            if (null != sprite)
            {
                UIHelper.SetIcon(spriteName, sprite, false);
            }
        }

        // Hide coin section if no coins to give
        if (null != _coinSprite )
        {
            // Coin icon and count are hidden when zero coins are granted, and the "_NoReward"
            // message variant is used instead.
            _coinSprite.gameObject.SetActive(!(_coinsToAward == 0));
        }
        if(null != _coinCountLabel)
        {
            _coinCountLabel.gameObject.SetActive(!(_coinsToAward == 0));
            _coinCountLabel.text = numCoinsGranted.ToStringInvariant();
        }

        // Localization key already includes the theme name in it as a prefix so just add the rest
        if (null != _eventMessageLabel)
        {
            string locKey = protoTheme.eventOverLocKey + (_coinsToAward == 0 ? "_NoReward" : string.Empty);
            _eventMessageLabel.text = ZLoc.T2("Dialogs", locKey);
        }
    }

    public void OnDestroy()
    {
        // Runs on every destroy, so the award is granted once per dialog instance.
        InventoryHelper.Currency.Add("coin", _coinsToAward, "Themed Content Event Over", false);

        // Now trigger an update of the art schedule since state changed.
        ArtScheduleManager.Instance.UpdateNow();
    }
}

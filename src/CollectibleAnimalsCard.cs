/*
 * Shows one collectible animal card. Setup looks the hero up in HeroManager and shows either the
 * collected view with its icon or the not-collected view, and OpenMarket later reuses the stored
 * id to open the market.
 */
using UnityEngine;

public class CollectibleAnimalsCard : MonoBehaviour
{
    public GameObject CollectedGroup;
    public GameObject NotCollectedGroup;
    public UISprite AnimalIcon;

    private string _hero;

    public void Setup(string hero)
    {
        _hero = hero;
        HeroManager heroManager = HeroManager.Instance;
        HeroBehavior heroBehavior = heroManager.GetHero(hero);
        if (heroBehavior != null)
        {
            CollectedGroup.SetActive(true);
            NotCollectedGroup.SetActive(false);
            AnimalIcon.SetSprite(heroBehavior.ProtoData.icon);
        }
        else
        {
            CollectedGroup.SetActive(false);
            NotCollectedGroup.SetActive(true);
        }
    }

    public void OpenMarket()
    {
        // Guards against a card clicked before Setup ran.
        if (_hero == null) return;
        SVUIManager.Instance.CloseAllDialogs();
        Market.OpenDialog(_hero);
    }
}

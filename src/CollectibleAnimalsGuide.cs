/*
 * Fills the guide dialog for a point of interest: title and description come from localization
 * keys built from the poi id, then one guide card is added per collectible hero and the grid is
 * laid out once at the end.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CollectibleAnimalsGuide : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject GuideCardPrefab;
    public UILabel Title;
    public UILabel Desc;
    
    public void Setup(string poi)
    {
        Title.text = ZLoc.T("Dialogs", poi + "_CollectibleGuide_Title");
        Desc.text = ZLoc.T("Dialogs", poi + "_CollectibleGuide_Desc");
        HeroManager heroManager = HeroManager.Instance;
        var heroes = heroManager.GetCollectibleHeroesForPOI(poi);

        foreach (string hero in heroes)
        {
            CollectibleAnimalsGuideCard heroCard = NGUITools.AddChild(Grid.gameObject, GuideCardPrefab).GetComponent<CollectibleAnimalsGuideCard>();
            heroCard.Setup(hero, poi);
        }

        Grid.Reposition();
    }
}

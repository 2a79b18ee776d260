/*
 * Spawns one card per collectible hero of a poi, then a coroutine fills them in order, waiting 0.8
 * s before each hero already collected. After a last pause it plays the Magic animation and only
 * then sets ready and calls the callback. OpenGuide opens the guide dialog for the stored poi.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectibleAnimalsPanel : MonoBehaviour
{
    public UIGrid AnimalCardsGrid;
    public GameObject AnimalCardPrefab;
    public SVDialog GuideDialog;
    public Animation Magic;
    
    private string _poi = null;
    private bool _ready = false;
    private System.Action _readyCallback = null;

    public bool IsReady
    {
        get
        {
            return this._ready;
        }
    }

    /// <summary>
    /// With no collectible heroes, the panel hides itself and becomes ready at once, and the ready
    /// callback is called right away on that path.
    /// </summary>
    public void Setup(string poi, System.Action readyCallback = null)
    {
        _poi = poi;
        _readyCallback = readyCallback;
        HeroManager heroManager = HeroManager.Instance;
        var heroes = heroManager.GetCollectibleHeroesForPOI(poi);
        if (heroes.Count == 0)
        {
            gameObject.SetActive(false);
            _ready = true;
            if (_readyCallback != null)
            {
                _readyCallback();
            }
            return;
        }

        // All cards are created and the grid laid out before any is filled, so positions don't
        // shift while the coroutine runs.
        List<CollectibleAnimalsCard> cards = new List<CollectibleAnimalsCard>();
        for (int i = 0; i < heroes.Count; ++i)
        {
            CollectibleAnimalsCard heroCard = NGUITools.AddChild(AnimalCardsGrid.gameObject, AnimalCardPrefab).GetComponent<CollectibleAnimalsCard>();
            cards.Add(heroCard);
        }

        AnimalCardsGrid.Reposition();
        StartCoroutine(SetupCellOneByOne(cards, heroes));
    }

    private IEnumerator SetupCellOneByOne(List<CollectibleAnimalsCard> cards, List<string> heroes)
    {
        if (Magic != null)
        {
            Magic.gameObject.SetActive(false);
        }

        // cards and heroes share indices: card i shows hero i.
        for (int i = 0; i < cards.Count; ++i)
        {
            CollectibleAnimalsCard card = cards[i];
            if (HeroManager.Instance.GetHero(heroes[i]) != null)
            {
                yield return new WaitForSeconds(0.8f);
            }

            card.Setup(heroes[i]);
        }
        
        yield return new WaitForSeconds(0.8f);

        if (Magic != null)
        {
            Magic.gameObject.SetActive(true);
            Magic.Play();
            // The do-while yields a frame before the first isPlaying check, then waits until the
            // animation ends before hiding it.
            do
            {
                yield return null;
            } while (Magic.isPlaying);

            Magic.gameObject.SetActive(false);
        }

        // IsReady stays false until cards and animation are done, and the callback runs once,
        // right after.
        _ready = true;

        if (_readyCallback != null)
        {
            _readyCallback();
        }
    }

    public void OpenGuide()
    {
        var dlg = SVUIManager.Instance.OpenDialog(GuideDialog);
        CollectibleAnimalsGuide guide = dlg.GetComponent<CollectibleAnimalsGuide>();
        guide.Setup(_poi);
    }
}

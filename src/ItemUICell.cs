/*
 * Fills a UI cell for an item id by looking up its proto data, trying to build a 3D visual under
 * an anchor, and then setting the name and description labels and the icon sprites. Sprites are
 * shown when the 3D visual could not be built or when show3DAndSprites is set. The item id is
 * remembered, so enabling the cell again rebuilds it, and disabling it destroys the 3D instance it
 * created.
 */
using UnityEngine;

public class ItemUICell : MonoBehaviour
{
    public UILabel[] ItemNameLabels;
    public UILabel[] ItemDescLabels;
    public UISprite[] ItemIconSprites;
    public GameObject Item3DAnchor;
    public bool show3DAndSprites = false;
    
    /// <summary>
    /// Instance this cell created under the anchor; it is destroyed whenever the cell is disabled.
    /// </summary>
    private GameObject _3DVisual;
    /// <summary>
    /// Last requested item id; OnEnable replays Setup with only this id, so name, description and
    /// icon overrides are not reapplied.
    /// </summary>
    private string _itemName;

    void OnDisable()
    {
        if (_3DVisual != null)
        {
            Destroy(_3DVisual);
        }
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_itemName))
        {
            Setup(_itemName);
        }
    }

    /// <summary>
    /// Static entry point for callers holding only a game object; it does nothing without an
    /// ItemUICell component.
    /// </summary>
    public static void Setup(GameObject cellObj, string itemName)
    {
        if (cellObj == null || string.IsNullOrEmpty(itemName))
        {
            return;
        }
        
        ItemUICell cell = cellObj.GetComponent<ItemUICell>();
        if (cell != null)
        {
            cell.Setup(itemName);
        }
    }

    public virtual void Setup(string itemName, string itemNameOverride = null, string itemDesc = null, string itemIcon = null)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }
        // The id is stored before the lookup, so an unknown id is still retried on every enable.
        _itemName = itemName;
        ProtoData protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(itemName);
        if (protoItem == null)
        {
            return;
        }
        bool successfulSetup3DVisual = Setup3DVisual(protoItem);
        // If the 3D visual fails, sprites are shown; if it succeeds and the flag is false, sprites
        // are hidden.
        Setup2DVisuals(protoItem, show3DAndSprites || !successfulSetup3DVisual, itemNameOverride, itemDesc, itemIcon);
    }

    private void Setup2DVisuals(ProtoData item, bool showSprites, string itemName = null, string itemDesc = null, string itemIcon = null)
    {
        if (ItemNameLabels != null)
        {
            string name = itemName;
            if (string.IsNullOrEmpty(name) && item != null)
            {
                name = item.GetItemName();
            }
            if (!string.IsNullOrEmpty(name))
            {
                foreach (UILabel label in ItemNameLabels)
                {
                    // Labels carrying an SVLocLabel keep their own localized text and are not
                    // overwritten.
                    if (label.GetComponent<SVLocLabel>() == null)
                    {
                        label.text = name;
                    }
                }
            }
        }

        if (ItemDescLabels != null)
        {
            string desc = itemDesc;
            if (string.IsNullOrEmpty(desc) && item != null)
            {
                desc = item.GetItemDescription(null);
            }
            if (!string.IsNullOrEmpty(desc))
            {
                foreach (UILabel label in ItemDescLabels)
                {
                    if (label.GetComponent<SVLocLabel>() == null)
                    {
                        label.text = desc;
                    }
                }
            }
        }

        if (ItemIconSprites != null)
        {
            string icon = itemIcon;
            // The icon comes only from the argument, with no fallback to the item; when none is
            // given, the sprites are left as they were.
            if (!string.IsNullOrEmpty(icon))
            {
                foreach (UISprite sprite in ItemIconSprites)
                {
                    if (showSprites)
                    {
                        sprite.SetSprite(icon, false, false, true, null);
                    }
                    sprite.gameObject.SetActive(showSprites);
                }
            }
        }
    }

    private bool Setup3DVisual(ProtoData item)
    {
        if (item == null) return false;

        IProtoVisual protoVisual = PelneVexDatabase.GetDataByTypeAndId<IProtoVisual>(item.id);
        if (Item3DAnchor == null || protoVisual == null || string.IsNullOrEmpty(protoVisual.visualUI))
        {
            return false;
        }
        GameObject visualPrefab = SVAssetManager.Load<GameObject>(protoVisual.visualUI);
        if (visualPrefab == null)
        {
            return false;
        }
        // The anchor is emptied first, so it holds at most the one visual built here.
        UIHelper.RemoveAllChildren(Item3DAnchor);
        _3DVisual = NGUITools.AddChild(Item3DAnchor, visualPrefab);
        AnimationPlayer anim = _3DVisual.GetComponent<AnimationPlayer>();
        if (_3DVisual != null && anim != null)
        {
            NGUITools.SetLayer(_3DVisual, Item3DAnchor.layer);
            AnimationRandomizer randomizer = Item3DAnchor.GetComponent<AnimationRandomizer>();
            if (randomizer != null)
            {
                randomizer.Setup(anim);
                randomizer.enabled = true;
            }
        }
        // Any instantiated prefab counts as success, even one without an AnimationPlayer, and this
        // keeps the sprites hidden unless show3DAndSprites is set.
        return true;
    }
}

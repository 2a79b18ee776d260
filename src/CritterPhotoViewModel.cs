/*
 * View model for a critter photo item. Initialize takes an item name, looks up the inventory item,
 * asks CritterCenter which critter the photo belongs to, and loads that critter and its habitat.
 * Each property falls back to an empty string or null when its source is missing. GoToHabitat
 * closes all dialogs and pans to the critter's habitat.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CritterPhotoViewModel : ViewModelBase
{
    #region Constants
    const int REQUIRED_ARGUMENT_COUNT = 1;
    #endregion

    #region Fields
    protected string _itemName;

    protected ProtoCritter _critter;
    protected ProtoCritterHabitat _critterHabitat;
    protected ProtoInventoryItem _inventoryItem;
    #endregion

    #region ViewModelBase
    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        // Only the argument count and the first argument's type are checked; any further models
        // are ignored.
        if( models.Length < REQUIRED_ARGUMENT_COUNT
            || !( models[0] is string )
            || models[0] == null )
        {
            return;
        }

        _itemName = models[0] as string;

        _inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( _itemName );
        String critterId = CritterCenter.GetCritterForPhoto( _itemName );
        if( critterId != null )
        {
            _critter = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>( critterId );
        }

        // When either lookup fails, base.Initialize never runs. The null checks in the getters
        // still return empty defaults.
        if( _critter == null || _inventoryItem == null )
        {
            return;
        }

        _critterHabitat = _critter.GetHabitat();

        base.Initialize( parent, models );

        // Every binding is refreshed at once, because all the values were loaded together above.
        NotifyAllPropertiesChanged();
    }
    #endregion

    #region Properties
    public String SpriteName
    {
        get { return _inventoryItem != null ? _inventoryItem.Icon : String.Empty; }
    }
    
    public String Optional3DVisualPath
    {
        get { return _inventoryItem != null ? _inventoryItem.visual3D : String.Empty; }
    }

    public String IconPrefabPath
    {
        get { return _inventoryItem != null ? _inventoryItem.iconPrefab : String.Empty; }
    }

    public ILocalizerToken ItemNameToken
    {
        get { return _inventoryItem != null ? _inventoryItem.GetItemNameToken() : null; }
    }

    public String ItemHintLocalized
    {
        get { return _inventoryItem != null ? _inventoryItem.GetHintText() : String.Empty; }
    }

    public ILocalizerToken CritterNameToken
    {
        get { return _critter != null ? _critter.GetItemNameToken() : null; }
    }

    public String CritterHintLocalized
    {
        get { return _critter != null ? _critter.GetHintText() : String.Empty; }
    }

    public ILocalizerToken HabitatNameToken
    {
        get { return _critterHabitat != null ? _critterHabitat.GetItemNameToken() : null; }
    }

    public String Rarity
    {
        // The rarity enum is shown by its name.
        get { return _critter != null ? _critter.rarity.ToString() : String.Empty; }
    }

    public string FavoriteFeedIcon
    {
        get { return _critter != null ? _critter.favoriteFeedIcon : String.Empty; }
    }
    #endregion
    
    #region Dialog Methods
    public void Close()
    {
        // The panel destroys its own object instead of going through the dialog manager.
        Destroy( gameObject );
    }
    
    public void GoToHabitat()
    {
        // All dialogs close even when the habitat cannot be found, so nothing is shown behind.
        SVUIManager.Instance.CloseAllDialogs();

        if( _critterHabitat != null )
        {
            CritterHabitat habitat = CritterHabitat.GetById( _critterHabitat.id );
            if( habitat != null )
            {
                habitat.PanTo();
            }
        }
    }
    #endregion
}

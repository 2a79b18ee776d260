using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;
 
/// <summary>
/// A ViewModel to showing an item that's been picked up that is
/// likely to have a time based boost on it.
/// For instance the red roses from picking, items/plants that produce
/// things faster, etc.
/// </summary>
public class SocialBoostItemViewModel : ViewModelBase
{
	/// <summary>
	/// The type of item this is
	/// driving usually what extra layer of
	/// chrome we put on over the base item.
	/// </summary>
	private ProtoInventoryItem _item = null;

	// the boost config
	private BoostConfig _config = null;


	/// <summary>
	/// Initialize and return known data in the models list
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// if no models passed in, don't do anything
		if (models.Length < 1 || !(models[0] is ProtoInventoryItem))
		{
			return;

		}

		// The getters below dereference _item without a null check, so they are only valid once a
		// ProtoInventoryItem has been passed in here.
		_item = models[0] as ProtoInventoryItem;
		// A null config is allowed; TypeIcon then yields null and Rarity falls back to COMMON.
		_config = DynamicBoostManager.Instance.GetConfigFromItem(_item.id);
		NotifyAllPropertiesChanged();
	}

	// ICON
	public string Icon { get { return _item.icon; } }

	// LOCALIZED NAME
	public string ItemName { get { return _item.GetItemName(); } }

	// TYPE CHROME
	public string TypeIcon { get { return (_config != null) ? _config.Data.icon : null; } }

	// RARITY CHROME
	public ProtoBoostConfig.Rarity Rarity { get { return (_config != null) ? _config.Data.rarity : ProtoBoostConfig.Rarity.COMMON; } }

	// QUANTITY
	public int Amount { get { return InventoryHelper.Currency.GetCount(_item.id); } }

	// BOOST CONFIG
	public BoostConfig Config { get { return _config; } }

}

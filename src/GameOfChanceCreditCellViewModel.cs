using UnityEngine;
using System.Collections.Generic;

/**
 * Description: ViewModel for the credit cell template
 **/

public class GameOfChanceCreditCellViewModel : ViewModelBase
{
   	private const int REQUIRED_ARGUMENT_COUNT = 2;
	private GameOfChanceManager _gocManager = null;
	private ProtoGameOfChanceGlobalSettings.CreditPackage _package;
	private int _index = 0;
	
	private string CAN_BUY_PROPERTY = "canBuyCredits";

   	/// <summary>
    /// Overridden base Initializer to decode the passed arguments into ViewModel slot data.
    /// </summary>
    /// <param name="parent">A reference to our containing ViewModel.</param>
    /// <param name="models">An array to be populated with the expected objects sent by the ViewModel controling the Dialog in which these ViewModels would be placed.</param>
    public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Any other argument shape leaves _package null, so every property falls back to zero,
		// empty or false.
		if (models.Length != 2 || !(models[0] is ProtoGameOfChanceGlobalSettings.CreditPackage))
		{
			return;
		}

		_package = (ProtoGameOfChanceGlobalSettings.CreditPackage)models[0];
		_gocManager = GameOfChanceManager.Instance;
	}
	
	
	public int getPrice {
		get{
			if (_package == null || _package.price == null){
				return 0;
			}
			
			// Only the first entry of the price dictionary is shown; a pack priced in several
			// items shows one amount.
			foreach(KeyValuePair<string, int> item in _package.price){
				return item.Value;
			}
			return 0;
		}
	}
	
	public string getItemSprite {
		get{
			
			if (_package == null || _package.price == null){
				return string.Empty;
			}
			
			// The icon comes from the first price key that has an inventory item record, which may
			// not be the key the price amount came from.
			foreach(KeyValuePair<string, int> item in _package.price){
				ProtoInventoryItem invItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item.Key);
				if (invItem != null){
					return invItem.icon;
				}
			}
			
			return string.Empty;
		}
	}
	
	public int getCreditAmount{
		get{
			if (_package == null){
				return 0;
			}
			
			return _package.creditAmount;
		}
	}

	public bool canBuyCredits{
		get{
			if (_package == null){
				return false;
			}
			
			SVInventory inv = InventoryHelper.Currency;	
			// A pack with no price counts as always buyable.
			return (_package.price == null || InventoryHelper.CheckItems(_package.price, inv));
		}
	}
	
	public string getPackageName{
		get{
			if (_package == null || _package.price == null){
				return string.Empty;
			}
			
			foreach(KeyValuePair<string, int> item in _package.price){
				ProtoInventoryItem invItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item.Key);
				if (invItem != null){
					return invItem.GetItemName();
				}
			}
			
			return string.Empty;
		}
	}
	
	public void OnRedeem(){
		if (_gocManager != null){
			_gocManager.GrantCredits(_package);
			// Only canBuyCredits is refreshed here; the other properties do not change when
			// credits are granted.
			NotifyPropertyChanged(CAN_BUY_PROPERTY);
		}	
	}
}

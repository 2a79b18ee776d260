using UnityEngine;
using System.Collections.Generic;

/**
 * Description: GameOfChance Redeem dialog view model
 **/
 
 
public class GameOfChanceRedeemDialogViewModel : ViewModelBase
{
	/// <summary>
	/// Initialize ignores its models, so this count is not checked.
	/// </summary>
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	private GameOfChanceManager _gocManager = null;
	private ProtoGameOfChance _protoGame = null;
	
   	/// <summary>
    /// Overridden base Initializer to decode the passed arguments into ViewModel slot data.
    /// </summary>
    /// <param name="parent">A reference to our containing ViewModel.</param>
    /// <param name="models">An array to be populated with the expected objects sent by the ViewModel controling the Dialog in which these ViewModels would be placed.</param>
    public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		_gocManager = GameOfChanceManager.Instance;
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
	}
	
	void Destroy(){
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
	}
	
	public ProtoGameOfChanceGlobalSettings.CreditPackage[] getCreditPackages{
		get{
			if (_gocManager == null){
				return null;
			}
			
			ProtoGameOfChanceGlobalSettings settings = _gocManager.GetSettings();
			if (settings == null){
				return null;
			}
			
			// Copies the settings' packages into a new array for binding.
			List<ProtoGameOfChanceGlobalSettings.CreditPackage> packages = new List<ProtoGameOfChanceGlobalSettings.CreditPackage>(0);
			foreach(ProtoGameOfChanceGlobalSettings.CreditPackage p in settings.creditPackages){
				packages.Add(p);
			}
			
			return packages.ToArray();
		}
	}
	
	public int getNumberOfCreditsRemaining{
		get{
			SVInventory inv = InventoryHelper.Currency;
			if (inv != null){
				return inv.GetCount("goc_credit");
			}
			
			return 0;
		}
	}
	
	void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true){
		// Only credit changes refresh the count; other resources are ignored.
		if (itemName.Equals("goc_credit")){
			NotifyPropertyChanged("getNumberOfCreditsRemaining");
		}
	}
}

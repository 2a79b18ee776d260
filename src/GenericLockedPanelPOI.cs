/*
 * Setup stores the expansion and callback, loads the hero named by the expansion's custom icon to
 * set the head visual, and formats the first description page. Exploring needs both enough soft
 * currency and the unlock level. Clicking the description cycles through numbered localization
 * keys and then wraps back to the base key.
 */
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

/**
	Used by the panel created when tapping on one of a POI's explorers when the
	explorer's land is unlock level locked.
*/
public class GenericLockedPanelPOI : ViewModelBase {
	private ProtoLandExpansion _expansion;
	private LandExpansionToaster.BuythroughCallback _callback;
	
	public AttachAndAnimate headIconAttachAndAnimate;
	
	private string _lockedDescription;
	private ProtoHero _hero;
	private int _descriptionIndex;
	private string _descriptionId;

	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback, string descriptionId = null) {
		
		gameObject.SetActive(true);
		
		_expansion = expansion;
		_callback = callback;
		string heroId = _expansion.customIcon;

		_hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
		headIconAttachAndAnimate.PrefabPath = _hero.visualHeadUI;

		_descriptionIndex = 1;
		_descriptionId = descriptionId;
		// Index 1 stands for the unsuffixed key; later pages use the key plus _2, _3 and so on.
		_lockedDescription = ZLoc.T2("Dialogs", _descriptionId, "level", _expansion.unlockLevel);
		Initialize();
		NotifyAllPropertiesChanged();

	}
	
	public void OnExploreClick() {
		// Coins are checked first, so a player short on both coins and level sees only the
		// currency prompt. With enough coins but too low a level, the click does nothing.
		if (!CurrencyRequirementMet) {
			TormeVexNotifications.RaiseNeedMoreSoftCurrency("LandExpansion", "Coins", CoinCost);
		} else if (CurrencyRequirementMet && LevelRequirementMet) {
			SVUIManager.Instance.CloseAllDialogs();
			_callback(_expansion);
		}
	}
	
	public void OnDescriptionClick() {
		// Example: from base key K it shows K, then K_2, then K_3. Once K_4 does not exist, the
		// index resets to 1 and K shows again.
		_descriptionIndex++;
		
		if (ZLoc.Exists("Dialogs", _descriptionId + "_" + _descriptionIndex)) {
			_lockedDescription = ZLoc.T2("Dialogs", _descriptionId + "_" + _descriptionIndex, "level", _expansion.unlockLevel);
		} else {
			_descriptionIndex = 1;
			_lockedDescription = ZLoc.T2("Dialogs", _descriptionId, "level", _expansion.unlockLevel);
		}
		
		NotifyPropertyChanged("LockedDescription");
	}

	public bool AllRequirementsMet { get { return CurrencyRequirementMet && LevelRequirementMet; } }
	public bool CurrencyRequirementMet { get { return CoinCost <= CurrentCoins; } }
	/// <summary>
	/// Before Setup, CoinCost and UnlockLevel fall back to 0, which makes both requirement checks
	/// true.
	/// </summary>
	public int CoinCost { get { return _expansion == null ? 0 : _expansion.unlockCoins; } }
	public int CurrentCoins { get { return InventoryHelper.Currency.GetCount((string)PelneVexDatabase.GetSetting("SoftCostCurrency")); } }
	public bool LevelRequirementMet { get { return UnlockLevel <= CurrentLevel; } }
	public int UnlockLevel { get { return _expansion == null ? 0 : _expansion.unlockLevel; } }
	public int CurrentLevel { get { return SVLevelManager.Instance.Level; } }
	public string ExplorerIcon { get { return _expansion == null ? string.Empty : _expansion.customIcon; } }
	/// <summary>
	/// Example: an expansion hero of Lake gives the icon name Lake_icon.
	/// </summary>
	public string POIIcon { get { return _expansion == null ? string.Empty : _expansion.hero + "_icon"; } }
	public string LockedDescription { get { return _lockedDescription; } }
	public ILocalizerToken HeroToken { get { return _hero.GetItemNameToken(int.MinValue); } }
	public string HeroDescription { get { return _hero.GetItemDescription(); } }
	
}

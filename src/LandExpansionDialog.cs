using UnityEngine;
using System.Collections.Generic;

public class LandExpansionDialog : ViewModelBase 
{

	public enum LockedState
	{
		LOCKED,
		PREMIUM,
		UNLOCKED,
	}

	private ProtoLandExpansion _expansionData = null;
	public GameObject RequirementCellPrefab = null;
	public UIGrid RequirementGrid = null;
	public GameObject ParentGameObject = null; // Needed because the toaster needs to drill back to the dialog that would hold the toaster

	public string WorkshopId = string.Empty; // This is used to add on to language keys for personalized messages. Just set it if we have a special person we're asking for expansion

	// Need a callback to be setup for when this it bought out. We'll do the check for requirements on hard currency
	// but not for all other requirements.
	private LandExpansionToaster.BuythroughCallback _callback;
	// The requirement cells created for this expansion
	private List<LandExpansionDialogCell> _requirementCells;


	public void SetLandExpansion(ProtoLandExpansion exp, LandExpansionToaster.BuythroughCallback callback)
	{
		gameObject.SetActive(true);

		Initialize();

		_requirementCells = new List<LandExpansionDialogCell>();
		_expansionData = exp;
		_callback = callback;
		
		// In case we don't have qualifiers setup correctly it could throw off our entire menu. If we get a null we don't want to refer to it or show anything
		KeyValuePair<string, int>[] resMap = _expansionData.GetCostRequirements();
		if (resMap != null)
		{
			for (int i = 0; i < resMap.Length; ++i)
			{
				// Create our requirement cells
				GameObject newCellGO = NGUITools.AddChild(RequirementGrid.gameObject, RequirementCellPrefab);
				LandExpansionDialogCell newCell = newCellGO.GetComponent<LandExpansionDialogCell>();
				if (newCell != null)
				{
					// Have this sent to the cell so we don't have to keep using the protodatabase to retrieve it in the cell.
					newCell.Setup(resMap[i].Key, resMap[i].Value);
					_requirementCells.Add(newCell);
				}
			}
		}
		
		NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// Level lock wins over everything; otherwise the key picks ready or not-met, and a non-empty
	/// WorkshopId swaps in a personalized key built from it.
	/// </summary>
	public string MoreInfoLabelKey { get { return (LevelLocked) ? "ExpansionMoreInfoLabel_LevelLocked" : ((ExpansionRequirementsMet) ? ((WorkshopId == string.Empty) ? "ExpansionMoreInfoLabel_Ready" : "Expansion_Ready_" + WorkshopId) : ((WorkshopId == string.Empty) ? "ExpansionMoreInfoLabel_RequirementsNotMet" : "Expansion_RequirementsNotMet_" + WorkshopId)); } }

	public int LevelUnlock
	{
		get { return _expansionData.unlockLevel; }
	}
	
	/// <summary>
	/// Determines if the expansion location is level locked
	/// </summary>
	public bool LevelLocked
	{
		// Unlocked exactly at the unlock level; only a player level below it counts as locked.
		get { return (_expansionData.unlockLevel > SVLevelManager.Instance.Level ) ? true : false; }
	}
	
	public int GetLockedState
	{
		get 
		{
			if (LevelLocked)
				return (int)LockedState.LOCKED;
			// Any remaining cost, even one unit, makes the state PREMIUM rather than UNLOCKED.
			if (UnlockAmount > 0)
				return (int)LockedState.PREMIUM;
			return (int)LockedState.UNLOCKED;
		}	
	}
	
	public bool ExpansionRequirementsMet
	{
		// Requirements count as met only when the remaining cost is exactly zero.
		get { return(UnlockAmount == 0); }
	}

	// How much more we need to unlock this land.
	public int UnlockAmount
	{
		// Recomputed on every read from the current inventory, so it drops as the player gathers
		// items.
		get { return InventoryHelper.GetRemainingItemsCost(_expansionData.GetCostRequirements(), InventoryHelper.Currency); }
	}

	public string ExpansionKey
	{
		get { return _expansionData.id; }
	}

	/// <summary>
	/// What we do when they click the expand button
	/// </summary>
	public void OnExpandClick()
	{	
		// Zero is LOCKED, so a level-locked expansion ignores the click entirely; PREMIUM and
		// UNLOCKED both go on to the purchase path.
		if (GetLockedState != 0)
		{
			string hardCurrencyID = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
			SVInventory currency = InventoryHelper.Currency;
			int hardCurrencyCount = currency.GetCount(hardCurrencyID);
			// With nothing left to pay, UnlockAmount is zero and this branch is skipped, so an
			// UNLOCKED expansion still goes through the confirmation with a zero deduction.
			if (hardCurrencyCount < UnlockAmount)
			{
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("LandExpansion", "ExpansionUnlock", UnlockAmount);
			}
			else if (null != ParentGameObject)
			{
				InventoryHelper.ConfirmCurrencyDeduction(hardCurrencyID, UnlockAmount, currency, "LandExpansion", delegate()
				{
					// Make sure to close out the dialog before engaging the callback.
					SVUIManager.Instance.CloseDialog(ParentGameObject);
					// Runs only after the deduction is confirmed, and after the dialog has been
					// closed.
					_callback(_expansionData);
				});
			}
		}
	}
}

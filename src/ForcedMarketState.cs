/*
 * Market state that limits the market to a single item. setupState stores the item name and an
 * optional failure action, then OnEnterState asks the target market to force that item and
 * disables the category tab colliders. If forcing fails, it hands the market to the regular
 * MarketState and removes itself from the stack. A failed placement runs the failure action once.
 * OnExitState re-enables the tabs, runs the one-shot exit callback, and drops the placement
 * subscription only once this state is no longer on the stack.
 */
using UnityEngine;
using System;

public sealed class ForcedMarketState : MarketState
{
	public static ForcedMarketState Instance;
	private string _validItem = null;
	private static System.Action _exitCallback = null;
	private static System.Action _failCallback = null;

	public static System.Action exitCallback 
	{
		get { 
			return _exitCallback;
		}
		set { 
			_exitCallback = value;
		}
	}

	private void Awake()
	{
		Instance = this;
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}

	public override void Setup ()
	{
		base.AddListener(ForceMarketBuy.Instance as IGestureListener);
		base.AddListener(Camera.main.GetComponent<SVRtsCameraController>() as IGestureListener);
	}

	/// <summary>
	/// Call before the state is entered; both values stay in place until the next call.
	/// </summary>
	public void setupState( string itemName, System.Action failAction = null )
	{
		_validItem = itemName;
		_failCallback = failAction;
	}
	
	public override void OnEnterState ()
	{ 
		base.OnEnterState ();
		
		if (targetMarket == null)
		{
			return;
		}

		BouncyArrow.RemoveArrow ();
		FTUENotifDialog.HideDialog ();

		// Removing before adding leaves at most one subscription when the state is entered again.
		TormeVexNotifications.PlacementDone -= OnPlacementDone;
		TormeVexNotifications.PlacementDone += OnPlacementDone;

		if( !targetMarket.forceItem(_validItem) )
		{
			//invalid task, re-enter regular market state
			
			MarketState ms = MarketState.Instance;
			ms.targetMarket = this.targetMarket;
			SVGameStateManager.Instance.PushGameState(ms);
			SVGameStateManager.Instance.RemoveStateFromStack(this);
			return;		
		} 
		
		toggleMarketCategoryTabEnable(false);
	}
	
	public override void OnExitState()
	{
		if (targetMarket != null)
			toggleMarketCategoryTabEnable(true);

		base.OnExitState();

		if(_exitCallback != null)
		{
			_exitCallback();
			_exitCallback = null;
		}
		if(!SVGameStateManager.Instance.IsStateInStack(this))
			TormeVexNotifications.PlacementDone -= OnPlacementDone;
	}

	private void toggleMarketCategoryTabEnable(bool val)
	{
		foreach(MarketCategoryInfo tab in targetMarket.getCategories())
		{
			tab.GetComponent<Collider>().enabled = val;
		}
	}

	void OnPlacementDone (GameObject item, bool result)
	{
		if(!result && _failCallback != null)
		{
			_failCallback();
			_failCallback = null;
		}
	}
}

/*
 * Drives the progress bar shown over a ruin during an exploration, and the dialogs opened from it.
 * Each frame, Update pulls the duration and end time through the GetTime and IsIdle delegates,
 * spawns or removes a FarmSceneProgressBar, and gives it the elapsed fraction. Tapping the bar
 * calls TapPick, which opens either the collect-rewards dialog or the setup dialog. The private
 * _state value gates all of this: while a dialog from this component is open no bar exists, and
 * OnDestroyDialog or OnFinishCollecting set it back to NO_DIALOG. BuyFastFinish charges premium
 * currency to skip the remaining time and records the skipped fraction for GetPoiSkip.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;

public class FarmSceneFastFinish : FastFinish
{
	/// <summary>
	/// These static events let any listener observe fast-finish purchases and setup-dialog openings
	/// for every ruin without a reference to one instance.
	/// </summary>
	public delegate void AdventureFastFinishHandler( string currency, int amount, string adventure, int remainingSeconds );
	public static event AdventureFastFinishHandler OnAdventureFastFinish;
	public delegate void AdventureViewSpeedupHandler ( string adventureId, int secondsRemaining );
	public static event AdventureViewSpeedupHandler AdventureViewSpeedup;

	/// <summary>
	/// Raised from BuyFastFinish after the player confirms, before the currency is removed.
	/// </summary>
	public static void RaiseAdventureFastFinish ( string currency, int amount, string adventureId, int remainingSeconds )
	{
		if ( OnAdventureFastFinish != null )
		{
			OnAdventureFastFinish( currency, amount, adventureId, remainingSeconds );
		}
	}

	/// <summary>
	/// Raised by ShowSetupDialog when the dialog it opened belongs to a ruin that is still
	/// exploring.
	/// </summary>
	public static void RaiseAdventureViewSpeedup ( string adventureId, int secondsRemaining )
	{
		if ( AdventureViewSpeedup != null )
		{
			AdventureViewSpeedup( adventureId, secondsRemaining );
		}
	}

	/// <summary>
	/// The owner assigns GetTime and IsIdle, and Update calls both without a null check, so both
	/// must be set before the first frame.
	/// </summary>
	public delegate void GetTimeDelegate( out int duration, out long endTime );
	public GetTimeDelegate GetTime;

	public delegate void IdleDelegate( out bool isIdle );
	public IdleDelegate IsIdle;

	private RuinBehavior _ruin;

	//
	// pick logic
	//
	private Transform _exploringHeroesContainer;
	private Transform _pickAnchor;
	private FarmSceneProgressBar _pick;

	//
	// stuff for when we're ready
	//
	private string _finishCurrency;
	private System.Action _finishCallback;
	
	//
	// poi timer logic
	//
	private long _endTime;
	private int _duration;

	private int _pollutedLayer;

	//Used to suppress logic until the ui completes. Used to prevent logic interfering with back-button dismiss
	private enum State { NO_DIALOG, SETUP_DIALOG, COLLECTREWARDS_DIALOG }
	/// <summary>
	/// NO_DIALOG lets Update show the bar. OnDestroyDialog clears SETUP_DIALOG, and
	/// OnFinishCollecting clears COLLECTREWARDS_DIALOG.
	/// </summary>
	private State _state = State.NO_DIALOG;

	//Tracking to do the raise adventure ready when the pick becomes ready.
	private bool _wasReadyToCollect = false;

	// Quiet when messaged
	private bool _uiFrozen = false;

	// Don't show the pick if it doesn't need to exist.
	private bool _show = true;

	//
	// Cache the poi skip value until its further than the max possible value.
	//
	private float _cachedPoiSkip = 0f;

	//
	// monobehaviour
	//
	public RuinBehavior Ruin
	{
		get { return _ruin; }
	}

	private void Start ()
	{
		// Cached once so Update can compare the object's layer every frame without a name lookup.
		_pollutedLayer = LayerMask.NameToLayer( "Polluted" );

		// Paired with the unsubscribe in OnDestroy, so a destroyed component stops receiving
		// freeze notifications.
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
	}

	private void OnDestroy ()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
	}

	/// <summary>
	/// Must run before the first bar spawns, because SpawnPick reads _ruin.FastFinishYOffset and
	/// the anchor t without null checks. The callback runs after a reward collection finishes.
	/// </summary>
	public void Setup ( RuinBehavior ruin, Transform t, System.Action callback )
	{
		_ruin = ruin;
		_exploringHeroesContainer = ruin.transform.Find( "FarmHand_Positions" );

		_pickAnchor = t;
		_finishCurrency = (string)PelneVexDatabase.GetSetting( "HardCostCurrency" );
		_finishCallback = callback;

		SetupFastFinishType( FastFinish.FastFinishType.POI );
	}
	
	private void Update()
	{
		bool isIdle = true;
		IsIdle( out isIdle );

		// Refreshes the cached duration and end time every frame, so progress and cost use current
		// values.
		GetTime( out _duration, out _endTime );

		// The bar is removed when any dialog is open, the ruin is idle, the object is on the
		// polluted layer, or the hero container is hidden.
		if ( _state != State.NO_DIALOG
			|| isIdle
			|| gameObject.layer == _pollutedLayer 
			|| ( _exploringHeroesContainer != null && !_exploringHeroesContainer.gameObject.activeSelf ) )
		{

			if ( _pick != null )
			{
				_pick.Remove();
				_pick = null;
			}
		}
		else if ( !SVGameManager.VisitMode && _pick == null && _state != State.SETUP_DIALOG && !DialogManager.Instance.AnyQueuedDialogs() )
		{
			// A new bar appears only outside visit mode and when no dialog is queued. It is tagged
			// with the ruin's proto id so its ready event can name the ruin.
			_pick = SpawnPick();
			if ( _pick != null && _ruin != null && _ruin.ProtoData != null )
			{
				_pick.RuinProtoId = _ruin.ProtoData.id;
			}
		}

		if ( _pick != null )
		{
			int seconds = GetSecondsLeft();
			// Fraction of the exploration already elapsed. For example, a 600-second duration with
			// 150 seconds left gives (600 - 150) / 600 = 0.75. A zero duration counts as complete.
			float progress = _duration > 0 ? ( (float)( _duration - seconds ) / (float)_duration ) : 1.0f;

			_pick.Progress = progress;
		}

		// ReadyToCollect reads the bar's smoothed progress. Through _wasReadyToCollect, hero
		// locations are refreshed only on the frame it first reaches 1.
		bool readyToCollect = ReadyToCollect();
		if ( readyToCollect && !_wasReadyToCollect )
		{
			HeroManager.Instance.UpdateHeroLocations();
		}

		_wasReadyToCollect = readyToCollect;
	}

	private FarmSceneProgressBar SpawnPick()
	{
		// Spawned at the origin; the follow component then places it relative to _pickAnchor,
		// using the ruin's vertical UI offset.
		GameObject pickObject = Instantiate( SVAssetManager.Load<GameObject>( "UIPrefabFolder/FarmSceneProgressBar" ), Vector3.zero, Quaternion.identity ) as GameObject;

		SVUIFollowTarget follow = pickObject.GetComponent<SVUIFollowTarget>();
		if ( follow == null )
		{
			follow = pickObject.AddComponent<SVUIFollowTarget>();
		}

		if ( follow != null )
		{
			follow.Target = _pickAnchor;
			follow.UIOffsetY = _ruin.FastFinishYOffset;
		}

		FarmSceneProgressBar result = pickObject.GetComponent<FarmSceneProgressBar>();
		if ( result != null )
		{
			result.Setup( _ruin );

			// Tapping the bar calls TapPick on this instance.
			result.ClickHandler += TapPick;
		}

		BoxCollider collider = pickObject.GetComponent<BoxCollider>();
		if ( collider != null )
		{
			// Our anchor might be a polyline, so we'll need to calculate the bounds differently

			SVTouchBehavior null_tb = _pickAnchor.gameObject.GetComponent<SVTouchBehavior>();
			// The collider is moved up by the same offset only when the anchor has an
			// SVTouchBehavior; otherwise its center stays as authored.
			if ( null_tb != null )
			{
				// it's not a polyline :-)
				Vector3 newCenter = collider.center;
				newCenter.y += _ruin.FastFinishYOffset;
				collider.center = newCenter;
			}
		}

		return result;
	}
	
	private void UIFrozenCallback ( bool frozen )
	{
		_uiFrozen = frozen;
		CheckHideShow();
	}

	private void CheckHideShow()
	{
		bool wantsShowing = !_uiFrozen;

		// The panel is changed only when the wanted state changes, and only the bar present at
		// that moment is affected.
		if ( _show != wantsShowing )
		{
			_show = wantsShowing;

			if ( _pick != null )
			{
				UIPanel panel = _pick.gameObject.GetComponent<UIPanel>();
				
				if (panel != null)
				{
					panel.enabled = _show;
				}
			}
		}
	}

	// spawn our dialog
	public void ShowSetupDialog()
	{
		// Ignores the request while any dialog from this component is open.
		if( _state != State.NO_DIALOG )
			return;

		//Can happen on a small window between being collected and returned.
		if ( _ruin.IsExploring && GetSecondsLeft() <= 0 )
		{
			return;
		}

		// Prized animals get their own dialog type. _state moves to SETUP_DIALOG only if a dialog
		// actually opened.
		if ( _ruin.IsPrizedAnimal )
		{
			PrizedAnimalDialog dlg = DialogManager.Instance.OpenCustomDialog<PrizedAnimalDialog>();
			if ( dlg != null )
			{
				dlg.Setup( _ruin );
				_state = State.SETUP_DIALOG;
			}
		}
		else
		{
			FarmSceneDialog dlg = DialogManager.Instance.OpenCustomDialog<FarmSceneDialog>();
			if ( dlg != null )
			{
				dlg.Setup( _ruin );
				_state = State.SETUP_DIALOG;
			}
		}

		// If we actually opened a dialog fire the "viewing adventures" event.
		if ( _state == State.SETUP_DIALOG )
		{
			// An exploring ruin reports its remaining seconds as a speedup view; otherwise the
			// plain adventure-view event fires.
			if ( _ruin.IsExploring )
			{
				RaiseAdventureViewSpeedup( _ruin.ProtoData.id, _ruin.SecondsRemainingForExploration );
			}
			else
			{
				RuinBehavior.RaiseAdventureViewDialog( _ruin.ProtoData.id );
			}
		}

		// The bar is removed whether or not a dialog opened. Update will not respawn it until
		// _state is NO_DIALOG again.
		if ( _pick != null )
		{
			_pick.Remove();
			_pick = null;
		}
	}

	/// <summary>
	/// Resets the fraction that GetPoiSkip returns once exploration is over.
	/// </summary>
	public void ClearPoiSkip ()
	{
		_cachedPoiSkip = 0;
	}

	public float GetPoiSkip ()
	{
		// No funny updating business if we're not exploring.
		if ( _ruin.IsExploring )
		{
			int secondsLeft = GetSecondsLeft();

			// While time remains, the live unfinished fraction is returned. With 600 seconds and
			// 150 left, progress 0.75 gives 0.25.
			if ( secondsLeft > 0f )
			{
				float progress = _duration > 0 ? ( (float)( _duration - secondsLeft ) / (float)_duration ) : 1.0f;
				float diff = Mathf.Clamp( 1f - progress, 0f, 1f );

				return diff;
			}
		}

		// When not exploring, or once the time has run out, the value recorded at purchase is
		// returned. This is 0 until BuyFastFinish succeeds, and again after ClearPoiSkip.
		return _cachedPoiSkip;
	}

	public void BuyFastFinish( System.Action callback )
	{
		// Cost and skip fraction are captured before the confirmation, so the callback uses the
		// values from the moment of the tap, even if time passes while the player decides.
		int cost = GetFastFinishCost();
		float pskip = GetPoiSkip();

		SVInventory currencyInventory = SVPlayer.Instance.GetInventory( "currency" );
		int currentItemCount = currencyInventory.GetCount( _finishCurrency );
		if ( currentItemCount >= cost )
		{
			// Nothing is charged until the player confirms. The event is raised before the
			// currency is removed, and the caller's callback runs last.
			InventoryHelper.ConfirmCurrencyDeduction( _finishCurrency, cost, currencyInventory, "POIFastFinish", () => {
				_cachedPoiSkip = pskip;

				// raise event where poi is "speeded up"
				RaiseAdventureFastFinish( _finishCurrency, cost, _ruin.ProtoData.id, (int)SVTime.SecondsUntil( _endTime ) );

				// deduct currency
				currencyInventory.Remove( _finishCurrency, cost, "POIFastFinish", "id- " + _ruin.ProtoData.id );

                callback();
            }, null );
		}
		else
		{
			// When the player has too little currency, the shortfall computed by InventoryHelper
			// is sent with the need-more-currency notification instead.
			int genericCost = InventoryHelper.GetRemainingItemCost( _finishCurrency, cost, currencyInventory ) ;
			TormeVexNotifications.RaiseNeedMorePremiumCurrency( "speedup_adventures", _ruin.ProtoData.id, genericCost );
		}
	}
	
	public int GetSecondsLeft()
	{
		// Refreshes the timing from the owner when the delegate is set; otherwise the last cached
		// end time is used.
		if ( GetTime != null )
		{
			GetTime( out _duration, out _endTime );
		}

		int seconds = (int)SVTime.SecondsUntil( _endTime );
		// Clamped so that a passed end time reads as 0, never as a negative number.
		return Mathf.Max( 0, seconds );
	}

	public int GetFastFinishCost()
	{
		// Cost depends only on the remaining seconds, the four curve coefficients and the
		// multiplier held by the base FastFinish.
		return SVFastFinish.GetFastFinishCost( GetSecondsLeft(), _speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1], _speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier );
	}
	
	public void OnDestroyDialog()
	{
		// Only a setup dialog is cleared here; a collect-rewards dialog stays recorded until
		// OnFinishCollecting.
		if ( _state == State.SETUP_DIALOG ) _state = State.NO_DIALOG;
	}
	
	public bool CheckStorageOverflow()
	{
		// ignore overflow warnings during FTUE
		if ( FTUEManager.IsFTUEActive() ) return true;
		
		var playersForPOI = HeroManager.Instance.GetHeroesAtLocation( _ruin.ProtoData.id );
		var batch = new DooberBatch();
		batch.LootTables.Add( _ruin.LootTableId );

		var result = batch.TestDooberAttempt( true, playersForPOI, _ruin.poiSkip );
		return result == DooberBatch.Result.Success; 
	}

	public bool ReadyToCollect()
	{
		bool isIdle = true;
		IsIdle( out isIdle );

		// Side effect: an idle ruin loses its bar here and then reads as not ready.
		if ( isIdle && _pick != null )
		{
			_pick.Remove();
			_pick = null;
		}

		if ( _pick != null )
		{
			// Uses the smoothed bar value, so readiness trails the real timer by the bar's
			// animation.
			return _pick.Progress >= 1f;
		}
		return false;
	}

	private void OnFinishCollecting ()
	{
		// We could have transitioned scenes mid-collection.
		if ( this == null )
		{
			return;
		}

		if ( _finishCallback != null )
		{
			_finishCallback();
		}

        // The fast-finish notification needs an SVDataScript on the same object and is skipped
        // without one.
        var sv = GetComponent<SVDataScript>();
        if(sv != null)
        {
            TormeVexNotifications.RaiseFastFinish(sv.ProtoInstanceName, "farmscene");

        }
        // Reset last, so Update can spawn the bar again.
        _state = State.NO_DIALOG;
	}

	public void TapPick()
	{
		if ( _pick != null && _state == State.NO_DIALOG )
		{
			// A full bar opens the collect dialog only if the storage check passes. A bar that is
			// not full, or a full bar that fails the check, goes to the else branch, which opens
			// the setup dialog only while time remains.
			if ( _pick.Progress >= 1f
				&& CheckStorageOverflow() )
			{
				// In both branches, _state becomes COLLECTREWARDS_DIALOG only if the dialog
				// opened, and OnFinishCollecting is passed to the dialog to reset it.
				if ( _ruin.IsPrizedAnimal )
				{
					PrizedAnimalCollect dlg = SVUIManager.Instance.OpenCustomDialog<PrizedAnimalCollect>();
					if ( dlg != null )
					{
						_state = State.COLLECTREWARDS_DIALOG;
						dlg.Setup( _ruin, OnFinishCollecting );
					}
				}
				else
				{
					GameObject dialogGO = SVUIManager.Instance.OpenDialogByName( "FarmScene-CollectPrizes" );
					if ( dialogGO != null )
					{
						_state = State.COLLECTREWARDS_DIALOG;
						FarmSceneCollectDialog dlg = dialogGO.GetComponent<FarmSceneCollectDialog>();
						dlg.Setup( _ruin.LootTableId, _ruin.boosts, _ruin, _ruin.ProtoData.GetItemName(), null, false, OnFinishCollecting );
					}
				}
			}
			else
			{
				if( GetSecondsLeft() > 0 )
				{
					ShowSetupDialog();
				}
			}
		}				
	}
 }

/*
 * Drives the floating "guitar pick" countdown icon and its fast-finish prompt window for one
 * object. Each frame, CustomUpdate (registered with GameUpdateBehaviour in Start) copies duration
 * and end time from the GetTime delegate into the base class's countdown fields. It then spawns or
 * removes the pick according to IsIdle, HideGuitarPick, the object's layer and whether a speed
 * seed was used on a visit, and it refreshes or shuts the prompt window. ShowFastFinishPrompt
 * builds that window and wires its buttons, which spend currency, a speed seed or an elbow grease
 * item to finish the countdown, or raise OnOpenMarket. SetupFastFinishType chooses the cost curve
 * used by the non-DEFAULT types.
 */
using System;
using System.Linq;


using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class FastFinish : SVFastFinish, ICustomUpdate
	{
	

		/// <summary>
		/// DEFAULT prices through the base GetFastFinishCostWithOverride; every other value prices
		/// through the curve coefficients and multiplier loaded by SetupFastFinishType.
		/// </summary>
		public enum FastFinishType
		{
			DEFAULT,
			POI,
			CONSTRUCTION, 
			EVENT_GEODE
		}
	
		/// <summary>
		/// Called every frame by CustomUpdate and by GetSecondsLeft; its out values land directly
		/// in the base countdown fields through the ref properties below. The end time is on the
		/// same scale as SVTime.CurrentUnix, which is compared against it.
		/// </summary>
		public delegate void GetTimeDelegate(out int duration, out long endTime);
		public GetTimeDelegate GetTime;

		[SerializeField]
		public float YOffset = 32f;
		/// <summary>
		/// Reports true when there is nothing to work on; when IsIdle is unset the object counts as
		/// idle, so no pick is spawned.
		/// </summary>
		public delegate void IdleDelegate(out bool isIdle);
		public delegate void OpenMarketHandler();
		public OpenMarketHandler OnOpenMarket;

		protected void RaiseOpenMarket()
		{
			if (OnOpenMarket != null)
			{
				OnOpenMarket();
			}
		}
		/// <summary>
		/// Seconds the prompt stays up after being shown, added to SVTime.CurrentUnix to give
		/// _destroyWidgetTime.
		/// </summary>
		protected int _widgetDisplayTime = 8;
		/// <summary>
		/// Zeros until SetupFastFinishType loads a curve setting; only the first four entries are
		/// ever read.
		/// </summary>
		protected float[] _speedupCostCurveCoefficients = new float[4];
		string _pickIconName = "ShieldCraftable_02_Icon";
		string[] _pickQueueIconNames = new string[] { };

		/// <summary>
		/// Passed as the last argument to the base curve cost and finish calls for non-DEFAULT
		/// types.
		/// </summary>
		protected float _multiplier = 1.0f;
		public const string LOC_KEY_SPEED_SEED = "FastFinish_SpeedSeed";
		public const string LOC_KEY_SPEED_SEED_SUBCOUNT = "FastFinish_SpeedSeedSubcount";
		public const string LOC_KEY_READY_COUNT = "FastFinish_ReadyCount";
		public const string LOC_KEY_READY = "FastFinish_Ready";
		public const string LOC_KEY_ITEM_NAME = "FastFinish_ItemName";
		private const string kConstructionSpeedUpCurveSetting  = "SpeedupCurveCoefficients_Construction";
		private const string kConstructionInflatedSpeedUpCurveSetting  = "SpeedupCurveCoefficients_Construction_Inflated";
		private const string kPoiSpeedUpCurveSetting = "SpeedupCurveCoefficients_Poi";
		private const string kEventGeodeSpeedUpCurveSetting = "SpeedupCurveCoefficients_EventGeode";
		private const string kConstructionSpeedUpMultiplierSetting  = "SpeedupCurveMultiplier_Construction";
		private const string kPoiSpeedUpMultiplierSetting = "SpeedupCurveMultiplier_Poi";
		private const string kEventGeodeSpeedUpMultiplierSetting = "SpeedupCurveMultiplier_EventGeode";
		private const string kConstructionSpeedUpCurveMultiplierExperiment = "tt_construction_cost_multiplier";

		public SVGuitarPick Pick
		{
			get { return _pick; }
		}

		bool _hideGuitarPick = false;
		public bool HideGuitarPick
		{
			get { return _hideGuitarPick; }
			set
			{
				_hideGuitarPick = value;
				if (_pick != null) { _pick.HidePick = _hideGuitarPick; }
			}
		}

		private Transform _anchor;
		private string _readyPickIconName;
		private AnimationClip _pickIconAnim;
		private AnimationClip _readyPickIconAnim;
		// The countdown read through GetTime is the base class's duration and end time, so its finish and cost see it.
		private ref int currentCountdownDuration { get { return ref _totalDuration; } }
		private ref long currentCountdownEndTime { get { return ref _endTime; } }
		private string currencyType { get { return _finishCurrency; } }

		
		public Action StartPick;
		public Transform PickTargetOverride;
		public IdleDelegate IsIdle;

		protected FastFinishType _fastFinishType = FastFinishType.DEFAULT;

		private Action _pickAction;
		public SVTouchDelegate _optionalTouchDelegate;
		private bool _disablePickCollider = false;
		private bool _forcePickAlwaysReady = false;
		
		/// <summary>
		/// Unix time after which CustomUpdate shuts the prompt, provided the game is in its default
		/// state.
		/// </summary>
		protected long _destroyWidgetTime = 0L;
		private string _picURL = null;
		private SVGuitarPick _pick = null;
		private GameObject _pickWindowContent = null;
		private Component _pickWindow = null;
		private UILabel _lblAmount = null;
		private UILabel _lblFinish = null;
		/// <summary>
		/// Layer index looked up by name in Start; while the object sits on this layer its pick is
		/// removed every frame.
		/// </summary>
		private int _pollutedLayer;

		void Start()
		{
			_pollutedLayer = LayerMask.NameToLayer("Polluted");
			// An override target set in the inspector wins; SetupPick also leaves _anchor alone
			// when an override exists.
			_anchor = PickTargetOverride != null ? PickTargetOverride : _anchor;
			RegisterForUpdate();
		}
		
		public void RegisterForUpdate()
		{
			GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
		}
		public void UnregisterForUpdate()
		{
			GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
		}

		void OnDestroy()
		{
			// Releases the single shared texture reference that setPic adds, and only if it added
			// one.
			if (cleanUpSocialPicRef)
			{
				SVSocialPictureCache.Handle.TextureRefCount--;
			}
	
			UnregisterForUpdate();
		}

		/// <summary>
		/// Setup a guitar pick
		/// </summary>
		/// <param name = "t">Guitar pick anchor</param>
		/// <param name = "iconName">Guitar pick default icon</param>
		/// <param name = "queueIconNames">Queued picks</param>
		/// <param name = "forcePickAlwaysReady">Force guitar picks into 'ready' state immediately, regardless of any associated countdown</param>
		public void SetupPick(Transform t, string iconName, string[] queueIconNames = null, bool forcePickAlwaysReady = false, bool disableGuitarPickClick = false, FastFinishType type = FastFinishType.DEFAULT)
		{
			if (PickTargetOverride == null)
			{
				_anchor = t;
			}

			_pickIconName = iconName;
			_pickQueueIconNames = queueIconNames;
			_forcePickAlwaysReady = forcePickAlwaysReady;

			_disablePickCollider = disableGuitarPickClick;
			// The ready icon resets to the default icon here, so SetupReadyPick must be called
			// after SetupPick for its icon to stick.
			_readyPickIconName = iconName;
			SetupFastFinishType(type);
		}

		/// <summary>
		/// Setup a guitar pick
		/// </summary>
		/// <param name = "t">Guitar pick anchor</param>
		/// <param name = "iconName">Guitar pick default icon</param>
		/// <param name = "pickAction">Called when pick is clicked</param>
		/// <param name = "openAction">Unused, legacy parameter</param>
		public void SetupPick(Transform t, string iconName, Action pickAction, Action openAction = null, FastFinishType type = FastFinishType.DEFAULT)
		{
			// The shared setup runs first with default flags; the click action is stored
			// afterwards. openAction is accepted but never stored.
			SetupPick(t, iconName, null, false, false, type);
			_pickAction = pickAction;
		}
		
		public void SetupPick(Transform t, string iconName, AnimationClip clip, FastFinishType type = FastFinishType.DEFAULT)
		{
			SetupPick(t, iconName, null, false, false, type);
			_pickIconAnim = clip;
		}
		
		/// <summary>
		/// These values reach a pick only when CustomUpdate spawns it, so changing them affects
		/// later picks, not one already on screen.
		/// </summary>
		public void SetupReadyPick(string iconName, AnimationClip clip = null)
		{
			_readyPickIconName = iconName;
			_readyPickIconAnim = clip;
		}

		/// <summary>
		/// DEFAULT loads nothing, so the coefficients and multiplier keep whatever values they had
		/// before.
		/// </summary>
		public void SetupFastFinishType(FastFinishType type)
		{
			_fastFinishType = type;

			char[] separators = { ';' };
			ProtoSetting settingValue = null;
			if (_fastFinishType == FastFinishType.CONSTRUCTION)
			{

				var costCurveSetting = kConstructionSpeedUpCurveSetting;
				// The multiplier comes from ProtoSetting's explicit float conversion, and the
				// curve from the setting's string value.
				_multiplier = (float)(PelneVexDatabase.GetSetting(kConstructionSpeedUpMultiplierSetting));
				settingValue = PelneVexDatabase.GetSetting(costCurveSetting);
			}
			else if (_fastFinishType == FastFinishType.POI)
			{
				settingValue = PelneVexDatabase.GetSetting(kPoiSpeedUpCurveSetting);
				_multiplier = (float)(PelneVexDatabase.GetSetting(kPoiSpeedUpMultiplierSetting));
			} 
			else if (_fastFinishType == FastFinishType.EVENT_GEODE)
			{
				settingValue = PelneVexDatabase.GetSetting(kEventGeodeSpeedUpCurveSetting);
				_multiplier = (float)(PelneVexDatabase.GetSetting(kEventGeodeSpeedUpMultiplierSetting));
			}
			
			if (settingValue != null)
			{
				// Example: a stringValue of "1.5;0.2;3;0" becomes {1.5f, 0.2f, 3f, 0f}. Parsing
				// uses the invariant culture, so '.' is the decimal point on every device locale;
				// a non-numeric entry makes float.Parse throw.
				string[] coeffStrings = settingValue.stringValue.Split(separators);
				_speedupCostCurveCoefficients = Array.ConvertAll(coeffStrings, s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		public void CustomUpdate()
		{
			// Skipped while the component or its object is inactive; the update registration
			// itself stays in place.
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return;
			}
			// Defaults to idle, so an unset IsIdle keeps the pick hidden.
			bool _isIdle = true;
			if (IsIdle != null)
			{
				IsIdle(out _isIdle);
			}
			if (GetTime != null)
			{
				// The pick's timer is only written when either value has changed since the last
				// frame.
				GetTime(out currentCountdownDuration, out currentCountdownEndTime);
				if (_pick != null)
				{
					if (_pick.Duration != currentCountdownDuration || _pick.EndTime != currentCountdownEndTime)
					{
						_pick.EndTime = currentCountdownEndTime;
						_pick.Duration = currentCountdownDuration;
					}
				}
			}

			// The idle or polluted state removes the pick, but the window handling further down
			// still runs.
			if (_isIdle || gameObject.layer == _pollutedLayer) // Idle or Polluted state
			{
				if (_pick != null)
				{
					_pick.Remove();
					_pick = null;
				}
			}
			else if(!SpeedSeedVisitUsed) // Has something to work on
			{
				// This branch is skipped once a speed seed was used on a visit; no new pick is
				// spawned, though an existing one is not removed here.
				if (HideGuitarPick)
				{
					if (_pick != null)
					{
						_pick.Remove();
						_pick = null;
					}
				}
				else
				{
					// A pick is spawned only when no prompt window is open, because
					// ShowFastFinishPrompt removes the pick and it must not reappear under the
					// window.
					if (_pick == null && _pickWindow == null)
					{
						if (StartPick != null)
						{
							StartPick();
						}
						var pickManager = SVGuitarPickManager.Instance;
						GameObject pickClickTarget = null;
	
						_pick = pickManager.SpawnPick(currentCountdownDuration, currentCountdownEndTime,
								_anchor != null ? _anchor : transform, YOffset,
								_pickIconName, pickClickTarget);
						if (_pick != null)
						{
							_pick.SetQueueItemIcons(_pickQueueIconNames);
							_pick.forceAlwaysReady = _forcePickAlwaysReady;
							// On a neighbour visit the follow component is capped at half scale.
							if (SVGameManager.VisitMode)
							{
								var pickFollow = _pick.GetComponent<SVUIFollowTarget>();
								if (pickFollow != null)
								{
									pickFollow.MaxScale = .5f;
								}
							}
	
							if (_pickIconAnim != null) { _pick.IconAnimationClip = _pickIconAnim; }
							if (_readyPickIconAnim != null) { _pick.ReadyAnimationClip = _readyPickIconAnim; }
							if (_readyPickIconName != null) { _pick.ReadyIconName = _readyPickIconName; }

							// The click handler is attached only when there is something to call;
							// OnGuitarPickClicked invokes both the action and the touch delegate.
							if (_pickAction != null || _optionalTouchDelegate != null)
							{
								_pick.ClickHandler += OnGuitarPickClicked;
							}
	
							if (_disablePickCollider)
							{
								// This goes through the manager instance rather than this pick.
								SVGuitarPickManager.Instance.disablePickClicking();
							}
							_pick.HidePick = HideGuitarPick;
						}
					}
				}
			}
	
			// Timer has expired - get out of the way
			if (_pickWindow != null)
			{
				// Example: shown at t=1000 with the countdown ending at 1020, the window closes at
				// 1008 if the game is in its default state; outside visits it also closes once
				// GetSecondsLeft reaches 1 or 0. A value of -1 means GetTime is unset and never
				// triggers that branch.
				if( (!SVGameManager.VisitMode && GetSecondsLeft ( ) != -1 && GetSecondsLeft ( ) <= 1) || ( SVTime.CurrentUnix ( ) >= _destroyWidgetTime && (SVGameStateManager.Instance.CurrentState ( ) == SVGameStateManager.Instance.defaultGameState) ) )
				{
					PickWindowManager.Instance.ShutdownPickWindow ( );
				}
			}

			// Runs every frame while either part exists; UpdateFastFinishWidget calls Dismiss when
			// the window is gone, which clears leftover content.
			if( _pickWindow != null || _pickWindowContent != null )
			{
				UpdateFastFinishWidget ( );
			}
		}

		/// <summary>
		/// The base Setup runs first, then the text settings that SetupFastFinishWidget and
		/// UpdateFastFinishWidget read are stored.
		/// </summary>
		public virtual void Setup(string bodyTextLocKey, string currency, int overrideCost, Dictionary<string, object> bodyTextLocReplacements = null, string picURL = null, string itemDescription = null, bool isTitleBoosted = false, string titleKeyOverride=null)
		{
			Setup(currency, overrideCost);
			_bodyTextLocKey = bodyTextLocKey;
			_bodyTextReplacements = bodyTextLocReplacements;
			_picURL = picURL;
			_ItemDescription = itemDescription;
			_IsTitleBoosted = isTitleBoosted;
			_TitleKeyOverride = titleKeyOverride;
		}

		public virtual void Setup(FastFinishParams fastFinishParams)
		{
			Setup(fastFinishParams.FinishCurrency, fastFinishParams.FinishCostOverride);
			_bodyTextLocKey = fastFinishParams.BodyTextLocKey;
			_bodyTextReplacements = fastFinishParams.BodyTextReplacements;
			_picURL = fastFinishParams.PicURL;
			_ItemDescription = fastFinishParams.ItemDescription;
			_IsTitleBoosted = fastFinishParams.IsTitleBoosted;
			_TitleKeyOverride = fastFinishParams.TitleKeyOverride;
		}
		
		public override void ShowFastFinishPrompt(string prefab = "UIPrefabFolder/PickWindowFastFinish")
		{
			// Loading and instantiation are deferred inside the lambda, so nothing is created when
			// a window already exists or a speed seed was used.
			ShowFastFinishPrompt( () => { return Instantiate(SVAssetManager.Load<GameObject>(prefab)); } );
		}

		public virtual void ShowFastFinishPrompt(GameObject prefab)
		{
			ShowFastFinishPrompt( () => { return Instantiate(prefab); } );
		}

		//Show the panel without the guitar pick
		protected void ShowFastFinishPrompt(Func<GameObject> makePickWindowContentPredicate)
		{
			if( SpeedSeedVisitUsed ) return;
			
			// If a window is already open it is reused, but the display time is still extended and
			// the widget is set up again.
			if(_pickWindow == null)
			{
				_pickWindowContent = makePickWindowContentPredicate( );
				if(_pickWindowContent)
				{
					_pickWindow = PickWindowManager.Instance.Create(_pickWindowContent, _anchor != null ? _anchor : transform, YOffset);
					// If the manager yields no window, Dismiss destroys the content just
					// instantiated.
					if(_pickWindow == null) { Dismiss(); }
				}
			}
			
			
			// Example: at t=1000 the widget would stay until 1008, but a countdown ending at 1005
			// trims that to 1005.
			_destroyWidgetTime = SVTime.CurrentUnix() + _widgetDisplayTime;
			
			//Trim the destroy duration if the item timer ends before the widget display will
			if( _destroyWidgetTime > currentCountdownEndTime ) _destroyWidgetTime = currentCountdownEndTime;
			
			if( _pickWindow != null )
			{
				SetupFastFinishWidget ( );
				UpdateFastFinishWidget ( );
			}
		
			// The pick is removed because the window replaces it; CustomUpdate will not respawn it
			// while _pickWindow exists.
			if(_pick != null)
			{
				_pick.Remove();
				_pick = null;
			}
		}

		public int GetFastFinishCost()
		{
			// Clamped so an expired timer is priced as zero seconds left.
			int secondsUntilComplete = Mathf.Max(0, (int)SVTime.SecondsUntil(currentCountdownEndTime));

			return GetFastFinishCostWithOverride(secondsUntilComplete);
		}

		public static int GetFrenzyBoostFastFinishCost()
		{
			return (int)PelneVexDatabase.GetSetting("FrenzyBoostFastFinishOverride");
		}

		public float GetProgress()
		{
			int secondsLeft = GetSecondsLeft();
			// Example: duration 100 with 25 seconds left gives 0.75; -1 (no GetTime) gives 0.
			return (secondsLeft >= 0) ? (currentCountdownDuration - secondsLeft)/(float)currentCountdownDuration : 0f;
		}
		
		public int GetSecondsLeft()
		{
			if(GetTime != null)
			{
				// As a side effect this refreshes the base countdown fields.
				GetTime(out currentCountdownDuration, out currentCountdownEndTime);
				int returnSeconds = Mathf.Max(0, (int)SVTime.SecondsUntil(currentCountdownEndTime));
				return returnSeconds;
			}
			return -1;
		}
		
		public bool IsWorking()
		{
			// Uses the same idle default as CustomUpdate, so an unset IsIdle means not working.
			bool _isIdle = true;
			if(IsIdle != null)
			{
				IsIdle(out _isIdle);
			}
			return !_isIdle;
		}

		public void OnGuitarPickClicked()
		{
			if(_pickAction != null)
			{
				_pickAction();
			}
			if(_optionalTouchDelegate != null) {
				// A synthetic tap event is built so the touch delegate reacts as if touched
				// directly.
				_optionalTouchDelegate.OnTouch(new SVTapEvent(new TapGesture()));
			}
		}

		void PerformFastFinish(SVButtonCallDelegate del)
		{
			// The button handler closes the window before pricing. The currency is taken through
			// ConfirmCurrencyDeduction, and the finish only runs in its callback.
			if(_pickWindow == null) { return; }
			var window = _pickWindow.GetComponent<PickWindow>();
			if(window != null)
			{
				window.DismissAction();
			}
			int secondsUntilComplete = (int)SVTime.SecondsUntil(currentCountdownEndTime);
			int cost = 1;
			if (_fastFinishType == FastFinishType.DEFAULT)
			{
				cost = GetFastFinishCostWithOverride(secondsUntilComplete);
			}
			else
			{
				// Requires at least four coefficients, which the curve setting must supply for any
				// non-DEFAULT type.
				cost = GetFastFinishCost(secondsUntilComplete, _speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1],
					_speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier);
			}
			
			if (SVPlayer.Instance != null)
			{
				InventoryHelper.ConfirmCurrencyDeduction(currencyType, cost, InventoryHelper.Currency, "FastFinish", () =>
	   				{
	  					PerformFastFinishAction(); 
	   				});
			}
		}

		/// <summary>
		/// Repeats the DEFAULT/curve split from pricing, so the finish uses the same curve the
		/// player was charged by.
		/// </summary>
		void PerformFastFinishAction()
		{
			if (_fastFinishType == FastFinishType.DEFAULT)
			{
				PerformFastFinish();
			}
			else
			{
				PerformFastFinish(_speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1], _speedupCostCurveCoefficients[2],
					_speedupCostCurveCoefficients[3], _multiplier);
			}
		}

		/// <summary>
		/// Needs no window and always prices through the base override cost, whatever the type.
		/// </summary>
		public void PerformHeadlessFastFinish()
		{
			int secondsUntilComplete = (int)SVTime.SecondsUntil(currentCountdownEndTime);
			int cost = GetFastFinishCostWithOverride(secondsUntilComplete);
			if(SVPlayer.Instance != null)
			{
				InventoryHelper.ConfirmCurrencyDeduction(currencyType, cost, InventoryHelper.Currency, "FastFinish", () => 
					{ 
						PerformFastFinish(); 
					});
			}
		}		

		bool cleanUpSocialPicRef = false;
		/// <summary>
		/// Waits for the picture load, then gives up if the prompt was dismissed in the meantime.
		/// The first texture it adds bumps the shared ref count once. cleanUpSocialPicRef lets OnDestroy
		/// release that count.
		/// </summary>
		IEnumerator setPic()
		{
			if(_picURL == null) { yield break; }
			SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(_picURL);
			if(imageHandle == null) { yield break; }
			bool loadDone = false;
			imageHandle.LoadTexture(delegate()
			{
				loadDone = true;
			});
			// Waits one frame at a time until LoadTexture's callback sets the flag.
			while(!loadDone) { yield return null; }
			if(imageHandle.Texture == null || _pickWindowContent == null) { yield break; }
			GameObject go = UIHelper.FindInChildren(_pickWindowContent, "PicAnchor");
			if(go != null)
			{
				GameObject headGo = UIHelper.FindInChildren(_pickWindowContent, "DefaultHead");
				if(headGo != null)
				{
					headGo.SetActive(false);
				}
				// A depth of Int32.MaxValue draws the picture above the other widgets under
				// PicAnchor.
				UITexture tex = NGUITools.AddWidget<UITexture>(go, Int32.MaxValue);
				tex.material = new Material(Shader.Find("Unlit/Transparent Colored"));
				tex.material.mainTexture = imageHandle.Texture;
				tex.transform.localScale = new Vector3(75f, 75f, 1f);
				// The flag guards the increment so repeated loads add only one reference, which
				// OnDestroy releases.
				if (!cleanUpSocialPicRef)
				{
					SVSocialPictureCache.Handle.TextureRefCount++;
					cleanUpSocialPicRef = true;
				}
			}
		}

		public void OnDisable()
		{
			if(_pick != null)
			{
				Destroy(_pick.gameObject);
			}
		}

		/// <summary>
		/// Clearing _pick lets the next CustomUpdate spawn a fresh pick that picks up the current
		/// icon and flags.
		/// </summary>
		public void RefreshPick()
		{
			if(_pick != null)
			{
				Destroy(_pick.gameObject);
				_pick = null;
			}
		}

		void SetupFastFinishWidget()
		{
			if(_picURL != null)
			{
				StartCoroutine(setPic());
			}
			GameObject go = null;
			// Buttons and labels are located by child name; a missing child simply leaves that
			// feature unwired.
			if (null != (go = UIHelper.FindInChildren(_pickWindowContent, "btn-action")))
			{
				var fastFinishDelegate = go.GetComponent<SVButtonCallDelegate>();
				if(fastFinishDelegate)
				{
					fastFinishDelegate.OnActivateMethod = PerformFastFinish;
				}
			}
			
			UILabel lbl = null;
			if (null != (go = UIHelper.FindInChildren(_pickWindowContent, "lbl-FinishForZ")))
			{
				lbl = go.GetComponent<UILabel>();
			}
			if (lbl != null)
			{
				// This label is set once with a fixed amount of 1; the live cost goes into
				// lbl-FinishForY in UpdateFastFinishWidget.
				lbl.text = ZLoc.T2("Dialogs", "FastFinish_Finish", "amount", 1);
			}
			
			GameObject boostedContainerGo = null;
			GameObject regularContainerGo = null;
			GameObject titleContainerGo = _pickWindowContent;
			// When both title containers exist, only the one matching _IsTitleBoosted is shown and
			// the title label is searched there; otherwise the whole content is searched.
			if (UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer") != null && UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer") != null)
			{
				regularContainerGo = UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer");
				boostedContainerGo = UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer");
				regularContainerGo.SetActive(!_IsTitleBoosted);
				boostedContainerGo.SetActive(_IsTitleBoosted);
				titleContainerGo = _IsTitleBoosted ? boostedContainerGo : regularContainerGo;
			}
			
			//Setup Finish Title Label
			lbl = null;
			if (null != (go = UIHelper.FindInChildren(titleContainerGo, "lbl-FinishTitle")))
			{
				lbl = go.GetComponent<UILabel>();
			}
			if (lbl != null)
			{
				int secondsUntilComplete = Mathf.Max(0, (int)SVTime.SecondsUntil(currentCountdownEndTime));
				string formattedCurrentCountdownTimeRemaining = SVTime.SecondsAsFormattedString(secondsUntilComplete, Int32.MaxValue, "dhms%");
				if (_bodyTextReplacements == null)
				{
					_bodyTextReplacements = new Dictionary<string, object>();
				}

				// The time string is stored under "time" in the replacements that the body and
				// title texts share.
				_bodyTextReplacements["time"] = formattedCurrentCountdownTimeRemaining;
				var speedUpIconVictim = string.Empty; 
				
				if (SVGameManager.VisitMode)
				{
					speedUpIconVictim = "FastFinish_SpeedSeedTitle_FF";
				}
				else
				{
					// Key choice: a visit always uses the FF title; otherwise the boosted or
					// regular key, replaced by any non-empty _TitleKeyOverride.
					speedUpIconVictim = _IsTitleBoosted ? "FastFinish_SpeedSeedTitle_Boosted" : "FastFinish_SpeedSeedTitle";
					
					if (!string.IsNullOrEmpty(_TitleKeyOverride))
					{
						speedUpIconVictim = _TitleKeyOverride;
					}
				}

				lbl.text = ZLoc.T("Dialogs", speedUpIconVictim, _bodyTextReplacements);
				
			}

			//Sets Animal Count on FF window
			if (null != (go = UIHelper.FindInChildren(_pickWindowContent, "lbl-AnimalsCount")))
			{
				var animalLabel = go.GetComponent<SVLocLabel>();
				if (animalLabel != null)
				{
					var animalProto = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);
					if (animalProto != null)
					{
						var ruinProto = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(animalProto.ruinId);
						// Example: 3 world entities in the group plus 1 with the ruin id gives
						// count 4; 5 group protos plus 1 for an existing ruin proto gives total 6.
						int ruinCount = ruinProto == null ? 0 : 1;
						int uomCount = SVEntitiesManager.GetWorldEntitiesByProtoId(animalProto.ruinId).Count;
						int worldCount = SVEntitiesManager.GetWorldEntitiesByGroupName(animalProto.groupName).Count;
						int neighborCount = PelneVexDatabase.GetDataByType<ProtoMill>(true).Values.Where<ProtoMill>(x => x.groupName == animalProto.groupName).Count() + ruinCount;
						animalLabel.Localize("count", worldCount + uomCount, "total", neighborCount);
					}
				}
			}
			
			// Transform.Find with a plain name searches direct children only, unlike the
			// FindInChildren lookups above.
			Transform seedTransform = _pickWindowContent.gameObject.transform.Find("btn-seed");
			var seedButton = seedTransform ? seedTransform.gameObject : null;

			if (seedButton)
			{
				var seedDelegate = seedButton.GetComponent<SVButtonCallDelegate>();
				if (seedDelegate)
				{
					seedDelegate.OnActivateMethod = PerformSpeedSeed;
				}
			}

			Transform storeTransform = _pickWindowContent.gameObject.transform.Find("btn-market");
			var storeButton = storeTransform ? storeTransform.gameObject : null;

			if( storeButton )
			{
				var storeDelegate = storeButton.GetComponent<SVButtonCallDelegate>();
				if( storeDelegate )
				{
					storeDelegate.OnActivateMethod = PerformOpenMarket;
				}
	
				//Setup Animal Text in Store Button
				var storeButtonText = storeButton.GetComponentInChildren<SVLocLabel>();
				if (storeButtonText != null)
				{
					var animalProto = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);
					if (animalProto != null)
					{
						storeButtonText.Localize("animalName", ZLoc.T("Item", animalProto.groupDisplayName, null));					
					}
				}
			}

			Transform greaseTransform = _pickWindowContent.gameObject.transform.Find("btn-elbowgrease");
			var greaseButton = greaseTransform ? greaseTransform.gameObject : null;

			if (greaseButton)
			{
				var greaseDelegate = greaseButton.GetComponent<SVButtonCallDelegate>();
				if (greaseDelegate)
				{
					greaseDelegate.OnActivateMethod = PerformElbowGrease;
				}
			}

			// The disabled-looking variant gets the same elbow grease handler.
			Transform greaseTransformDisable = _pickWindowContent.gameObject.transform.Find("btn-elbowgrease-disable");
			var greaseButtonDisable = greaseTransformDisable ? greaseTransformDisable.gameObject : null;

			if (greaseButtonDisable)
			{
				var greaseDelegate = greaseButtonDisable.GetComponent<SVButtonCallDelegate>();
				if (greaseDelegate)
				{
					greaseDelegate.OnActivateMethod = PerformElbowGrease;
				}
			}

			var pickWindow = _pickWindow.GetComponent<PickWindow>();
			if(pickWindow!=null)
			{
				// Hooks Dismiss to the window's dismiss action, so closing the window also
				// destroys its content.
				pickWindow.DismissAction += Dismiss;
			}
		}
		
		protected virtual void UpdateFastFinishWidget()
		{
			if(_pickWindow == null)
			{
				Dismiss();
				return;
			}
			int secondsUntilComplete = Mathf.Max(0, (int)SVTime.SecondsUntil(currentCountdownEndTime));
			int cost;
			if (_fastFinishType == FastFinishType.DEFAULT)
			{
				cost = GetFastFinishCostWithOverride(secondsUntilComplete);
			}
			else
			{
				cost = GetFastFinishCost(secondsUntilComplete, _speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1],
					_speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier);
			}
			
			if(_pickWindowContent)
			{
				// The labels are cached between frames; Dismiss clears the caches so a new window
				// looks them up again.
				if(_lblAmount == null)
				{
					GameObject go = UIHelper.FindInChildren(_pickWindowContent, "lbl-CollectX");
					_lblAmount = go ? go.GetComponent<UILabel>() : null;
				}
				if(_lblFinish == null)
				{
					GameObject go = UIHelper.FindInChildren(_pickWindowContent, "lbl-FinishForY");
					_lblFinish = go ? go.GetComponent<UILabel>() : null;
				}
				if(_lblAmount)
				{
					// With zero seconds left the amount label is hidden instead of showing an
					// empty time.
					if (secondsUntilComplete > 0)
					{
						string formattedCurrentCountdownTimeRemaining = SVTime.SecondsAsFormattedString(secondsUntilComplete, 2, "dhms%");
						if (_bodyTextReplacements == null)
						{
							_bodyTextReplacements = new Dictionary<string, object>();
						}

						_bodyTextReplacements["time"] = formattedCurrentCountdownTimeRemaining;
						_lblAmount.gameObject.SetActive(true);
						if (!string.IsNullOrEmpty(_bodyTextLocKey))
						{
							// The body text uses the base class's _locPackage, not "Dialogs",
							// unlike the title.
							_lblAmount.text = ZLoc.T(_locPackage, _bodyTextLocKey, _bodyTextReplacements);
						}
						else
						{
							_lblAmount.text = string.Empty;
						}
					}
					else
					{
						_lblAmount.gameObject.SetActive(false);
					}
				}
				
				GameObject boostedContainerGo = null;
				GameObject regularContainerGo = null;
				GameObject titleContainerGo = _pickWindowContent;
				if (UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer") != null && UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer") != null)
				{
					regularContainerGo = UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer");
					boostedContainerGo = UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer");
					regularContainerGo.SetActive(!_IsTitleBoosted);
					boostedContainerGo.SetActive(_IsTitleBoosted);
					titleContainerGo = _IsTitleBoosted ? boostedContainerGo : regularContainerGo;
				}

				//Set Finish Title
				GameObject finishTitleGo = UIHelper.FindInChildren(titleContainerGo, "lbl-FinishTitle");
				UILabel lblFinishTitle = finishTitleGo ? finishTitleGo.GetComponent<UILabel>() : null;
				if (lblFinishTitle)
				{
					var speedUpIconVictim = string.Empty; 

					if (SVGameManager.VisitMode)
					{
						speedUpIconVictim = "FastFinish_SpeedSeedTitle_FF";
					}
					else
					{	
						speedUpIconVictim = _IsTitleBoosted ? "FastFinish_SpeedSeedTitle_Boosted" : "FastFinish_SpeedSeedTitle";

						if (!string.IsNullOrEmpty(_TitleKeyOverride))
						{
							speedUpIconVictim = _TitleKeyOverride;
						}
					}
					
					lblFinishTitle.text = ZLoc.T("Dialogs", speedUpIconVictim, _bodyTextReplacements);
				}
				
				if(_lblFinish)
				{
					// The cost is recomputed every frame, so the shown price follows the remaining
					// time.
					_lblFinish.text = ZLoc.T2("Dialogs", "FastFinish_Finish", "amount", cost);
				}
			}
		}
		public void PerformHeadlessElbowGrease()
		{
			// Passes null because the handler never reads its delegate argument.
			PerformElbowGrease (null);
		}
		#region Button delegate functions

		void PerformSpeedSeed(SVButtonCallDelegate del)
		{
			if (SVGameManager.VisitMode)
			{
				// NeighborVisitManager decides whether the seed may be used; on success the flag
				// stops further picks and prompts for this object.
				if( NeighborVisitManager.Instance.UseSpeedSeed( uniqueId, _protoId, _pickWindow.transform.position) )
				{
					SpeedSeedVisitUsed = true;
					var window = _pickWindow.GetComponent<PickWindow>();
					if( window != null )
					{
						window.DismissAction();
					}
					
					if(_pick != null)
					{
						_pick.gameObject.SetActive( false );
						// The HideGuitarPick setter also pushes the flag onto the pick itself.
						HideGuitarPick = true;
					}
				}
			}
			else
			{
				// Eligible players see the intro dialog instead, and no seed is spent on that
				// click.
				if( SpeedSeedIntroDialog.IsEligible() )
				{
					SVUIManager.Instance.OpenCustomDialog<SpeedSeedIntroDialog>();
					return;
				}

				string itemDescriptionId = useSpeedSeed();
				if (itemDescriptionId != null)
				{
					PostFastFinishNotification(itemDescriptionId);
				}
			}
		}

		private string useSpeedSeed()
		{
			string inventoryName = "speedseed";
			int secondsUntilComplete = (int)SVTime.SecondsUntil(currentCountdownEndTime);
			int itemCount = 1;
			SVInventory playerInventory = InventoryHelper.Currency;
			// Exactly one item is removed, then RaiseFastFinish is called with a cost of 0.
			if (playerInventory.GetCount(inventoryName) >= itemCount)
			{
				playerInventory.Remove(inventoryName, itemCount, "UseSpeedSeed", null);
				RaiseFastFinish(secondsUntilComplete, currentCountdownDuration, 0);
				
				// Dereferences _pickWindow, so this path assumes the prompt is open, as it is when
				// its button is pressed.
				var window = _pickWindow.GetComponent<PickWindow>();
				if( window != null )
				{
					window.DismissAction();
				}
			}
			else
			{
				// Records the out-of-currency view before opening the request dialog; returning
				// null skips the notification.
				StatManager.Instance.TrackCount("hud_clicks", "out_of_currency", "view_dialog", "speedup", _ItemDescription, 1);
				SVUIManager.Instance.OpenDialogByName("SpeedSeedRequest");
				return null;
			}
	 		return inventoryName;
		}

		void PerformElbowGrease(SVButtonCallDelegate del)
		{
			if (SVGameManager.VisitMode)
			{
			}
			else
			{
				string itemDescriptionId = useElbowGrease();
				if (itemDescriptionId != null)
				{
					PostFastFinishNotification(itemDescriptionId);
				}
			}
		}

		private string useElbowGrease()
		{
			string inventoryName = "elbowgrease";
			int secondsUntilComplete = (int)SVTime.SecondsUntil(currentCountdownEndTime);
			int itemCount = 1;
			SVInventory playerInventory = InventoryHelper.Currency;
			// Like the speed seed, one item finishes the whole countdown at zero cost; without one
			// the ElbowGrease dialog opens instead.
			if (playerInventory.GetCount(inventoryName) >= itemCount)
			{
				playerInventory.Remove(inventoryName, itemCount, "UseElbowGrease", null);
				RaiseFastFinish(secondsUntilComplete, currentCountdownDuration, 0);
			}
			else
			{
				SVUIManager.Instance.OpenDialogByName( "ElbowGrease" );
				return null;
			}
			return inventoryName;
		}
					
		void PerformOpenMarket(SVButtonCallDelegate del)
		{
			RaiseOpenMarket();
		}

#endregion
	   
		private string uniqueId;
		private string _protoId;
		private bool SpeedSeedVisitUsed = false;
			
		/// <summary>
		/// The proto id defaults to empty; the animal count, the store label and visit speed seeds
		/// look it up.
		/// </summary>
		public void SetUniqueID(string id, string protoId = "")
		{
			uniqueId = id;
			_protoId =  protoId;
		}

		/// <summary>
		/// Every part is null-checked, so a repeated call only clears the label caches again.
		/// </summary>
		public void Dismiss()
		{
			if(_pickWindowContent != null)
			{
				Destroy(_pickWindowContent);
				_pickWindowContent = null;
			}
			if(_pickWindow != null)
			{
				Destroy(_pickWindow.gameObject);
				_pickWindow = null;
			}
			_lblAmount = null;
			_lblFinish = null;
		}
	}

/*
 * Base for prize-box dialogs that show one box per anchor, built from a PrizeBoxV2Info. Setup
 * spawns the boxes and registers them with the PrizeBoxV2Click controller, whose ready event shows
 * the tap label. A click or AutoTap calls OnStartReveal, and Update then polls _rewardControllers
 * to move through the revealing, collecting and closing stages. Stacking more boxes onto the info
 * updates the amount label, and closing runs the callback that was passed to Setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PrizeBoxV2BaseDialog : MonoBehaviour 
{
	public static event System.Action OnPrizeBoxV2Closed;
	protected void RaisePrizeBoxV2Closed()
	{
		if(OnPrizeBoxV2Closed != null)
		{
			OnPrizeBoxV2Closed();	
		}		
	}
	
	public static event System.Action OnPrizeBoxV2DoneRevealing;
	protected void RaiseOnPrizeBoxV2DoneRevealing()
	{
		if(OnPrizeBoxV2DoneRevealing != null)
		{
			OnPrizeBoxV2DoneRevealing();	
		}
		
	}
		
	public const string kSpecialEventID = "PrizeBoxV2Dialog";
	
	/// <summary>
	/// Callback set in Setup and run from OnDialogClosing after the static closed event.
	/// </summary>
	protected System.Action OnDialogCloseAction;
	
	protected PrizeBoxV2Info _prizeBoxInfo;
	
	protected List<KeyValuePair<string, int>> _allPrizes;
	protected string _prefab;
	
	/// <summary>
	/// One slot per anchor; a slot stays null when its anchor, prefab or instance was missing.
	/// </summary>
	protected GameObject[] _prizeBoxes;
	public PrizeBoxV2Click PrizeBoxV2Click;
	public string RevealSFX;
	public string RevealSpecialSFX;
	public string[] specialItemIds;
	public GameObject[] PrizeBoxAnchors;
	public UILabel LabelAmount;
	public GameObject ButtonClose;
	public GameObject LabelTapToOpen;
	public GameObject LabelCollectRewards;
	
	public GameObject RewardContainer;
	public GameObject RewardCellPrefab;
	public string RewardCellPrefabPath;
	
	protected bool _isRevealing;
	
	public bool isRevealing
	{
		get {return _isRevealing;}
	}

	protected bool _isCollecting;

	public float autoTapTime = -1;
	public float autoCollectTime = -1;
	
	protected List<FarmSceneCollectReward> _rewardControllers = new List<FarmSceneCollectReward>(0);

	public virtual void Awake()
	{
		PrizeBoxClick.OnPrizeBoxClicked += OnStartReveal;
		PrizeBoxClick.OnPrizeBoxReadyForClick += HandleOnPrizeBoxReadyForClick;
		
		// Here PrizeBoxV2Click names the type, so these are its static events, not members of the
		// field that shares the name.
		PrizeBoxV2Click.OnPrizeBoxV2ClickReadyForClick += HandleOnPrizeBoxV2ClickReadyForClick;
		PrizeBoxV2Click.OnPrizeBoxV2Clicked += OnStartReveal;
		
		if(RewardCellPrefab == null && !string.IsNullOrEmpty(RewardCellPrefabPath))
		{
			RewardCellPrefab = SVAssetManager.Load<GameObject>(RewardCellPrefabPath);
		}
	}

	private void HandleOnPrizeBoxV2ClickReadyForClick()
	{
		// Forwards to the virtual handler, so subclasses override one method to handle both ready
		// signals.
		HandleOnPrizeBoxReadyForClick();
	}

	public virtual void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		HUDTween.MomentarilyPreventOtherTweens = true;
		
		Vignette.PushState(this.gameObject);
		SVUIManager.Instance.AddFullScreenCollider(this.GetComponent<SVDialog>());
	}
	
	public virtual void OnDestroy()
	{
		PrizeBoxClick.OnPrizeBoxReadyForClick -= HandleOnPrizeBoxReadyForClick;
		PrizeBoxClick.OnPrizeBoxClicked -= OnStartReveal;
		// Set only once Setup has run; this undoes the stacked-event subscription made there.
		if(_prizeBoxInfo != null)
		{
			_prizeBoxInfo.OnPrizeBoxV2Stacked -= HandleOnPrizeBoxV2Stacked;
		}
		
		PrizeBoxV2Click.OnPrizeBoxV2ClickReadyForClick -= HandleOnPrizeBoxV2ClickReadyForClick;
		PrizeBoxV2Click.OnPrizeBoxV2Clicked -= OnStartReveal;
		
		
		HUDTween.MomentarilyPreventOtherTweens = false;
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
	
	public virtual void Update()
	{
		if(_isCollecting)
		{
			bool isDone = true;
			
			// An empty controller list never counts as done, so Update does not close the dialog
			// until cells exist and all of them are collected.
			if(_rewardControllers.Count <= 0)
			{
				isDone = false;
			}
			else
			{
				foreach(FarmSceneCollectReward reward in _rewardControllers)
				{
					if(!reward.Collected)
					{
						isDone = false;
						break;
					}
				}
			}				

			if(isDone)
			{
				StopCoroutine("AutoCollect");
				LabelCollectRewards.gameObject.SetActive(false);
				SVUIManager.Instance.CloseDialog(this.gameObject);
			}
		}
		else if(_isRevealing)
		{
			// check if we can set the dialog to into collect state
			bool isReadyToCollect = true;
			// The base OnStartReveal adds no controllers, so with an empty list this check passes
			// at once and the dialog enters collecting right after the reveal starts.
			foreach(FarmSceneCollectReward reward in _rewardControllers)
			{
				if(!reward.ReadyToCollect)
				{
					isReadyToCollect = false;
					break;
				}
			}
			
			if(isReadyToCollect)
			{
				_isCollecting = true;
				LabelTapToOpen.SetActive(false);
				LabelCollectRewards.SetActive(true);
				
				RaiseOnPrizeBoxV2DoneRevealing();
				if(autoCollectTime >= 0.0f)
				{
					StartCoroutine("AutoCollect");
				}
			}
		}
	}

	protected virtual void HandleOnPrizeBoxReadyForClick()
	{
		if(LabelTapToOpen != null)
		{
			LabelTapToOpen.SetActive(true);			
		}
	}
	
	protected virtual void HandleOnPrizeBoxV2Stacked ()
	{
		if(LabelAmount != null)
		{
			// Shows the info's current stack count, e.g. stacking a second box sets the label to
			// the localized text for 2.
			LabelAmount.text = ZLoc.T2("Dialogs", "PrizeBox_Amount", "amount", WellezoConvert.ToStringInvariant(_prizeBoxInfo.StackCount));
		}
	}
	
	public virtual void Setup(PrizeBoxV2Info prizeBox, System.Action onDialogClose)
	{
		_prizeBoxInfo = prizeBox;
		_prizeBoxInfo.OnPrizeBoxV2Stacked += HandleOnPrizeBoxV2Stacked;
		OnDialogCloseAction = onDialogClose;
		
		_allPrizes = prizeBox.Prizes;
		_prefab = prizeBox.PrizeBox.prizeBoxPrefab;
		
		if(ButtonClose != null)
		{
			ButtonClose.SetActive(false);
		}
		
		_prizeBoxes = new GameObject[PrizeBoxAnchors.Length];
		if(PrizeBoxAnchors != null && PrizeBoxAnchors.Length > 0 && !string.IsNullOrEmpty(_prefab))
		{
			for(int i = 0; i < PrizeBoxAnchors.Length; i++)
			{
				GameObject PrizeBoxAnchor = PrizeBoxAnchors[i];
				if(PrizeBoxAnchor == null)
				{
					continue;	
				}
				
				UIHelper.RemoveAllChildren(PrizeBoxAnchor);
				
				// The same prefab is loaded again for every anchor; a failed load or instantiation
				// skips that anchor only.
				GameObject prizeBoxPrefab = SVAssetManager.Load<GameObject>(_prefab);
				if(prizeBoxPrefab == null)
				{
					continue;	
				}
				
				GameObject prizeBoxObject = NGUITools.AddChild(PrizeBoxAnchor, prizeBoxPrefab);
				if(prizeBoxObject == null)
				{
					continue;	
				}
				
			
				_prizeBoxes[i] = prizeBoxObject;
				if(PrizeBoxV2Click != null)
				{
					PrizeBoxV2 pb = prizeBoxObject.GetComponent<PrizeBoxV2>();
					if(pb != null)
					{
						// AddPrizeBoxV2 runs the box's own Setup, which may report ready before
						// the controller is listening. That is why readiness is checked explicitly
						// after the loop.
						PrizeBoxV2Click.AddPrizeBoxV2(pb);
					}
				}
			}
			
			if(PrizeBoxV2Click != null)
			{
				PrizeBoxV2Click.CheckForClickReady();
			}
		}

		// The tap label is not turned on here; the ready handlers show it once every box can be
		// clicked.
		LabelCollectRewards.SetActive(false);
		
		UIHelper.DestroyPlaceholders(this.gameObject);
		
		if(autoTapTime >= 0.0f)
		{
			StartCoroutine("AutoTap");  
		}
	}

	protected virtual void OnDialogClosing()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
		
		if(Application.isPlaying)
		{
			RaisePrizeBoxV2Closed();
		}
		
		if(OnDialogCloseAction != null)
		{
			OnDialogCloseAction();
		}
		
		// The vignette pushed in Start is popped last, after the caller's callback has run.
		Vignette.PopState(this.gameObject);
		
	}
	
	protected IEnumerator AutoTap()
	{
		yield return new WaitForSeconds(autoTapTime);
		if(_prizeBoxes != null)
		{
			// Sends OnClick to every spawned box instead of calling OnStartReveal directly; the
			// _isRevealing guard in OnStartReveal stops a second start.
			foreach(GameObject pb in _prizeBoxes)
			{
				if(pb != null)
				{
					pb.BroadcastMessage("OnClick");	
				}
			}
		}
		else
		{
			OnStartReveal();
		}
	}
	
	protected IEnumerator AutoCollect()
	{
		yield return new WaitForSeconds(autoCollectTime);
		List<FarmSceneCollectReward> rewards = new List<FarmSceneCollectReward>(_rewardControllers);
		while(rewards.Count > 0)
		{
			FarmSceneCollectReward reward = rewards[UnityEngine.Random.Range(0, rewards.Count)];
			rewards.Remove(reward);

			if(reward != null)
			{
				reward.OnCollide(null);
				rewards.Remove(reward);
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.15f));
			}
		}
	}
	
	public virtual void OnStartReveal()
	{
		if(_isRevealing)
		{
			return;
		}
		
		// Marks the shared info as opened before anything else; the base reveal itself only plays
		// the sound and shows the close button.
		_prizeBoxInfo.IsOpen = true;
		_isRevealing = true;
		StopCoroutine("AutoTap");
		
		// Play SFX
		string soundname = RevealSFX;
		if(!string.IsNullOrEmpty(RevealSpecialSFX))
		{
			foreach(KeyValuePair<string, int> kvp in _allPrizes)
			{
				// specialItemIds must be non-null whenever RevealSpecialSFX is set, and one
				// matching prize is enough to switch the sound.
				if(System.Array.Exists<string>(specialItemIds, delegate(string s) { return kvp.Key == s; }))
				{
					soundname = RevealSpecialSFX;
					break;
				}
			}
		}
		if(!string.IsNullOrEmpty(soundname))
		{
			TormeVexNotifications.RaiseSound(soundname);
		}
		
		if(ButtonClose != null)
		{
			ButtonClose.SetActive(true);
		}
		
	}
}

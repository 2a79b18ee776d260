/*
 * Runs a prize-box dialog in three stages. Setup records the prizes and spawns the closed box. A
 * tap, from the static PrizeBoxClick event or the AutoTap timer, calls OnStartReveal, which plays
 * a sound and spawns one reward cell per prize. Update then polls those cells every frame to move
 * from revealing to collecting, and finally closes the dialog. The _isRevealing and _isCollecting
 * flags gate each stage, and the static OnPrizeBoxDoneRevealing and OnPrizeBoxClosed events tell
 * outside listeners when the last two stages are reached.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PrizeBoxDialog : MonoBehaviour
{
	/// <summary>
	/// Static, so every listener hears every dialog instance; it is raised from OnDialogClosing
	/// only while the application is playing.
	/// </summary>
	public static event System.Action OnPrizeBoxClosed;
	private void RaisePrizeBoxClosed()
	{
		if (OnPrizeBoxClosed != null)
		{
			OnPrizeBoxClosed();
		}
	}	

	public static event System.Action OnPrizeBoxDoneRevealing;
	private void RaiseOnPrizeBoxDoneRevealing()
	{
		if(OnPrizeBoxDoneRevealing != null)
		{
			OnPrizeBoxDoneRevealing();
		}
	}
	
	/// <summary>
	/// Fallback special-event id, cleared on close when specificEventId is empty.
	/// </summary>
	public const string kSpecialEventID = "PrizeBoxDialog";

	public string specificEventId = string.Empty;

	public string RevealSFX;
	public string RevealSpecialSFX;
	public string[] specialItemIds;
	public UILabel LabelAmount;
	public UnityEngine.GameObject PrizeBoxAnchor;
	public UnityEngine.GameObject ButtonClose;
	public UnityEngine.GameObject LabelTapToOpen;
	public UnityEngine.GameObject LabelCollectRewards;

	public UnityEngine.GameObject RewardContainer;
	public UnityEngine.GameObject RewardCellPrefab;
	public string RewardCellPrefabPath;

	/// <summary>
	/// A negative value turns the automatic tap or collect off; zero or more is the delay in
	/// seconds before it runs.
	/// </summary>
	public float autoTapTime = -1;
	public float autoCollectTime = -1;

	private bool _isRevealing;
	private bool _isCollecting;
	
	protected List<FarmSceneCollectReward> _rewardControllers = new List<FarmSceneCollectReward>(0);

	protected GameObject _prizeBox;
	protected int _amount;
	protected string _icon;
	protected string _prefab;
	protected List<KeyValuePair<string, int>> _allPrizes;

	public bool isRevealing
	{
		get {return _isRevealing;}
	}

	private void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the static event does not keep calling a
		// destroyed dialog.
		PrizeBoxClick.OnPrizeBoxClicked += OnStartReveal;
		if(RewardCellPrefab == null && !string.IsNullOrEmpty(RewardCellPrefabPath))
		{
			// An inspector reference wins; the path is loaded only when no prefab was assigned.
			RewardCellPrefab = SVAssetManager.Load<GameObject>(RewardCellPrefabPath);
		}
	}

	private void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		HUDTween.MomentarilyPreventOtherTweens = true;
		// The vignette state pushed here is popped in OnDialogClosing. The HUD disperse tween
		// raised above is reset both on closing and in OnDestroy.
		Vignette.PushState(this.gameObject);
		SVUIManager.Instance.AddFullScreenCollider(this.GetComponent<SVDialog>());
	}

	protected virtual void OnDialogClosing()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
		Vignette.PopState(this.gameObject);
		if(Application.isPlaying)
		{
			RaisePrizeBoxClosed();
		}

		if(SVSpecialEventManager.Instance != null)
		{
			string eventId = string.IsNullOrEmpty(specificEventId) ? kSpecialEventID : specificEventId;
			SVSpecialEventManager.Instance.ClearSeen(eventId, SVSpecialEventPriority.EVENT_MANAGER);
		}
	}

	private void OnDestroy()
	{
		PrizeBoxClick.OnPrizeBoxClicked -= OnStartReveal;
		HUDTween.MomentarilyPreventOtherTweens = false;
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}

	// Rearrange/adjust the current list of rewards and the reveal prefab set up to support another reward and play the new reveal animation
	public void AddAdditionalPrizes(List<KeyValuePair<string, int>> extraPrizes)
	{
		if(extraPrizes == null || extraPrizes.Count == 0)
		{
			return;
		}

		// _allPrizes is the same list object that was handed to Setup, so this also grows the
		// caller's list. Setup must have run first, otherwise _allPrizes is null. The amount grows
		// by the number of new entries, e.g. 3 plus 2 extra gives 5, and Setup then rebuilds the
		// box and shows the tap label again.
		_allPrizes.AddRange(extraPrizes);
		Setup(_amount+extraPrizes.Count, _icon, _prefab, _allPrizes);
	}
	
	public virtual void Setup(int amount, string icon, string prefab, List<KeyValuePair<string, int>> allPrizes)
	{
		// An empty prize list leaves every field and the UI as they were, so no box is shown and
		// no auto-tap starts.
		if(allPrizes.Count == 0)
		{
			return;
		}

		_amount = amount;
		_icon = icon;
		_prefab = prefab;
		_allPrizes = allPrizes;
		if(ButtonClose != null)
		{
			ButtonClose.SetActive(false);
		}
		if(LabelAmount != null)
		{
			LabelAmount.text = ZLoc.T2("Dialogs", "PrizeBox_Amount", "amount", WellezoConvert.ToStringInvariant(amount));
		}
		if(PrizeBoxAnchor != null && !string.IsNullOrEmpty(_prefab))
		{
			// Clearing the anchor first keeps a second Setup call, as from AddAdditionalPrizes,
			// from stacking two box instances.
			UIHelper.RemoveAllChildren(PrizeBoxAnchor);
			GameObject prizeBoxPrefab = SVAssetManager.Load<GameObject>(_prefab);
			_prizeBox = NGUITools.AddChild(PrizeBoxAnchor, prizeBoxPrefab);
		}

		LabelTapToOpen.SetActive(true);
		LabelCollectRewards.SetActive(false);
		
		UIHelper.DestroyPlaceholders(this.gameObject);

		if(autoTapTime >= 0.0f)
		{
			// Started by name so that OnStartReveal can cancel it with StopCoroutine("AutoTap")
			// when the player taps first.
			StartCoroutine("AutoTap");  
		}
	}

	private void Update()
	{
		// Collecting is checked before revealing because both flags stay true once collecting
		// starts.
		if(_isCollecting)
		{
			bool isDone = true;
			foreach(FarmSceneCollectReward reward in _rewardControllers)
			{
				if(!reward.Collected)
				{
					isDone = false;
					break;
				}
			}

			// With no reward controllers the loop finds nothing uncollected, so the dialog closes
			// on the first collecting frame.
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
			foreach(FarmSceneCollectReward reward in _rewardControllers)
			{
				if(!reward.ReadyToCollect)
				{
					isReadyToCollect = false;
					break;
				}
			}

			// An empty controller list also counts as ready, so a reveal that spawned no cells
			// passes straight to collecting.
			if(isReadyToCollect)
			{
				_isCollecting = true;
				LabelTapToOpen.SetActive(false);
				LabelCollectRewards.SetActive(true);

				RaiseOnPrizeBoxDoneRevealing();

				if(autoCollectTime >= 0.0f)
				{
					StartCoroutine("AutoCollect");
				}
			}
		}
	}

	private IEnumerator AutoTap()
	{
		yield return new WaitForSeconds(autoTapTime);
		if(_prizeBox != null)
		{
			// Sending OnClick to the box follows the same path as a real tap; the reveal is
			// started directly only when no box exists.
			_prizeBox.BroadcastMessage("OnClick");
		}
		else
		{
			OnStartReveal();
		}
	}

	private IEnumerator AutoCollect()
	{
		yield return new WaitForSeconds(autoCollectTime);
		// Works on a copy, so picked entries can be removed to randomise the order without
		// changing _rewardControllers. Each pick is collected through OnCollide(null) and followed
		// by a 0.05–0.15 s pause; a null entry is dropped with no pause.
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
		// Stops a second tap or a late auto-tap from starting the reveal twice.
		if(_isRevealing)
		{
			return;
		}
		
		_isRevealing = true;
		StopCoroutine("AutoTap");
		
		if(LabelAmount != null)
		{
			LabelAmount.gameObject.SetActive(false);
		}

		// Play SFX
		string soundname = RevealSFX;
		if(!string.IsNullOrEmpty(RevealSpecialSFX))
		{
			foreach(KeyValuePair<string, int> kvp in _allPrizes)
			{
				// Array.Exists throws on a null array, so specialItemIds must be set whenever
				// RevealSpecialSFX is. A single special prize anywhere in the list is enough to
				// switch the sound.
				if(Array.Exists<string>(specialItemIds, delegate(string s) { return kvp.Key == s; }))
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
		
		// Set up reward stuff
		if(RewardContainer != null && _allPrizes.Count > 0)
		{
			// pick a prefab with a bunch of children that have transforms that we can use
			int numItems = Mathf.Min(_allPrizes.Count, 20);
			
			// The container's child numbered by the capped prize count is used as the layout, e.g.
			// 3 prizes pick child 3. Prizes beyond the 20th get no cell.
			GameObject prizeBag = UIHelper.GetChildByNumber(RewardContainer, numItems);
			
			if(prizeBag != null)
			{
				prizeBag.SetActive(true);
				
				// get the transforms and add them to a list
				int i = 0;
				List<Vector3> destinations = new List<Vector3>(0);
				for(i = 0; i < numItems; i++)
				{
					// Layout child i+1 gives one slot position; a missing child yields the local
					// origin instead.
					GameObject desc = UIHelper.GetChildByNumber(prizeBag, i+1);
					
					Vector3 v = Vector3.zero;
					if(desc != null)
					{
						v = desc.transform.localPosition;
					}
					
					destinations.Add(v);
				}
				
				// order the items by position on screen - always a row for the UI, so we just care about x co-ord
				destinations.Sort(delegate(Vector3 a, Vector3 b){return a.x.CompareTo(b.x);});
				
				// instantiate rewards
				i = 0;
				foreach(KeyValuePair<string, int> reward in _allPrizes)
				{					
					// RewardCellPrefab must carry a FarmSceneCollectReward component, because that
					// component is used below without a null check.
					GameObject rewardController = UnityEngine.Object.Instantiate(RewardCellPrefab) as GameObject;
					rewardController.transform.parent = prizeBag.transform;
					rewardController.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					rewardController.transform.localScale = Vector3.one;
					
					FarmSceneCollectReward fsRewarController = rewardController.GetComponent<FarmSceneCollectReward>();
					
					int rewardAmount = reward.Value;
					// Prize i goes to the i-th slot from the left with a start delay of i*0.2 s,
					// so with 3 prizes the cells start at 0, 0.2 and 0.4 s.
					fsRewarController.Setup(reward.Key, rewardAmount, destinations[i], i*0.2f, false);
					
					_rewardControllers.Add(fsRewarController);
					i++;
					
					if(i >= numItems)
					{
						break;
					}
				}
			}
		}
	}
}

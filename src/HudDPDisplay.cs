/*
 * Shows the combined amount of the special-cost currencies on the HUD. Awake reads the currency
 * names and the lowest unlock level among them, and the display stays hidden until the player's
 * level reaches that level. Each SetDisplayAmount call stores one currency's amount, sums all of
 * them and tweens the label to the new total over half a second. The display registers with the
 * current SVHud while it is enabled and active, and SetExpanded swaps it for the DPExpanded
 * object.
 */
using UnityEngine;

public class HudDPDisplay : MonoBehaviour, ISVHudResourceDisplay
{
	private string[] ResourceNames;

	public GameObject DooberAnchor;
	public UILabel AmountLabel;
	public GameObject DPExpanded;

	private ZTween.Sequence FinishTweener = ZTween.CreateSequence(true);
	private bool _expanded = false;
	private int _minLevel = 0;
	private int[] Amount;
	private int TotalAmount;
	private int FinishTweenAmount;
	private SVHud svHud;

	private bool Unlocked { get { return SVLevelManager.Instance.Level >= _minLevel; } }

	void Awake()
	{
		// Because the search starts at 99, a currency list with no database entries leaves the
		// display locked below level 99.
		_minLevel = 99;
		ResourceNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		for (int i = 0; i < ResourceNames.Length; ++i)
		{
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ResourceNames[i]);
			if (item != null)
			{
				_minLevel = Mathf.Min(_minLevel, item.levelUnlock);
			}
		}
		
		SVLevelManager.LevelUp += OnLevelUp;

		gameObject.SetActive(Unlocked);
		SetExpanded(false);
	}

	void Start()
	{
		if (SVUIManager.Instance != null && SVUIManager.Instance.CurrentHud != null)
		{
			// OnEnable runs before Start, while svHud is still null, so the first registration
			// happens here.
			svHud = SVUIManager.Instance.CurrentHud.GetComponent<SVHud>();
			AddToHud();
		}
	}

	private void OnEnable()
	{
		AddToHud();
	}

	private void OnDisable()
	{
		RemoveFromHud();
	}

	private void AddToHud()
	{
		if (enabled && gameObject.activeInHierarchy && svHud != null)
		{
			svHud.AddHudResourceDisplay(this);
		}
	}

	private void RemoveFromHud()
	{
		if (svHud != null)
		{
			svHud.RemoveHudResourceDisplay(this);
		}
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel toLevel)
	{
		gameObject.SetActive(Unlocked);
		SetExpanded(_expanded);
	}

	private void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		RemoveFromHud();
	}

	public void SetExpanded(bool expanded)
	{
		if (DPExpanded == null)
			return;

		_expanded = expanded;
		if (_expanded)
		{
			DPExpanded.SetActive(Unlocked);
			// Deactivating this object triggers OnDisable, which removes it from the HUD while it
			// is expanded.
			gameObject.SetActive(false);
		}
		else
		{
			DPExpanded.SetActive(false);
			gameObject.SetActive(Unlocked);
			Collider collider = GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = Unlocked;
			}
		}
	}

	// tweening property
	public int tweenedAmount {
		get { return TotalAmount; }
		set {
			TotalAmount = value;
			AmountLabel.text = WellezoConvert.ToStringInvariant(TotalAmount);
		}
	}

	private void FinishTween(object data)
	{
		// Once the tween ends, this snaps the label to the exact total, covering any rounding from
		// the int cast in the tween step.
		tweenedAmount = FinishTweenAmount;
	}

	public virtual void SetDisplayAmount(string resource, int totalAmount, int deltaAmount)
	{
		// A negative total is replaced by the cached amount of that resource. For example, a
		// cached 7 with a delta of 2 shows 9. An unknown resource starts from 0.
		if (totalAmount < 0)
		{
			totalAmount = 0;
			if (Amount != null)
			{
				for (int i = 0; i < ResourceNames.Length; ++i)
				{
					if (ResourceNames[i] == resource && Amount.Length > i)
					{
						totalAmount = Amount[i];
					}
				}
			}
		}
		SetDisplayAmount(resource, totalAmount + deltaAmount);
	}

	public bool SetDisplayAmount(string resourceName, int changedAmount)
	{
		if (ResourceNames == null)
		{
			return false;
		}
		if (Amount == null)
		{
			Amount = new int[ResourceNames.Length];
		}

		bool update = false;
		int new_amount = 0;
		for (int i = 0; i < ResourceNames.Length; ++i)
		{
			if (ResourceNames[i] == resourceName)
			{
				Amount[i] = changedAmount;
				update = true;
			}
			// Amount holds one slot per name in ResourceNames, and the label shows their sum. With
			// [3, 5], setting the first to 10 tweens the label toward 15.
			new_amount += Amount[i];
		}
		if (update)
		{
			// Resetting drops any tween still running, so only the latest total is animated.
			FinishTweener.Reset();
			FinishTweenAmount = new_amount;

			FinishTweener.Custom(gameObject,
				(object)(float)new_amount,
				0.5f, delegate(GameObject go, object to)
				{
					return (object)(float)tweenedAmount;
				}, delegate(GameObject go, object from, object to, ZTween.EaseFunction ease, float ratio)
				{
					if (this != null)
					{
						float fromAmount = (float)from;
						float toAmount = (float)to;
						tweenedAmount = (int)ease(fromAmount, toAmount, ratio);
					}
				},
				ZTween.Ease.Linear, 0f, FinishTween);
		}
		return update;
	}
	
	public virtual bool DisplaysResource(string resourceName)
	{
		if (ResourceNames == null)
		{
			return false;
		}
		return System.Array.IndexOf(ResourceNames, resourceName) >= 0;
	}

	public GameObject GetDooberAnchor()
	{
		return DooberAnchor;
	}

	public bool IsNotOnHUD() 
	{
		return false;
	}
}

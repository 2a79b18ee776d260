using UnityEngine;

/// <summary>
/// Shows the GameObject based on how the count of one resource in one inventory compares to amount,
/// optionally joined with a second test on amount2.
/// </summary>
public class ToggleActivateByResource : MonoBehaviour
{
	public string inventoryName;
	public string resourceName;
	public int amount;
	public ActivationStyleJoin activationJoin = ActivationStyleJoin.NONE;
	public ActivationStyle activationStyle = ActivationStyle.MoreOrEqualThan;
	public ActivationStyle activationStyle2 = ActivationStyle.MoreOrEqualThan;
	public int amount2;
	public bool updateOnResourceChanged = true;
	public bool updateOnStart = true;
	public bool updateOnAwake;
	public bool holdOnDialog;
	public enum ActivationStyle
	{
		LessThan,          // a < N
		LessOrEqualThan,   // a <= N
		Equals,            // a == N
		MoreOrEqualThan,   // a >= N
		MoreThan,           // a > N 
		QuestComplete, //QuestCompete
	}
	public enum ActivationStyleJoin
	{
		NONE,          // a same
		OR,
		AND,
	}
	
	private SVInventory _inventory;
	private bool _shouldBeActive;

	public bool ShouldBeActive {
		get
		{
			return _shouldBeActive;
		}
	}

	/// <summary>
	/// Awake runs before a parent UIGrid first lays out its children, so an update here gives that
	/// grid the right set of active children. Subscriptions are made here, before that update may
	/// hide the object, so a hidden object shows again once its test passes; an object inactive
	/// from the outset reacts to no event until it is first enabled.
	/// </summary>
	private void Awake()
	{
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		QuestHooks.GenericEvent += GenericEventAction;		
		PrizeBoxDialog.OnPrizeBoxClosed += OnPrizeBoxClosed;
		TormeVexNotifications.UICloseDialog += OnUICloseDialog;
		if (updateOnAwake) 
		{
			// QueueManager + UIGrid bullshit.
			// It's impossible to manually update 1st UIGrid with updated data with ManualUpdate,
			// cause he doesn't know would be GO active or not -> updateOnAwake in any UIGrid child is blocked.

			ManualUpdate();
		}
	}
	
	private void Start () 
	{
		if(updateOnStart)
		{
			ManualUpdate();
		}
	}

	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		QuestHooks.GenericEvent -= GenericEventAction;
		PrizeBoxDialog.OnPrizeBoxClosed -= OnPrizeBoxClosed;
		TormeVexNotifications.UICloseDialog -= OnUICloseDialog;
	}

	/// <summary>
	/// For QuestComplete, resourceName is treated as a quest id and both limit and amount are
	/// ignored.
	/// </summary>
	public static bool getActivation(ActivationStyle style,int limit,int amount,string resourceName)
	{
		switch (style) 
		{
		case ActivationStyle.Equals:
			return (amount == limit);
		case ActivationStyle.LessOrEqualThan:
			return (amount <= limit);
		case ActivationStyle.LessThan:
			return (amount < limit);
		case ActivationStyle.MoreOrEqualThan:
			return (amount >= limit);
		case ActivationStyle.MoreThan:
			return (amount > limit);	
		case ActivationStyle.QuestComplete:
			return SVQuestManager.isQuestCompleted(resourceName);
		default:
			return false;
		}
	}

	public void ManualUpdate()
	{
		// The inventory is looked up once and cached; without a player or inventory name nothing
		// changes, and the object keeps its current state.
		if( _inventory == null && SVPlayer.Instance != null && !string.IsNullOrEmpty( inventoryName ) )
			_inventory = SVPlayer.Instance.GetInventory( inventoryName );
		
		if( _inventory != null )
		{
			var count = _inventory.GetCount(resourceName);
			var shouldBeActive = getActivation (activationStyle, amount, count, resourceName);

			// AND evaluates the second test only when the first passed, and OR only when the first
			// failed; NONE ignores activationStyle2.
			if (activationJoin == ActivationStyleJoin.AND) 
			{
				if(shouldBeActive) shouldBeActive = getActivation (activationStyle2, amount2, count, resourceName);
			}
			else if (activationJoin == ActivationStyleJoin.OR) 
			{
				if(!shouldBeActive) shouldBeActive = getActivation (activationStyle2, amount2, count, resourceName);
			}

			// With holdOnDialog, showing is put off while any dialog is open; hiding always goes
			// ahead, and OnUICloseDialog checks again later.
			if( shouldBeActive && gameObject.activeSelf != shouldBeActive && holdOnDialog && SVUIManager.Instance.AnyOpenDialogs() )
				return;
			
			_shouldBeActive = shouldBeActive;
			if( gameObject.activeSelf != shouldBeActive )
			{
				gameObject.SetActive( shouldBeActive );
				// A parent UIGrid must be repositioned so its layout closes or opens the gap left
				// by this child.
				UIGrid parentGrid = transform.parent != null ? transform.parent.GetComponent<UIGrid>() : null;
				if( parentGrid != null ) parentGrid.Reposition();
			}
		}
	}

	private void OnUICloseDialog( string dialogId )
	{
		ManualUpdate();
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only changes to this exact inventory and resource trigger a check, and only when
		// updateOnResourceChanged is set.
		if( updateOnResourceChanged && inventoryName == this.inventoryName &&  itemName == resourceName)
		{
			ManualUpdate();
		}
	}

	private void GenericEventAction(string eventId, string[] allParams)
	{
		// Any quest hook event named "ManualUpdate" makes every instance check again.
		if(eventId == "ManualUpdate")
			ManualUpdate();
	}

	private void OnPrizeBoxClosed()
	{
		ManualUpdate();
	}
}

using Legacy.Wellezo.Dravalin.MarketV2Entity;

/// <summary>
/// A model to track a boost in the UI.
/// Only holds exactly one item, and null if
/// the user has no boost that should be shown.
/// </summary>
public class SocialBoostSlotModel
{
	/// <summary>
	/// The number of seconds before a boost stops having the "new!" indicator
	/// </summary>
	public const long NEW_DURATION = 2;

	/// <summary>
	/// What we mostly care about, the market item
	/// </summary>
	public MarketV2EntityBoost MarketItem;

	/// <summary>
	/// Default constructor
	/// </summary>
	public SocialBoostSlotModel()
	{
		MarketItem = null;
	}

	/// <summary>
	/// Constructor that initializes with a market object.
	/// </summary>
	/// <param name="item"></param>
	public SocialBoostSlotModel(MarketV2EntityBoost item)
	{
		InitializeBoost(item);
	}

	/// <summary>
	/// Initialize the slot with a specific market item. Allowed to be null.
	/// </summary>
	/// <param name="item"></param>
	public void InitializeBoost(MarketV2EntityBoost item)
	{
		MarketItem = item;
	}


	/// <summary>
	/// Is this item in the settling period at the start where it's labeled
	/// as "NEW!"
	/// </summary>
	public virtual bool IsNew
	{
		get
		{
			// Only have flag if the item exists!
			if (!HasBoost)
				return false;

			// If this card hasn't been read yet, set the bool to indicate it's new
			// and mark the read time
			 if (MarketItem.GetReadTime() <= 0)
			 {
				 MarketItem.MarkRead();
				 return true;
			 }

			// With NEW_DURATION of 2, a boost read at time 100 stays new while the current time is
			// 100 or 101.
			return ((SVTime.CurrentUnix() - MarketItem.GetReadTime()) < NEW_DURATION);
		}
	}



	/// <summary>
	/// Check to make sure we have an item
	/// </summary>
	public bool HasBoost { get { return (MarketItem != null) && MarketItem.IsActive(); } }

	/// <summary>
	/// Get the time left on this boost.
	/// NOTE: Doesn't update value, so can be cached as seconds until drops to 0
	/// </summary>
	public int TimeLeft
	{
		get
		{
			// Unlike HasBoost, this does not check IsActive, so an inactive boost still reports
			// whatever SecondsUntilExpired returns.
			return (MarketItem != null) ? MarketItem.SecondsUntilExpired() : 0;
		}
	}

}

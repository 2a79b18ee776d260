/// <summary>
/// Offer states valued 0 to 4; None is last, so default(Connect4OfferState) is Incomplete, not
/// None.
/// </summary>
public enum Connect4OfferState
{
	Incomplete,
	Fulfilled,
	Complete,
	Disabled,
	None
}

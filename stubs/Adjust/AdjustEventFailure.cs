// Stands in for AdjustEventFailure of the Adjust SDK for Unity. No event reaches the Adjust service here, so no failure reply is ever made.
namespace com.adjust.sdk
{
	/// <summary>
	/// The service's reply to an event it did not take, given to the event-failure delegate.
	/// </summary>
	public class AdjustEventFailure
	{
	}
}

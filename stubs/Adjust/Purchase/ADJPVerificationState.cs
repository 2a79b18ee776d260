// Stands in for ADJPVerificationState of the Adjust purchase verification SDK for Unity.
namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// The outcome of a purchase verification.
	/// </summary>
	public enum ADJPVerificationState
	{
		ADJPVerificationStatePassed,
		ADJPVerificationStateFailed,
		ADJPVerificationStateUnknown,
		ADJPVerificationStateNotVerified
	}
}

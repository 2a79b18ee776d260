// Stands in for ADJPVerificationInfo of the Adjust purchase verification SDK for Unity.
namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// The answer to a purchase verification.
	/// </summary>
	public class ADJPVerificationInfo
	{
		public ADJPVerificationState VerificationState { get; set; }
	}
}

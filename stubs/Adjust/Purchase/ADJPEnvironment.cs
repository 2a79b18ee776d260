// Stands in for ADJPEnvironment of the Adjust purchase verification SDK for Unity.
namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// Whether verification goes to the test (Sandbox) or the live (Production) environment.
	/// </summary>
	public enum ADJPEnvironment
	{
		Sandbox,
		Production
	}
}

// Stands in for AdjustEnvironment of the Adjust SDK for Unity.
namespace com.adjust.sdk
{
	/// <summary>
	/// Whether tracking goes to the test (Sandbox) or the live (Production) environment.
	/// </summary>
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
}

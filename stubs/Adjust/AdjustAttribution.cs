// Stands in for AdjustAttribution of the Adjust SDK for Unity. Attribution answers nothing here, so no instance is ever made.
namespace com.adjust.sdk
{
	/// <summary>
	/// The attribution of the install, given to the attribution-changed delegate.
	/// </summary>
	public class AdjustAttribution
	{
	}
}

/// <summary>
/// Handles presses of the hardware back button.
/// </summary>
public interface IHardwareBackButtonHandler
{
	/// <summary>
	/// flags is passed by ref, so a handler's changes reach the caller.
	/// </summary>
	void OnHardwareBackButtonPressed(ref BackButtonFlags flags);
}

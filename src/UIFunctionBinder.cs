/// <summary>
/// Calls a function of its view model (functionName) when its bind event fires, e.g. a tap.
/// </summary>
public class UIFunctionBinder : UIBinderBase
{
	public string functionName;

	protected override void OnBind()
	{
		if (hostViewModel != null && !string.IsNullOrEmpty(functionName))
		{
			InvokeFunction(hostViewModel, functionName);
		}
	}
}

/// <summary>
/// Calls its view model's function on the second tap only: the first tap arms it, so gems are
/// never spent by a single tap. Reset disarms it.
/// </summary>
public class GemSpendFunctionBinder : UIFunctionBinder
{
	private bool _armed;

	public bool IsArmed
	{
		get { return _armed; }
	}

	/// <summary>
	/// Back to unarmed: the next tap arms again.
	/// </summary>
	public void Reset()
	{
		_armed = false;
	}

	protected override void OnBind()
	{
		if (!_armed)
		{
			_armed = true;
			return;
		}
		_armed = false;
		base.OnBind();
	}
}

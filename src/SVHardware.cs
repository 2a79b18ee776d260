using System;

/// <summary>
/// The device's hardware hooks: the back button asks BackButtonEnabledCallback whether it may act,
/// then DismissUICallback to close what is open, and BackButtonExitCallback when nothing was.
/// The game sets them; this device has no back button that calls them.
/// </summary>
public class SVHardware
{
	private static SVHardware _singleton;

	public static SVHardware Singleton
	{
		get
		{
			if (_singleton == null)
			{
				_singleton = new SVHardware();
			}
			return _singleton;
		}
	}

	public Func<bool> BackButtonEnabledCallback { get; set; }

	public Func<bool> DismissUICallback { get; set; }

	public Action BackButtonExitCallback { get; set; }
}

using UnityEngine;

/// <summary>
/// Helpers shared by the scripted game actions: their log lines and showing or hiding the HUD.
/// </summary>
public static class GameProtoActions
{
	private const string LOG_PREFIX = "GameProtoActions: ";

	public static void Log(string message)
	{
		Debug.Log(LOG_PREFIX + message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(LOG_PREFIX + message);
	}

	/// <summary>
	/// Shows or hides the current HUD. With a comma-separated list of HUD part names only those
	/// parts of the HUD change; with none the whole HUD does.
	/// </summary>
	public static void ToggleHUD(bool visible, string huds = null)
	{
		if (SVUIManager.Instance == null || SVUIManager.Instance.CurrentHud == null)
		{
			return;
		}
		GameObject hud = SVUIManager.Instance.CurrentHud.gameObject;
		if (string.IsNullOrEmpty(huds))
		{
			hud.SetActive(visible);
			return;
		}
		// A part can only show while the HUD holding it is active.
		if (visible)
		{
			hud.SetActive(true);
		}
		string[] names = huds.Split(',');
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i].Trim();
			if (name.Length == 0)
			{
				continue;
			}
			GameObject part = UIHelper.FindInChildren(hud, name);
			if (part != null)
			{
				part.SetActive(visible);
			}
			else
			{
				LogError("ToggleHUD can't find HUD part: " + name);
			}
		}
	}
}

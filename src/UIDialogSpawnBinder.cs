/// <summary>
/// Opens the dialog named dialogName when its bind event fires (a tap), or at once through
/// ForceSpawn.
/// </summary>
public class UIDialogSpawnBinder : UIBinderBase
{
	public string dialogName;

	protected override void OnBind()
	{
		ForceSpawn();
	}

	public void ForceSpawn()
	{
		if (!string.IsNullOrEmpty(dialogName))
		{
			SVUIManager.Instance.OpenDialogByName(dialogName);
		}
	}
}

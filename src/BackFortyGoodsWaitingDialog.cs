using UnityEngine;

/// <summary>
/// Says that goods sent to the back forty are still waiting at the web farm; its button closes it.
/// </summary>
public class BackFortyGoodsWaitingDialog : MonoBehaviour
{
	public SVButtonCallDelegate OkButton;

	private void Start()
	{
		if (OkButton != null)
		{
			OkButton.OnActivateMethod = OnOkClick;
		}
	}

	private void OnOkClick(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
}

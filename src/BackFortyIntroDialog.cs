using UnityEngine;

/// <summary>
/// The back forty's first-time intro; its button closes it and opens the back forty.
/// </summary>
public class BackFortyIntroDialog : MonoBehaviour
{
	public SVButtonCallDelegate ContinueButton;

	private void Start()
	{
		if (ContinueButton != null)
		{
			ContinueButton.OnActivateMethod = OnContinueClick;
		}
	}

	private void OnContinueClick(SVButtonCallDelegate dispatchingComponent)
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
		BackFortyManager.Instance.ShowDialog();
	}
}

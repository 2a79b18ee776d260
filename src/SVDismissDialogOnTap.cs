/*
 * Closes and cancels the linked dialog when its object is tapped, unless isStrict is set and a
 * drag preceded the tap.
 */
using UnityEngine;

public class SVDismissDialogOnTap : MonoBehaviour {
	public GameObject Dialog;
	public SVDialog SVDialog;
	public bool isStrict;

	private bool isNeutralized;

	void OnDrag() {
		isNeutralized = true;
	}

	void OnClick()
	{
		if(Dialog != null && this.enabled) {
			if(!isStrict || !isNeutralized) {
				if(this.SVDialog != null) {
					this.SVDialog.OnDismissOnTap();
				}
				SVUIManager.Instance.CloseDialog(Dialog, true);	// close and auto cancel dialog
			}
			// Clears the drag flag after each click so the next tap is judged on its own.
			isNeutralized = false;
		}
	}
}

/*
 * Whenever this dialog is destroyed, every open dialog is closed.
 */
using UnityEngine;

public class SpeedSeedSentDialog : MonoBehaviour {
	void OnDestroy(){
		SVUIManager.Instance.CloseAllDialogs();
	}
}

/*
 * Steers a scrolling panel toward a chosen child. GotoItem sets a target that Update springs the
 * panel toward every frame, along x only, until the user presses the panel.
 */
using UnityEngine;

public class SVDrivenPanel : MonoBehaviour {
	private void OnPress(bool pressed) {
		if (pressed == false) {
			_mouseDown = false;
		} else {
			_mouseDown = true;
			_forced = null;
		}
	}
	
	public void GotoItem(Transform t) {
		_forced = t;
	}
	
	void Update() {
		if (_forced && !_mouseDown && Panel != null) {
			Vector3 outPos = -Panel.transform.InverseTransformPoint(_forced.position);
			outPos.y = Panel.transform.localPosition.y;
			outPos.z = Panel.transform.localPosition.z;
			SpringPanel.Begin(Panel, outPos, Amp);
		}
	}
	
	public GameObject Panel;
	public float Amp = 5.0f;
	
	Transform _forced;
	bool _mouseDown;
}

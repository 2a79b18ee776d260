/*
 * Switches a button between usable and disabled by toggling its collider and showing one of two
 * background objects.
 */
using UnityEngine;

public class SVDisabledButton : MonoBehaviour {
	public GameObject EnabledBackground;
	public GameObject DisabledBackground;
	public BoxCollider buttonCollider;

	private bool _enabled = true;
	public bool ButtonEnabled {
		get {
			return _enabled;
		}
		set {
			_enabled = value;
			if(buttonCollider != null) {
				buttonCollider.enabled = _enabled;
			}

			BackgroundEnabled = _enabled;
		}
	}

	/// <summary>
	/// Write-only; it shows EnabledBackground for true and DisabledBackground for false.
	/// </summary>
	public bool BackgroundEnabled {
		set {
			if(EnabledBackground != null) {
				EnabledBackground.SetActive(value);
			}

			if(DisabledBackground != null) {
				DisabledBackground.SetActive(!value);
			}
		}
	}
}

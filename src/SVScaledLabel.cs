/*
 * Rescales a label so its printed width approaches MaxWidth, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SVScaledLabel : MonoBehaviour {

	public UILabel Label;
	public float MinScale = 8;
	public float MaxScale = 18;
	public float MaxWidth = 100;

	void LateUpdate() {
		if (Label != null) {
			float width = Label.printedSize.x;
			if (width > 0) {
				// MaxWidth 100 over width 10 gives 10.
				float scale = Mathf.Clamp(MaxWidth / width, MinScale, MaxScale);
				Label.transform.localScale = new Vector3 (scale, scale, 1);
			}
		}
	}
}

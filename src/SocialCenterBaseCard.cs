using UnityEngine;

// ------
// base class for SocialCenter cards
// ------

public class SocialCenterBaseCard : ViewModelBase {

	/// <summary>
	/// Removes any UIPanel on the card when it starts.
	/// </summary>
	new public virtual void Start() {
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			GameObject.Destroy(p);
		}
	}
}

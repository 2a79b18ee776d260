/*
 * Shows Seconds as a formatted duration in the sibling UILabel.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SVLocTime : MonoBehaviour 
{
	public int Seconds = 0;
	
	private UILabel _label;

	
	private void Awake()
	{
		if (Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.instance != null)
		{
			_label = GetComponent<UILabel>();
			Localize();
		}
	}

	public void Localize()
	{
		// Fetched lazily for calls made before Awake assigned it.
		if(_label == null)
			_label = GetComponent<UILabel>();

		_label.text = SVTime.SecondsAsFormattedString(Seconds);
	}
}

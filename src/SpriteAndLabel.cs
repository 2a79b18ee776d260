/*
 * Sets an optional sprite and an optional label from already-localized text; a field left null is
 * skipped.
 */
using UnityEngine;

public class SpriteAndLabel : MonoBehaviour 
{
	#region Inspector variables

	public UISprite Icon;
	public UILabel Name;

	#endregion

	#region Member functions

	public void Setup(string spriteName, string localizedText)
	{
		if (Icon != null)
		{
			Icon.SetSprite(spriteName);
		}

		if (Name != null)
		{
			Name.text = localizedText;
		}
	}
	#endregion
}

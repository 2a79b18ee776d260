/*
 * Extends the button so that, after the base class applies its state visuals, each child UILabel
 * is recolored with the color configured for the new state.
 */
using UnityEngine;

public class GameUIButton : UIButton
{	
	public Color normalLabelColor = Color.white;
	public Color hoverLabelColor = Color.white;
	public Color pressedLabelColor = Color.white;
	public Color disabledLabelColor = Color.grey;
	
	override public void SetState(UIButtonColor.State state, bool immediate = false)
	{
		base.SetState(state, immediate);

		// The default overload returns only labels on active objects, so labels under inactive
		// children keep their old color.
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		
		foreach(UILabel l in labels)
		{
			if(l != null)
			{
				switch (state){
				case UIButtonColor.State.Normal: 
					l.color = this.normalLabelColor;
					break;

				case UIButtonColor.State.Hover: 
					l.color = this.hoverLabelColor; 
					break;

				case UIButtonColor.State.Pressed:
					l.color = this.pressedLabelColor;
					break;

				case UIButtonColor.State.Disabled: 
					l.color = this.disabledLabelColor; 
					break;
				}
			}
		}
	}
}

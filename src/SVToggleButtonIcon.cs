/*
 * Switches a set of icon objects so one or all are visible, and relays button presses through a
 * static event that every subscriber receives.
 */
using UnityEngine;

public class SVToggleButtonIcon : MonoBehaviour {

	public GameObject[] Icons;

	public delegate void ToggleIconHandler(bool show);

	public static event ToggleIconHandler ToggleIcon;

	public void SetActiveIconIndex(int index)
	{
		// An out-of-range index leaves all icons as they are, and null entries are skipped.
		if(Icons != null && index >= 0 && index < Icons.Length)
		{
			for(int i=0; i<Icons.Length; ++i)
			{
				if(Icons[i] != null)
				{
					Icons[i].SetActive(i == index);
				}
			}
		}
	}

	public void ToggleIconsVisible(bool visible)
	{
		if(Icons != null)
		{
			for(int i=0; i<Icons.Length; ++i)
			{
				Icons[i].SetActive(visible);
			}
		}
	}
	
	public void PressButton(bool show)
	{
		if(ToggleIcon != null)
			ToggleIcon(show);
	}
}

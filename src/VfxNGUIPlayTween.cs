/*
 * Each time the object is enabled, restarts every UITweener beneath it, inactive ones included,
 * from the beginning.
 */
using UnityEngine;

public class VfxNGUIPlayTween : MonoBehaviour 
{	
	void OnEnable()
	{
		UITweener[] uiTweeners = GetComponentsInChildren<UITweener>(true);
		if(uiTweeners != null && uiTweeners.Length > 0)
		{
			foreach(UITweener t in uiTweeners)
			{
				t.ResetToBeginning();
				t.Play(true);
			}
		}
	}

}

/*
 * Keeps the action button hidden from Start until OnAnimationComplete is called, then shows it.
 */
using UnityEngine;

public class FTUEGuideDialog : MonoBehaviour
{
	public GameObject ActionButton = null;
	
	private void Start()
	{
		if ( ActionButton != null )
		{
			ActionButton.SetActive ( false );
		}
	}
	
	public void OnAnimationComplete()
	{
		if ( ActionButton != null )
		{
			ActionButton.SetActive ( true );
		}
	}
}

/*
 * Starts the ExpansionOutline animation at a random point and with a random speed, so copies of
 * the outline drift out of step.
 */
using UnityEngine;

public class ExpansionOutlineTimer : MonoBehaviour 
{
	Animation OutlineSwipe;
	
	
	void Start () 
	{
		OutlineSwipe = (Animation)gameObject.GetComponent("Animation");
		OutlineSwipe["ExpansionOutline"].normalizedTime = UnityEngine.Random.Range(0f, 1f);
        OutlineSwipe["ExpansionOutline"].speed = UnityEngine.Random.Range(0.4f, 0.6f);
	}
}

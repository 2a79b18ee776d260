/*
 * Whenever enabled, crossfades the assigned player to the assigned clip, with a random normalized
 * start offset if requested.
 */
using UnityEngine;

public class AmbientAnimation : MonoBehaviour {
	public AnimationPlayer animPlayer;
	public AnimationClip animClip;
	public bool randomStart;
	
	public void OnEnable ()
	{
		if(animPlayer != null && animClip!=null){
			float offset = float.NegativeInfinity;
			if(randomStart){
				offset = Random.value;
			}
			animPlayer.CrossFade(animClip.name,false,offset);
		}
	}
}

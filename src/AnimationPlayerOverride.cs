/*
 * On Start, registers each override pair with the sibling AnimationPlayer, so the key clip's name
 * resolves to the value clip's state.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AnimationPlayer))]
public class AnimationPlayerOverride : MonoBehaviour {
	public KeyValuePair <AnimationClip, AnimationClip>[] Overrides;
	
	void Start () {
		AnimationPlayer ap = gameObject.GetComponent<AnimationPlayer>();
		if(Overrides != null && Overrides.Length > 0){
			for(int i=0; i<Overrides.Length; i++){
				KeyValuePair<AnimationClip, AnimationClip> o = Overrides[i];
				// Pairs with a null clip on either side are skipped.
				if(o.Key!=null && o.Value!=null){
					ap.SetStateHashOverride(o.Key.name,o.Value.name);
				}
			}
		}
	}
}

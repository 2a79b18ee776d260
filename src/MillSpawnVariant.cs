/*
 * Spawns the visual prefab named by the mill's ProtoMill data as a child of this object, then
 * wires animation and joint targets into it. The visual is looked up again on Start and on every
 * resource-change notification. The old instance is replaced only when the visual name differs
 * from the last one loaded and the asset loads. SetupVariant then gives the new instance's
 * AnimationPlayer to the configured controllers and connects named child joints to ITargetSetup
 * components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MillSpawnVariant : MonoBehaviour {
	public MillStage Mill;
	public List<AnimStageController> _controllersToSetup = new List<AnimStageController>();
	public List<TargetMapping> _targetedJointsToSetup;

	private GameObject _variant;
	private string _visual;
	private ProtoMill _protoMill;

	#region MonoBehavior

	void Awake() {
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}

	void OnDestroy() {
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
	}

	/// <summary>
	/// The arguments are ignored. The refresh returns early when the visual name has not changed.
	/// </summary>
	void OnResourceChanged (string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
		RefreshVariant ();
	}

	void Start () {
		RefreshVariant ();
	}
	#endregion
	
	#region Variant
	private void RefreshVariant () {
		if( Mill == null ) {
			return;
		}

		SVDataScript dataScript = Mill.gameObject.GetComponent<SVDataScript>();
		if( dataScript == null ) {
			return;
		}

		_protoMill = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>( dataScript.ProtoInstanceName );
		if (_protoMill == null) {
			return;
		}

		string visual = _protoMill.GetVisual ();
		if (string.IsNullOrEmpty (visual)) {
			return;
		}

		GameObject prefab = null;
		// Comparing with the last loaded name keeps an unchanged visual from being destroyed and
		// created again.
		if (visual == _visual) {
			return;
		}

		prefab = SVAssetManager.Load<GameObject>(visual);
		// If loading fails, the old variant and _visual stay, and SetupVariant runs with a null
		// prefab, which skips copying the transform.
		if (prefab != null) {
			if (_variant != null) {
				GameObject.Destroy (_variant);
			}
			_variant = GameObject.Instantiate (prefab);
			_visual = visual;
		}


		SetupVariant (prefab);
	}
	private void SetupVariant(GameObject prefab) {
		if (_variant == null) {
			return;
		}

		var animationPlayer = _variant.GetComponent<AnimationPlayer>();
		if (animationPlayer != null) {
			int count = _controllersToSetup.Count;
			// Listed controllers come first. If the list is empty, an AnimStageController on this
			// object is used, and failing that an AnimationRandomizer.
			if (count > 0) {
				for(int i = 0; i < count; i++) {
					var controller = _controllersToSetup[i];
					controller.Setup (animationPlayer);
				}
			} else {
				var controller = this.GetComponent<AnimStageController>();
				if (controller != null) {				
					controller.Setup (animationPlayer);
				} else {
					var randomizer = this.GetComponent<AnimationRandomizer>();
					if (randomizer != null) {						
						randomizer.Setup (animationPlayer);
					} 
				}
			}
		} else {		
			// A variant without an AnimationPlayer has its Animator's controller cleared.
			var animator = _variant.GetComponent<Animator>();
			if (animator != null) {
				animator.runtimeAnimatorController = null;
			}
		}
		// A mapping is skipped when its joint name isn't found or its component doesn't implement
		// ITargetSetup.
		for (int i = 0; i < _targetedJointsToSetup.Count; i++) {
			TargetMapping tgtMapping = _targetedJointsToSetup[i];
			GameObject targetObj = FindJointInObject(_variant, tgtMapping.JointName);
			if (targetObj != null) {
				ITargetSetup target = tgtMapping.ComponentToSetup as ITargetSetup;
				if (target != null) {
					target.Setup(targetObj);
				}
			}
		}
		
		// The prefab's local position, rotation and scale are copied after parenting, so they
		// apply relative to this object.
		_variant.transform.parent = this.gameObject.transform;
		if (prefab != null) {
			_variant.transform.localPosition = prefab.transform.localPosition;
			_variant.transform.localRotation = prefab.transform.localRotation;
			_variant.transform.localScale = prefab.transform.localScale;
		}		
	}

	[Serializable]
	public struct TargetMapping {
		public string JointName;
		public MonoBehaviour ComponentToSetup;
	}


	/// <summary>
	/// With shallow true, only direct children are checked. With shallow false, each child's own
	/// direct children are checked too, because the recursive call uses the default.
	/// </summary>
	private GameObject FindJointInObject(GameObject obj, string nameToFind, bool shallow = true)	{ 
		foreach (Transform t in obj.transform) { 
			if (t.gameObject.name == nameToFind) {
				return t.gameObject; 
			}
			if (!shallow) {
				GameObject found = FindJointInObject (t.gameObject, nameToFind); 
				if (found != null) {
					return found;
				}
			}
		} 
		return null; 
	} 

	#endregion


}

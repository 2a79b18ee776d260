using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state of an animation chain that plays clips on the target's Animation: one clip (the
/// target's chosen index), or, played as a sequence, every clip from that index on. Props (a
/// prefab with its own clips) are attached to the target while the state runs. The index and the
/// props live on the target's FarmAnimData.
/// </summary>
public class FarmAnimState : FarmState
{
	/// <summary>
	/// An object shown with the animation, attached under a child of the target.
	/// </summary>
	[Serializable]
	public class Prop
	{
		public GameObject Prefab;
		public string AttachPoint;
		public AnimationClip[] Anims = new AnimationClip[0];
		[NonSerialized]
		public string[] AnimNames;
	}

	/// <summary>
	/// A prop made for one run of a state.
	/// </summary>
	public class FarmAnimProp
	{
		public GameObject Instance;

		/// <summary>
		/// Makes the prop under the target (under its attach point when it has one) and plays its
		/// first clip; null when the prop has no prefab.
		/// </summary>
		public static FarmAnimProp Create(Prop prop, GameObject target)
		{
			if (prop == null || prop.Prefab == null || target == null)
			{
				return null;
			}
			Transform parent = target.transform;
			if (!string.IsNullOrEmpty(prop.AttachPoint))
			{
				Transform attach = target.transform.Find(prop.AttachPoint);
				if (attach != null)
				{
					parent = attach;
				}
			}
			GameObject instance = UnityEngine.Object.Instantiate(prop.Prefab);
			instance.transform.SetParent(parent);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			Animation animation = instance.GetComponentInChildren<Animation>();
			if (animation != null && prop.Anims != null && prop.Anims.Length > 0 && prop.Anims[0] != null)
			{
				string name = prop.AnimNames != null && prop.AnimNames.Length > 0 ? prop.AnimNames[0] : prop.Anims[0].name;
				if (animation.GetClip(name) == null)
				{
					animation.AddClip(prop.Anims[0], name);
				}
				animation.Play(name);
			}
			return new FarmAnimProp { Instance = instance };
		}

		public void Destroy()
		{
			if (Instance != null)
			{
				UnityEngine.Object.Destroy(Instance);
				Instance = null;
			}
		}
	}

	public AnimationClip[] Anims = new AnimationClip[0];

	/// <summary>
	/// Plays every clip from the chosen one on, one after another, instead of only the chosen one.
	/// </summary>
	public bool PlayAsSequence;

	public Prop[] Props = new Prop[0];

	[NonSerialized]
	public string[] AnimClipNames;

	/// <summary>
	/// The names of the clips, in order; a missing clip is logged under the label and named null.
	/// </summary>
	public static void GetAnimNames(GameObject owner, AnimationClip[] anims, string label, ref string[] names)
	{
		if (anims == null)
		{
			names = new string[0];
			return;
		}
		names = new string[anims.Length];
		for (int i = 0; i < anims.Length; i++)
		{
			if (anims[i] == null)
			{
				Debug.LogWarning(owner.name + ": " + label + "[" + i + "] has no clip");
				continue;
			}
			names[i] = anims[i].name;
		}
	}

	private void Awake()
	{
		GetAnimNames(gameObject, Anims, "Anims", ref AnimClipNames);
		foreach (Prop prop in Props)
		{
			GetAnimNames(gameObject, prop.Anims, "Props.Anims", ref prop.AnimNames);
		}
	}

	private static FarmAnimData GetAnimData(GameObject target)
	{
		FarmAnimData data = target.GetComponent<FarmAnimData>();
		if (data == null)
		{
			data = target.AddComponent<FarmAnimData>();
		}
		return data;
	}

	private static Animation GetAnimation(GameObject target)
	{
		return target.GetComponentInChildren<Animation>();
	}

	public override bool OnEnter(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		if (!base.OnEnter(stateParams, controller, target))
		{
			return false;
		}
		Animation animation = GetAnimation(target);
		if (animation == null || AnimClipNames == null || AnimClipNames.Length == 0)
		{
			return false;
		}
		FarmAnimData data = GetAnimData(target);
		if (data.animIndex < 0 || data.animIndex >= AnimClipNames.Length || !PlayAsSequence)
		{
			data.animIndex = 0;
		}
		FreeProps(data);
		foreach (Prop prop in Props)
		{
			FarmAnimProp animProp = FarmAnimProp.Create(prop, target);
			if (animProp != null)
			{
				data.animProps.Add(animProp);
			}
		}
		PlayClip(animation, data.animIndex);
		return true;
	}

	public override void OnExit(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		FreeProps(GetAnimData(target));
		base.OnExit(stateParams, controller, target);
	}

	/// <summary>
	/// True while the clip plays; a sequence moves on to its next clip and plays until the last
	/// one ends.
	/// </summary>
	public override bool IsPlaying(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		Animation animation = GetAnimation(target);
		if (animation == null || AnimClipNames == null || AnimClipNames.Length == 0)
		{
			return false;
		}
		FarmAnimData data = GetAnimData(target);
		string name = AnimClipNames[Mathf.Clamp(data.animIndex, 0, AnimClipNames.Length - 1)];
		if (name != null && animation.IsPlaying(name))
		{
			return true;
		}
		if (PlayAsSequence && data.animIndex + 1 < AnimClipNames.Length)
		{
			data.animIndex++;
			PlayClip(animation, data.animIndex);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the playing clip to the offset (0 to 1 of its length).
	/// </summary>
	public void SetAnimOffset(GameObject controller, GameObject target, float offset)
	{
		Animation animation = GetAnimation(target);
		if (animation == null || AnimClipNames == null || AnimClipNames.Length == 0)
		{
			return;
		}
		string name = AnimClipNames[Mathf.Clamp(GetAnimData(target).animIndex, 0, AnimClipNames.Length - 1)];
		if (name == null)
		{
			return;
		}
		AnimationState state = animation[name];
		if (state != null)
		{
			state.normalizedTime = offset;
		}
	}

	/// <summary>
	/// Plays the clip at the index instead.
	/// </summary>
	public void SetAnimIndex(GameObject controller, GameObject target, int index)
	{
		Animation animation = GetAnimation(target);
		if (animation == null || AnimClipNames == null || index < 0 || index >= AnimClipNames.Length)
		{
			return;
		}
		GetAnimData(target).animIndex = index;
		PlayClip(animation, index);
	}

	private void PlayClip(Animation animation, int index)
	{
		string name = AnimClipNames[index];
		if (name == null)
		{
			return;
		}
		if (animation.GetClip(name) == null)
		{
			animation.AddClip(Anims[index], name);
		}
		animation.CrossFade(name);
	}

	private static void FreeProps(FarmAnimData data)
	{
		foreach (FarmAnimProp prop in data.animProps)
		{
			prop.Destroy();
		}
		data.animProps.Clear();
	}
}

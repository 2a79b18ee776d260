using System;
using UnityEngine;

/// <summary>
/// One particle system an animation event can play by name: the prefab (replaced by its scene
/// copy once loaded), where the copy is parented, and the sound played with it.
/// </summary>
[Serializable]
public class ParticleSystemToPlay
{
	public string name;

	public ParticleSystem particleSystem;

	public Transform parentTransform;

	public string soundId;

	[NonSerialized]
	public bool loaded;
}

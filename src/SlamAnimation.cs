using UnityEngine;

/// <summary>
/// Lifts an entity being moved and slams it down where it is dropped. The entity hangs under
/// SlamObject while it is held; the drop plays the slam and a landing effect for the ground it
/// lands on (water or land).
/// </summary>
public class SlamAnimation : MonoBehaviour
{
	public GameObject SlamObject;

	public string LiftAnimationName = "Lift";

	public string SlamAnimationName = "Slam";

	public GameObject LandEffectPrefab;

	public GameObject WaterEffectPrefab;

	/// <summary>
	/// Lifting plays the lift; dropping plays the slam and the landing effect of the terrain.
	/// An animation turned off (crops) plays nothing, but the effect still lands.
	/// </summary>
	public void PlayAnimation(bool lift, SVObstructionManager.TerrainType terrain)
	{
		Animation anim = SlamObject != null ? SlamObject.GetComponent<Animation>() : null;
		if (anim != null && anim.enabled)
		{
			anim.Play(lift ? LiftAnimationName : SlamAnimationName);
		}
		if (lift)
		{
			return;
		}
		bool water = (terrain & SVObstructionManager.TerrainType.AllWater) != 0;
		GameObject effectPrefab = water ? WaterEffectPrefab : LandEffectPrefab;
		if (effectPrefab != null && SlamObject != null)
		{
			GameObject effect = (GameObject)Instantiate(effectPrefab);
			effect.transform.position = SlamObject.transform.position;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Introduces a farm hand (a hero) to the player: the character is made from the hero's visual
/// for the introduction, and the game takes that same object over when the hero joins the farm.
/// </summary>
public static class IntroduceFarmHand
{
	/// <summary>
	/// Where the farm hand being introduced comes from.
	/// </summary>
	public enum HeroSource
	{
		FTUE,
	}

	private static readonly Dictionary<string, GameObject> _introduced = new Dictionary<string, GameObject>();

	/// <summary>
	/// True while an introduced character waits to be taken over by the game.
	/// </summary>
	public static bool IsRunning()
	{
		return _introduced.Count > 0;
	}

	/// <summary>
	/// Introduces a hero already on the farm: it only needs its tend animation, so no character
	/// is made. False when the hero is not on the farm.
	/// </summary>
	public static bool StartIntroduceWithTend(string heroId)
	{
		HeroBehavior hero = HeroManager.Instance == null ? null : HeroManager.Instance.GetHero(heroId);
		if (hero == null)
		{
			return false;
		}
		AnimationPlayer animation = hero.GetComponentInChildren<AnimationPlayer>();
		if (animation != null)
		{
			animation.CrossFade("tend");
		}
		return true;
	}

	/// <summary>
	/// Makes the hero's character for its introduction; false when the hero or its visual is
	/// unknown.
	/// </summary>
	public static bool StartIntroduceFarmHand(string heroId, HeroSource source)
	{
		return GetCharacterObjectForFTUE(heroId) != null;
	}

	/// <summary>
	/// The character made for the hero's introduction, made now if there is none yet.
	/// </summary>
	public static GameObject GetCharacterObjectForFTUE(string heroId)
	{
		GameObject character;
		if (_introduced.TryGetValue(heroId, out character) && character != null)
		{
			return character;
		}
		ProtoHero data = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
		if (data == null)
		{
			return null;
		}
		GameObject prefab = SVAssetManager.Load<GameObject>(data.GetVisual());
		if (prefab == null)
		{
			return null;
		}
		character = Object.Instantiate(prefab);
		_introduced[heroId] = character;
		return character;
	}

	/// <summary>
	/// Hands the introduced character over to the game (which then owns it) and ends the
	/// introduction; null when the hero was not introduced.
	/// </summary>
	public static GameObject GetCharacterObjectForGame(string heroId)
	{
		GameObject character;
		if (!_introduced.TryGetValue(heroId, out character))
		{
			return null;
		}
		_introduced.Remove(heroId);
		return character;
	}
}

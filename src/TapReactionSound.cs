using System;
using UnityEngine;

/// <summary>
/// The sound an object plays when tapped: one of its sounds, picked at random.
/// </summary>
public class TapReactionSound : MonoBehaviour
{
	/// <summary>
	/// Raised with the sound to play.
	/// </summary>
	public static event Action<string> OnPlaySound;

	public string[] soundIds;

	public void PlaySound()
	{
		if (soundIds == null || soundIds.Length == 0 || OnPlaySound == null)
		{
			return;
		}
		string soundId = soundIds[UnityEngine.Random.Range(0, soundIds.Length)];
		if (!string.IsNullOrEmpty(soundId))
		{
			OnPlaySound(soundId);
		}
	}
}

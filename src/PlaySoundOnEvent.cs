using System;
using UnityEngine;

/// <summary>
/// Plays a sound (through the game's sounds, which listen to OnPlaySound) when the object gets the
/// interface event chosen: a click or a press.
/// </summary>
public class PlaySoundOnEvent : MonoBehaviour
{
	public enum EventID
	{
		OnClick,
		OnPress
	}

	/// <summary>
	/// Raised with the sound's id when one of these components plays it.
	/// </summary>
	public static event Action<string> OnPlaySound;

	public EventID eventID = EventID.OnClick;
	public string soundID;

	void OnClick()
	{
		if (eventID == EventID.OnClick)
		{
			Play();
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed && eventID == EventID.OnPress)
		{
			Play();
		}
	}

	private void Play()
	{
		if (!string.IsNullOrEmpty(soundID) && OnPlaySound != null)
		{
			OnPlaySound(soundID);
		}
	}
}

/*
 * Reacts to taps by enabling one randomly chosen object with its sound for a per-object cooldown,
 * then switching back to an idle object. A tap is accepted only when startTime is nonzero and the
 * current time has reached startTime plus the last cooldown. When saveCoolDownToBlob is set,
 * startTime and cooldown are saved to and restored from the user blob outside visit mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TapEnableRandomGameObject : TapReactionBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	public GameObject IdleGameObject;
	// start sound plays on selection
	public string IdleSoundId;
	// individual object-sound mapping
	public GameObject[] GameObjects;
	// start sound plays on selection
	public string[] SoundIds;
	// delay sound start time by the corresponding table entry
	public float[] SoundDelays;	
	// how long the item is enabled before switching back to the IdleGameObject
	public int[] CooldownTimes; 

	// if true, saves cooldown between reactions to the user blob
	public bool saveCoolDownToBlob;

	private int cooldown;
	// time when the cooldown for this object started 
	private long startTime = 1;

	public void Awake()
	{
		if (saveCoolDownToBlob)
		{
			SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		}
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnGameDidLoad;
	}

	private void Start()
	{
		SelectIdle();
	}

	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		// A startTime of 0 blocks taps; once entities load outside visit mode it becomes 1, so the
		// next tap passes the time check.
		if (!SVGameManager.VisitMode && startTime == 0)
		{
			startTime = 1;
		}
	}

	public override bool PlayEffect()
	{
		if (startTime != 0
			&& SVTime.CurrentUnix() >= startTime + cooldown)
		{
			startTime = SVTime.CurrentUnix();
			StopCoroutine("PlayEffectAfterDelay");
			StartCoroutine(PlayEffectAfterDelay());
		}
		return true;
	}

	public override bool existsEffect()
	{
		return GameObjects.Length > 0;
	}

	private void StopAll()
	{
		// Every object is deactivated and every looping sound stopped, so only the next selection
		// remains active.
		foreach (GameObject go in GameObjects)
		{
			go.SetActive(false);
		}
		foreach (string soundId in SoundIds)
		{
			if (!string.IsNullOrEmpty(soundId))
			{ 
				SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, soundId, 0f);
			}
		}

		if (IdleGameObject != null)
		{
			IdleGameObject.SetActive(false);
		}
		if(!string.IsNullOrEmpty(IdleSoundId))
		{
			SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, IdleSoundId, 0f);
		}
	}

	private void SelectIdle()
	{
		StopAll();
		if (IdleGameObject != null)
		{
			IdleGameObject.SetActive(true);
		}
		if(!string.IsNullOrEmpty(IdleSoundId))
		{
			TormeVexNotifications.RaiseSound(IdleSoundId, null);
		}
	}

	private void SelectGameObject(int index)
	{
		StopAll();
		if (index < GameObjects.Length && GameObjects[index] != null)
		{
			GameObjects[index].SetActive(true);
		}
		if (index < SoundIds.Length && !string.IsNullOrEmpty(SoundIds[index]))
		{
			float soundDelay = 0.0f;

			if (index < SoundDelays.Length)
			{ soundDelay = SoundDelays[index]; }

			SVSoundManager.Instance.QueueSoundEvent(SoundIds[index], soundDelay, null, 0, -1);
		}
	}
	
	private IEnumerator PlayEffectAfterDelay(float delayTime = 0f)
	{
		yield return new WaitForSeconds(delayTime);
		// The integer Range excludes its upper bound, giving an index from 0 to GameObjects.Length
		// minus one.
		int index = UnityEngine.Random.Range(0, GameObjects.Length);
		SelectGameObject(index);
		
		// Objects without a cooldown entry get zero seconds before returning to idle.
		cooldown = 0;
		if (index < CooldownTimes.Length)
		{
			cooldown = CooldownTimes[index];
		}

		yield return new WaitForSeconds(cooldown);
		SelectIdle();
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		if (!SVGameManager.VisitMode && saveCoolDownToBlob)
		{
			// The saved keys must match those read in RestoreFromBlobData, where missing keys
			// restore as 0.
			return new BlobSaveDictionary() { { "startTime", startTime }, { "cooldown", cooldown } };
		}
		return null;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		if (!SVGameManager.VisitMode && saveCoolDownToBlob)
		{
			startTime = dict.GetOrDefault("startTime", 0L);
			cooldown = dict.GetOrDefault("cooldown", 0);
		}
	}
}

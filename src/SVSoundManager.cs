/*
 * Routes named sound events to pools of AudioSources grouped by category, and layers background
 * music, looping or delayed sounds and ducking stingers on top of those pools. Start builds the
 * fixed groups and subscribes to notifications, but nothing plays until Initialize runs after the
 * game finishes loading (or after the first-time intro ends), so earlier requests wait in a
 * time-sorted queue. Each event id is looked up in eventSoundMap, its ProtoSound picks a group,
 * and the nested SoundGroup reserves a free slot, loads a clip and starts it. Update drains due
 * queued events, advances fades, applies 3D volume to per-object vehicle groups and steps the
 * music playlist. Stingers and SetGroupVolume share the _processingStinger flag, so volume changes
 * made during a stinger are applied after it restores the ducked groups.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class SVSoundManager : MonoBehaviour
{
	// The default slot counts used by Start().
	public const string kLogGroup = "SoundManager";
	public const int kNumberOfAudioMusicSources = 2;
	public const int kNumberOfAudioFxSources = 14;
	public const int kNumberOfAudioDooberSources = 6;
	public const int kNumberOfDynamicSources = 3; // for sound groups assigned to dynamic sources (vehicles)
	
	/// <summary>
	/// A second copy of the same ProtoSound is refused while a playing copy started fewer than this
	/// many frames ago, unless the sound sets overrideDuplicateOverlapFrames; at frame 100, a copy
	/// started at frame 96 blocks and one from frame 95 does not.
	/// </summary>
	public const int kMaxDuplicateOverlapFrames = 5;
	/// <summary>
	/// Cap on simultaneously playing copies of one ProtoSound within a group, used when the sound's
	/// overrideMaxDuplicates is not positive.
	/// </summary>
	public const int kMaxDuplicateSoundsPlaying = 10;	// Default value
	
	/// <summary>
	/// Ramp times used when PlaySoundNow turns a forceStinger sound into a stinger: ducked groups
	/// fall to silence in 0.025 s and come back over 1.5 s.
	/// </summary>
	const float kStingerRampDownTime = 0.025f;
	const float kStingerRampUpTime = 1.5f;
	
	/// <summary>
	/// Cleared in OnDestroy only if it still points at this instance, so destroying an older
	/// manager does not unregister a newer one.
	/// </summary>
	public static SVSoundManager Instance;
	
	public string	ambientSoundEventId;// sound played on startup, for ambient sounds to be played through startup
	public string	musicSoundEventId;	// sound played on startup, for ambient and looped sounds, music etc.
	public string	introSoundEventId;
	public bool 	musicShuffle;		// if true, shuffle the sound slots
	/// <summary>
	/// musicTracklist holds a play order of soundFiles indices of the music event;
	/// currentMusicTrack is the next position to play and may equal musicTracklistCount, which
	/// means the list is used up and must wrap.
	/// </summary>
	int 			musicTracklistCount = 0;
	int[]       	musicTracklist =  new int[0];
	int 			currentMusicTrack = 0;
	System.DateTime musicNextTrackTimeStamp;
	/// <summary>
	/// Makes UpdateBGMTrack alternate between starting a track and, once that track has ended,
	/// scheduling musicNextTrackTimeStamp for the gap before the next one.
	/// </summary>
	bool 			updateMusicTimer = false;
	/// <summary>
	/// Gap between music tracks in whole seconds; the int overload of Random.Range excludes the
	/// maximum, so the defaults give 30 to 39 seconds.
	/// </summary>
	public int  	nextTrackDelayMin = 30;
	public int  	nextTrackDelayMax = 40;
	
	/// <summary>
	/// Ranges for SoundGroup.Update3D: a camera-to-ground distance at or below minHeight gives full
	/// volume and one at or above maxHeight gives silence; the source-to-pivot distance scales the
	/// same way between minDistance and maxDistance.
	/// </summary>
	public float	minHeight = 1000f;
	public float	maxHeight = 2500f;
	public float	minDistance = 200f;
	public float	maxDistance = 500f;
	
	/// <summary>
	/// ProtoSound definitions keyed by event id, loaded in Start; every play, query and stinger
	/// path looks events up here.
	/// </summary>
	SODictionary<ProtoSound>	eventSoundMap;
	
	/// <summary>
	/// Per-object groups for vehicle sounds, keyed by the source GameObject's name in the map; the
	/// list holds the same groups so Update can tick them.
	/// </summary>
	List<SoundGroup> _dynamicSoundGroupList = new List<SoundGroup>(0);
	SODictionary<SoundGroup> _dynamicSoundGroupMap;
	/// <summary>
	/// Indexed by (int)ProtoSoundGroup and filled in Start with four groups; vehicle lookups never
	/// read this array because GetSoundGroup sends them to the per-object groups.
	/// </summary>
	SoundGroup[] _soundGroups = new SoundGroup[ 4 ];
	
	/// <summary>
	/// True while a StingerProcessor coroutine runs; during that time a second stinger request only
	/// sets _overrideStinger, and SetGroupVolume defers its change into _postProcessStingerActions.
	/// </summary>
	bool _processingStinger;
	ProtoSound _overrideStinger;
	
	List<System.Action> _postProcessStingerActions = new List<System.Action>( 0 );
	
	/// <summary>
	/// GameObject created in Start that carries the AudioSources of the fixed groups; vehicle
	/// sounds played without a source object use it as their source.
	/// </summary>
	GameObject go;
	
	/// <summary>
	/// QueueSoundEvent trims the sorted queue to this length by dropping the entries that start
	/// last.
	/// </summary>
	const int MaxQueuedSounds = 10;	// If you need more, you're doing it wrong.
	List<QueuedSoundEvent> _soundEventQueue = new List<QueuedSoundEvent>( 0 );
	
	/// <summary>
	/// Set by Initialize; until then PlaySoundEvent queues instead of playing and Update does
	/// nothing, so queued sounds wait for the game to load.
	/// </summary>
	bool _settingsInited = false;
	bool _gameLoadPlayed = false;
	
	public bool DebugSounds = false;
	public bool visualizeSoundEvents = false;

	/// <summary>
	/// Read by SoundGroup.Update3D and PlaySoundSlot to silence 3D and vehicle sounds without
	/// stopping them.
	/// </summary>
	bool _mute3DSounds = false;

	public SVSoundManager()
	{
		// Initialize Instance now, not on Awake because another script that is being initialized may wish to reference us in
		// its Awake method but we might not get Awake called first.
		if ( GetType() == typeof( SVSoundManager ) )
		{
			Instance = this;
		}
	}

	public bool Mute3DSounds
	{
		get { return _mute3DSounds; }
		set { _mute3DSounds = value; }
	}
	
	// ***********************
	// UNITY MONOBEHAVIOUR STUFF

	void Start()
	{
		// All fixed-group AudioSources are added to this one new GameObject, which is named after
		// kLogGroup.
		go = new GameObject(kLogGroup);
		_soundGroups[ (int)ProtoSoundGroup.fx	] = new SoundGroup( go, kNumberOfAudioFxSources, 	ProtoSoundGroup.fx	);
		_soundGroups[ (int)ProtoSoundGroup.music	] = new SoundGroup( go, kNumberOfAudioMusicSources, ProtoSoundGroup.music	);
		_soundGroups[ (int)ProtoSoundGroup.doober] = new SoundGroup( go, kNumberOfAudioDooberSources, ProtoSoundGroup.doober);
		_soundGroups[ (int)ProtoSoundGroup.vehicle] = new SoundGroup( go, kNumberOfDynamicSources, ProtoSoundGroup.vehicle);
		
		// The map is loaded here, but playback waits for Initialize, which runs only after the
		// load event subscribed below.
		eventSoundMap = PelneVexDatabase.GetSODictionaryByType<ProtoSound>( true );
		
		TormeVexNotifications.Sound += OnSoundEvent;
		TormeVexNotifications.LoopDelaySound += OnLoopDelaySoundEvent;

		// Initialization waits for the entity load to complete, not just for Start.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnGameDidLoad;
	}

	void OnDestroy()
	{
		TormeVexNotifications.Sound				-= OnSoundEvent;
		TormeVexNotifications.LoopDelaySound	-= OnLoopDelaySoundEvent;

		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		// Also removes the intro handler that OnGameDidLoad may have added.
		TormeVexNotifications.FirstTimeIntroViewed -= TormeVexNotifications_FirstTimeIntroViewed;
		
		if ( Instance == this )
		{
			Instance = null;
		}
	}
	
	void OnGameDidLoad()
	{
		// During the first-time intro, initialization is put off until the intro-viewed
		// notification reports its end.
		if (SVBootstrap.IsPlayingFirstTimeIntro())
		{
			TormeVexNotifications.FirstTimeIntroViewed += TormeVexNotifications_FirstTimeIntroViewed;
		}
		else
		{
			Initialize();
		}
	}
	
	void TormeVexNotifications_FirstTimeIntroViewed (bool isStart)
	{
		// Only the end notification (isStart false) initializes; the start notification is
		// ignored.
		if (!isStart)
			Initialize();
	}
	
	void Initialize()
	{
		// Set first so the PlaySoundEvent calls below play at once rather than being queued.
		_settingsInited = true;
		
		// In visit mode neither the ambient nor the intro event is started, so
		// IsIntroSoundFinished turns true as soon as settings are inited; a null intro id has the
		// same effect.
		if (!SVGameManager.VisitMode)
			if (ambientSoundEventId != null)
				PlaySoundEvent(ambientSoundEventId);
			
		if (!SVGameManager.VisitMode)
			if (introSoundEventId != null)
				PlaySoundEvent(introSoundEventId);

		// The playlist starts as 0..n-1 over the music event's soundFiles (4 files give [0,1,2,3])
		// and is shuffled only when musicShuffle is set; the timestamp is set to now so the first
		// track can start as soon as the intro ends.
		musicTracklistCount = GetMusicSoundtrackCount();
		if (musicTracklistCount > 0)
		{
			musicTracklist = new int [musicTracklistCount];
			for (int i = 0; i < musicTracklistCount; i++)
				musicTracklist[i] = i;
			if (musicShuffle)	
				musicTracklist = ShuffleMusicArray(musicTracklist);
			musicNextTrackTimeStamp = SVDateTime.Now;
		}
	}
	
	/// <summary>
	/// True only after Initialize and while the intro event is not playing; music waits on it, and
	/// so do sounds marked muteDuringGameLoad.
	/// </summary>
	public static bool IsIntroSoundFinished()
	{
		return (
			Instance != null && Instance._settingsInited &&
			!Instance.SoundIsPlaying( Instance.introSoundEventId )
		);
	}
	
	void OnSoundEvent(string soundEventId, GameObject source = null)
	{
		PlaySoundEvent(soundEventId, source);
	}
	
	/// <summary>
	/// Passes the notification's arguments through unchanged.
	/// </summary>
	void OnLoopDelaySoundEvent(	string[] soundIds, bool playOnAwake, bool playOnDestroy, int maxInstances, float playAfterDelay, bool randomizeStartDelay,
                                float minStartDelay, float maxStartDelay, bool fadeIn, float fadeInTime, bool fadeOutOnDestroy, float fadeOutTime,
                                bool isLooping, int loopCount, float loopingDelay, bool stopLoopOnDestroy, bool randomizeLoopDelay, float minLoopDelay, 
                                float maxLoopDelay, GameObject sourceObject )
	{
		PlayLoopDelaySoundEvent
		(
			soundIds, playOnAwake, playOnDestroy, maxInstances, playAfterDelay, randomizeStartDelay,
			minStartDelay, maxStartDelay, fadeIn, fadeInTime, fadeOutOnDestroy, fadeOutTime, isLooping,
			loopCount, loopingDelay, stopLoopOnDestroy, randomizeLoopDelay, minLoopDelay, maxLoopDelay, sourceObject
		);
	}
	
	// ***********************
	// - PRIVATE METHODS

	// This handles looking up a sound group by an enumeration value.
	SoundGroup GetSoundGroup( ProtoSoundGroup group, GameObject source = null )
	{
		// Vehicle is checked first because vehicle groups belong to each source object, not to the
		// fixed slot in _soundGroups.
		if ( group == ProtoSoundGroup.vehicle )
		{
			// Any lookup of the vehicle group, read-only queries included, can create a per-object
			// group and add its AudioSources.
			return GetSoundGroupVehicle( group, source );
		}
		
		// Values outside the enum return null; callers treat a null group as nothing to play or
		// report.
		if ( !System.Enum.IsDefined( typeof( ProtoSoundGroup ), group ) )
		{
			return null;
		}
		
		return _soundGroups[ (int)group ];
	}

	SoundGroup GetSoundGroupVehicle( ProtoSoundGroup group, GameObject source )
	{
		// Created on the first vehicle lookup.
		if ( _dynamicSoundGroupMap == null )
		{
			_dynamicSoundGroupMap = new SODictionary<SoundGroup>();
		}
		
		// Sounds without a source object share the group keyed by the manager GameObject's name.
		if ( source == null )
		{
			source = go;
		}
		
		SoundGroup soundGroup;
		
		// A group is replaced when none exists for this name or its AudioSources were destroyed
		// along with their GameObject; objects with the same name share one group. The stale group
		// is dropped from the update list, and CreateSoundGroup overwrites its map entry.
		if ( !_dynamicSoundGroupMap.TryGetValue( source.name, out soundGroup ) || soundGroup.HasDestroyedSources() )
		{
			if ( soundGroup != null )
			{
				_dynamicSoundGroupList.Remove( soundGroup );
			}
			soundGroup = CreateSoundGroup( group, source );
		}
		
		return soundGroup;
	}
	
	SoundGroup CreateSoundGroup( ProtoSoundGroup group, GameObject source )
	{
		if ( source == null )
		{
			source = go;
		}
		
		// Adds kNumberOfDynamicSources AudioSources to the source object itself, so they are
		// destroyed along with that object.
		SoundGroup soundGroup = new SoundGroup( source, kNumberOfDynamicSources, group );
		_dynamicSoundGroupMap[ source.name ] = soundGroup;
		_dynamicSoundGroupList.Add( soundGroup );		
		
		return soundGroup;
	}
	
	// count the number of music soundtracks
	int GetMusicSoundtrackCount()
	{
		// Returns how many files the music event lists, or 0 when the id is null or missing from
		// eventSoundMap.
		if (musicSoundEventId != null)
		{
			ProtoSound data;
			eventSoundMap.TryGetValue(musicSoundEventId, out data);
			if (data != null)
				return data.soundFiles.Length;
		}
		return 0;
	}
	

	// shuffle music tracklist if option is set to shuffle
	int[] ShuffleMusicArray(int[] musicTrackArray, int lastPlayedSoundSlot = -1)
	{
		// Each index is swapped with a random position over the whole array. Then, if position 0
		// repeats lastPlayedSoundSlot, it is swapped with a random later position (1..Length-1,
		// because the int Random.Range excludes its maximum). Arrays of two or fewer entries stay
		// in order and clear musicShuffle, so later wraps don't reshuffle.
		if (musicTrackArray.Length > 2)
		{
			int temp; int randompos;
			// do the shuffle
			for (int i = 0; i < musicTrackArray.Length; i++)
			{
				temp = musicTrackArray[i];
				randompos = Random.Range(0, musicTrackArray.Length);
				musicTrackArray[i] = musicTrackArray[randompos];
				musicTrackArray[randompos] = temp;
			}
			// try to make sure the first track isnt the same as the last track played
			if (musicTrackArray[0] == lastPlayedSoundSlot)
			{
				temp = musicTrackArray[0];
				randompos = Random.Range(1, musicTrackArray.Length);   
				musicTrackArray[0] = musicTrackArray[randompos];
				musicTrackArray[randompos] = temp;
			}
		}
		else
			musicShuffle = false;
		
		return musicTrackArray;
	}
	
	// Play the next song in the playlist once the delay between tracks has passed
	void UpdateBGMTrack()
	{
		// Every condition must hold, including an unmuted music group and the music event not
		// already playing, so a playing track blocks both branches below until it ends.
		if (	IsIntroSoundFinished()
				&& !_soundGroups[(int)ProtoSoundGroup.music].Mute
				&& !_soundGroups[(int)ProtoSoundGroup.music].SoundIsPlaying(musicSoundEventId)
				&& musicSoundEventId != null 
				&& musicTracklistCount > 0 
				&& SVDateTime.Now >= musicNextTrackTimeStamp )
		{
			// First pass after a track ends: only the gap is scheduled, and the next track starts
			// on a later frame once the new timestamp is reached.
			if (updateMusicTimer)
			{
				int timertimeseconds = Random.Range(nextTrackDelayMin, nextTrackDelayMax);
				musicNextTrackTimeStamp = SVDateTime.Now.AddSeconds(timertimeseconds);
				updateMusicTimer = false;
			}
			else
			{
				// Past the end of the list, the order is reshuffled while avoiding the track just
				// played (the last entry), then the index wraps to the start. With 3 tracks, after
				// position 2 plays the index is 3, so the list is reshuffled and position 0 plays
				// next.
				if (currentMusicTrack >= musicTracklistCount)
				{
					if (musicShuffle)
						musicTracklist = ShuffleMusicArray(musicTracklist, musicTracklist[currentMusicTrack-1]);
					currentMusicTrack = 0;
				}

				// With delay 0 after initialization this plays at once and passes the chosen
				// soundFiles index, so the event plays that file rather than a random one.
				QueueSoundEvent(musicSoundEventId, 0f, go, 0f, musicTracklist[currentMusicTrack]);
				
				updateMusicTimer = true;
				currentMusicTrack++;
			}
		}		
	}
	
	public void QueueSoundEvent( string soundEventId, float delay, GameObject sourceObject = null, float fadeTimeSeconds = 0f, int soundListSlot = -1 )
	{
		// Null or empty ids are ignored without any report.
		if ( string.IsNullOrEmpty( soundEventId ) )
		{
			return;
		}
		
		// Delayed events, and any event before Initialize, are queued with an absolute Time.time
		// start; queued entries carry no soundListSlot, so when dequeued the file is picked at
		// random.
		if ( ( delay > 0f ) || !_settingsInited )
		{
			_soundEventQueue.Add( new QueuedSoundEvent() {
				eventId = soundEventId, startTime = Time.time + delay, sourceObject = sourceObject, fadeTime = fadeTimeSeconds
			});
			
			// Sorting by start time keeps the earliest-due event at index 0, which Update relies
			// on to stop draining at the first entry not yet due; with 11 entries, the one due
			// last is dropped.
			_soundEventQueue.Sort( (a, b) => { return a.startTime.CompareTo( b.startTime ); });
			
			while ( _soundEventQueue.Count > MaxQueuedSounds )
			{
				_soundEventQueue.RemoveAt( _soundEventQueue.Count-1 );
			}
		}
		else
		{
			PlaySoundNow( soundEventId, sourceObject, fadeTimeSeconds, soundListSlot );
		}		
	}
	
	void Update()
	{
		if ( _settingsInited )
		{
			// Plays every event that is due, in start order; entries queued before Initialize hold
			// the time they were queued, so all of them play on the first frame after it.
			while ( _soundEventQueue.Count > 0 && ( Time.time >= _soundEventQueue[ 0 ].startTime ) )
			{
				QueuedSoundEvent soundEvent = _soundEventQueue[ 0 ];
				
				PlaySoundNow( soundEvent.eventId, soundEvent.sourceObject, soundEvent.fadeTime );
				_soundEventQueue.RemoveAt( 0 );
			}
		
			// Fixed groups only get fade updates; Update3D runs just for the per-object vehicle
			// groups.
			for ( int i = 0; i < _soundGroups.Length; i++ )
			{
				_soundGroups[ i ].Update();
			}
			
			for ( int i = 0; i < _dynamicSoundGroupList.Count; i++ )
			{
				_dynamicSoundGroupList[ i ].Update();
				_dynamicSoundGroupList[ i ].Update3D();
			}
			
			UpdateBGMTrack();
		}
	}
	
	// - PUBLIC METHODS
	public void PlayLoopDelaySoundEvent
	(
		string[] soundIds, bool playOnAwake, bool playOnDestroy, int maxInstances, float playAfterDelay, bool randomizeStartDelay,
        float minStartDelay, float maxStartDelay, bool fadeIn, float fadeInTime, bool fadeOutOnDestroy, float fadeOutTime,
        bool isLooping, int loopCount, float loopingDelay, bool stopLoopOnDestroy, bool randomizeLoopDelay, float minLoopDelay,
        float maxLoopDelay, GameObject sourceObject
	)
	{
		// A null or empty id list does nothing.
		if ( soundIds == null || soundIds.Length == 0 )
			return;
		
		// maxInstances 0 turns the request off and -1 means unlimited; the coroutine runs on this
		// component, so nothing starts while the component is inactive or disabled.
		if ( isActiveAndEnabled && ( maxInstances != 0 ) )
		{
			StartCoroutine
			(
				LoopDelaySoundEnumerator
				(
					soundIds, playOnAwake, playOnDestroy, maxInstances, playAfterDelay, randomizeStartDelay,
					minStartDelay, maxStartDelay, fadeIn, fadeInTime, fadeOutOnDestroy, fadeOutTime, isLooping,
					loopCount, loopingDelay, stopLoopOnDestroy, randomizeLoopDelay, minLoopDelay, maxLoopDelay, sourceObject
				)
			);
		}
	}
	
	IEnumerator LoopDelaySoundEnumerator
	(
		string[] soundIds, bool playOnAwake, bool playOnDestroy, int maxInstances, float playAfterDelay, bool randomizeStartDelay,
        float minStartDelay, float maxStartDelay, bool fadeIn, float fadeInTime, bool fadeOutOnDestroy, float fadeOutTime,
        bool isLooping, int loopCount, float loopingDelay, bool stopLoopOnDestroy, bool randomizeLoopDelay, float minLoopDelay,
        float maxLoopDelay, GameObject sourceObject
	)
	{
		// One id is picked at random for each play; its instance count is taken in the group that
		// id maps to, which for vehicle sounds is the source object's own group.
		int soundIdIndex = GetRandomFromArray( soundIds );
		int soundInstances = GetSoundInstanceCount( soundIds[ soundIdIndex ], sourceObject );
		
		if ( ( maxInstances == -1 ) || ( soundInstances < maxInstances ) )
		{
			// The start delay applies only if the sound is already playing or a delay was
			// requested; otherwise the first play is immediate.
			if ( ( soundInstances > 0 ) || ( playAfterDelay > 0 ) )       
			{
				float calculatedStartDelay = CalculateDelay( playAfterDelay, randomizeStartDelay, minStartDelay, maxStartDelay );
				
				yield return new WaitForSeconds( calculatedStartDelay );
			}
			
			PlayLoopDelaySound( soundIds[ soundIdIndex ], fadeIn, fadeInTime, sourceObject );
		}
		
		// Looping continues while the source object exists and is active in the hierarchy;
		// loopCount -1 repeats without limit.
		if ( isLooping )
		{
			int loopCounter = 0;
			
			// does the caller object still exist in the hierarchy
			while ( ( sourceObject != null ) && sourceObject.activeInHierarchy )
			{ 
				// loopCounter counts only plays that passed the instance cap, so a capped
				// iteration waits again without using up loopCount.
				if ( loopCount != -1 && loopCounter >= loopCount )
				{
					break;
				}
				
				// is there a reason to stop looping early
				if ( stopLoopOnDestroy && ( ( sourceObject == null ) || !sourceObject.activeSelf ) )
				{
					break;
				}
				
				float calculatedLoopDelay = CalculateDelay( loopingDelay, randomizeLoopDelay, minLoopDelay, maxLoopDelay );
				
				yield return new WaitForSeconds ( calculatedLoopDelay );
				
				soundIdIndex = GetRandomFromArray( soundIds );
				soundInstances = GetSoundInstanceCount( soundIds[ soundIdIndex ], sourceObject );
				
				if ( ( maxInstances == -1 ) || ( soundInstances < maxInstances ) )
				{                                                                                                                                                                       
					// Repeats never fade in, whatever fadeIn is.
					PlayLoopDelaySound( soundIds[ soundIdIndex ], false, fadeInTime, sourceObject );
					
					loopCounter++;
				}
			}
		}
	}
	
	public int GetSoundInstanceCount( string soundId, GameObject source )
	{
		// Counts playing slots whose sound id matches in the group the event maps to; unknown ids
		// and ids with no group count as 0.
		if ( string.IsNullOrEmpty( soundId ) )
			return 0;
			
		ProtoSound data;
		eventSoundMap.TryGetValue( soundId, out data );
		
		if ( data != null )
		{
			SoundGroup soundGroup = GetSoundGroup( data.group, source );
			
			if ( soundGroup != null )
			{
				return soundGroup.GetSoundInstanceCount( soundId );
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// For vehicle events this checks only the group of the manager's own GameObject, because no
	/// source is passed.
	/// </summary>
	public bool SoundIsPlaying( string soundId )
	{
		if ( string.IsNullOrEmpty( soundId ) )
		{
			return false;
		}
		
		ProtoSound data;
		
		eventSoundMap.TryGetValue( soundId, out data );
		
		if ( data != null )
		{
			SoundGroup soundGroup = GetSoundGroup( data.group, null );

			if ( soundGroup != null )
			{
				return soundGroup.SoundIsPlaying( soundId );
			}
		}
		
		return false;
	}
	
	// this is needed when getting a random from a String array for looping / delay sounds.
	public int GetRandomFromArray( string[] soundIds )
	{
		// The int Random.Range excludes its upper bound, so the result is an index in 0..Length-1;
		// PlayLoopDelaySoundEvent rejects empty arrays before this is reached.
		int soundIdIndex = Random.Range(0, soundIds.Length);
		
		return soundIdIndex;
	}
	
	/// <summary>
	/// With randomizeDelay, a float in [minDelay, maxDelay] is returned; otherwise delayTime is
	/// returned, and a negative value gives 0. For example, (2, false, ...) gives 2 and (-1, false,
	/// ...) gives 0.
	/// </summary>
	public float CalculateDelay( float delayTime, bool randomizeDelay, float minDelay, float maxDelay )
	{
		// a delayTime or a delayTimeRandomizer if enabled	
		float calculatedDelay = 0;
		
		// is the calculatedDelayRandom enabled?
		if ( randomizeDelay )
		{
		   calculatedDelay = ( Random.Range ( minDelay, maxDelay ) * 100 ) / 100;
		}
		// only play sound when delay is within the delay time
		else if ( delayTime >= calculatedDelay )
		{
			calculatedDelay = delayTime;
		}
		
		return calculatedDelay;
	}
	
	public void PlayLoopDelaySound( string soundId, bool fadeIn, float fadeInTime, GameObject sourceObject )
	{
		// Without fadeIn the fade time is forced to 0, which also cancels any fade left on the
		// reused slot in PlaySoundSlot.
		if ( !fadeIn )
			fadeInTime = 0;
		
		PlaySoundEvent( soundId, sourceObject, fadeInTime );
	}
	
	public bool PlaySoundEvent(	string soundEventId, GameObject sourceObject = null, float fadeTimeSeconds = 0f, int soundListSlot = -1 )
	{
		// Before Initialize the event is queued and true is returned even though nothing has
		// played yet.
		if ( !_settingsInited )
		{
			QueueSoundEvent( soundEventId, 0f, sourceObject, fadeTimeSeconds, soundListSlot );
			return true;
		}
		
		return PlaySoundNow( soundEventId, sourceObject, fadeTimeSeconds, soundListSlot );
	}
	
	bool PlaySoundNow( string soundEventId, GameObject sourceObject = null, float fadeTimeSeconds = 0f, int soundListSlot = -1 )
	{
		if ( string.IsNullOrEmpty( soundEventId ) )
		{
			return false;
		}
		
		ProtoSound data;
		eventSoundMap.TryGetValue( soundEventId, out data );
		
		if ( data != null )
		{
			// forceStinger events always go through the stinger path and report true; the
			// one-element array holds the enum's default value, so that single group is ducked.
			if ( data.forceStinger )
			{
				PlayStingerSoundEvent( soundEventId, new ProtoSoundGroup[ 1 ], kStingerRampDownTime, kStingerRampUpTime );
				return true;
			}
			
			// Vehicle events resolve here to the source object's own group.
			SoundGroup soundGroup = GetSoundGroup( data.group, sourceObject );

			if ( soundGroup == null )
			{
				return false;
			}
			
			// An event with no files is refused before any slot is reserved.
			if ( ( data.soundFiles == null ) || ( data.soundFiles.Count() <= 0 ) )
			{
				return false;
			}
			
			// True only if a free slot was found and the duplicate limits allowed playback.
			return soundGroup.PlaySoundFile( data, sourceObject, fadeTimeSeconds, soundListSlot );
		}
		
		return false;
	}
	
	public void PlayStingerSoundEvent( string soundEventId, ProtoSoundGroup[] groupTypesToDuck = null, float rampDownSeconds = 0f, float rampUpSeconds = 0f )
	{
		// Returns early for calls that arrive before Start has loaded the map.
		if ( eventSoundMap == null )
		{
			return;
		}
		
		ProtoSound data;
		eventSoundMap.TryGetValue( soundEventId, out data );
		
		if ( data != null )
		{
			SoundGroup soundGroup = GetSoundGroup( data.group, null );
			
			if ( soundGroup == null )
			{
				return;
			}
			
			// With no groups to duck, the stinger plays as a normal one-shot in its own group.
			if ( ( groupTypesToDuck != null ) && ( groupTypesToDuck.Length > 0 ) )
			{
				// Only one StingerProcessor runs at a time; a request made during one is stored in
				// _overrideStinger instead of starting another, and is cleared when the running
				// one ends.
				if ( _processingStinger )
				{
					_overrideStinger = data;
				}
				else
				{
					_processingStinger = true;
					StartCoroutine( StingerProcessor( data, groupTypesToDuck, rampDownSeconds, rampUpSeconds ) );
				} 
			}
			else
			{
				soundGroup.PlaySoundFile( data );
			}
		}
	}
	
	IEnumerator StingerProcessor( ProtoSound data, ProtoSoundGroup[] groupTypesToDuck, float rampDownSeconds, float rampUpSeconds )
	{
		// The stinger always plays in the fx group, whatever data.group is, at that group's volume
		// read before ducking.
		var sfx = ProtoSoundGroup.fx;
		
		int stingerSlot						= -1;
		List<SoundGroup> groupsDucking		= new List<SoundGroup>( 0 );
		SoundGroup fxSoundGroup				= GetSoundGroup( sfx, null );
		
		// Each early exit clears _processingStinger; otherwise later stingers would only set the
		// override, and SetGroupVolume calls would stay deferred.
		if ( fxSoundGroup == null )
		{
			_processingStinger = false;
			yield break;
		}
		
		if ( fxSoundGroup.Mute )
		{
			_processingStinger = false;
			yield break;
		}
		
		float stingerVolume					= fxSoundGroup.Volume;
		
		// Get the sound groups that we need to duck for the time that we play the stinger.
		
		for ( int i = 0; i < groupTypesToDuck.Length; i++ )
		{
			SoundGroup soundGroup = GetSoundGroup( groupTypesToDuck[ i ], null );
			
			if ( soundGroup == null )
			{
				_processingStinger = false;
				yield break;
			}
			
			groupsDucking.Add( soundGroup );
			// Volumes are saved before ramping because SetVolume overwrites Volume at each ramp
			// step, so this saved value is what gets restored.
			soundGroup.PreStingerVolume = soundGroup.Volume;
		}

		// The slot is reserved now so nothing else claims it during the ramp; PlaySoundSlot clears
		// the reservation when it plays.
		stingerSlot							= fxSoundGroup.GetFreeSlot( data );
		
		if ( stingerSlot == -1 )
		{
			_processingStinger = false;
			yield break;
		}
		
		float activeRampSeconds				= 0;
		
		if ( rampDownSeconds != 0 )
		{
			// Linear ramp to silence driven by frame time: PreStingerVolume 0.8, rampDownSeconds
			// 0.025 and 0.0125 s elapsed give 0.4. The stinger's slot index is skipped in every
			// ducked group. While ducked, a group's Volume is lowered too, so sounds started
			// meanwhile also play quieter.
			while ( activeRampSeconds < rampDownSeconds )
			{
				activeRampSeconds				+= Time.deltaTime;
				
				foreach ( var soundGroup in groupsDucking )
				{
					float newVolume = soundGroup.PreStingerVolume - ( ( activeRampSeconds / rampDownSeconds ) * soundGroup.PreStingerVolume );
					
					soundGroup.SetVolume( newVolume, stingerSlot );
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Sets exactly 0, since the ramp's last frame may stop short of rampDownSeconds or pass
		// it.
		foreach ( var soundGroup in groupsDucking )
		{
			soundGroup.SetVolume( 0 );
		}
		
		if ( _overrideStinger != null )
		{
			data							= _overrideStinger;
		}

		// The volume is the stinger's own volume times the fx volume read before ducking; it is
		// passed as customVolume so the ducked group Volume does not apply.
		AudioSource stingerSource			= fxSoundGroup.PlaySoundSlot( stingerSlot, ( data.volume * stingerVolume ) );
		
		if ( stingerSource != null )
		{
			// Waits for the stinger to end before ramping back; if PlaySoundSlot refused to play
			// (null), the ramp up starts at once.
			while ( stingerSource.isPlaying )
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		activeRampSeconds					= 0;
		
		if ( rampUpSeconds != 0 )
		{
			while ( activeRampSeconds < rampUpSeconds )
			{
				activeRampSeconds				+= Time.deltaTime;
				
				foreach ( var soundGroup in groupsDucking )
				{
					// Linear rise from 0 to the saved volume; 0.75 s into a 1.5 s ramp gives half
					// of it.
					float newVolume = ( activeRampSeconds / rampUpSeconds ) * soundGroup.PreStingerVolume;
					
					soundGroup.SetVolume( newVolume );
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
			
		// Exact restore after the ramp, followed by any SetGroupVolume requests deferred during
		// the stinger, so those requests take effect over the restore.
		foreach ( var soundGroup in groupsDucking )
		{
			soundGroup.SetVolume( soundGroup.PreStingerVolume );
		}
		
		// Do any necessary post processing.
		while ( _postProcessStingerActions.Count > 0 )
		{
			_postProcessStingerActions[ 0 ]();
			_postProcessStingerActions.RemoveAt( 0 );
		}
		
		// The flag is cleared last, so no new processor starts until restoration and the deferred
		// actions are done.
		_overrideStinger					= null;
		_processingStinger					= false;
	}
	
	// * Exposing internal interfaces
	//Returns a free AudioSource that has been routed to the proper group, and allocates it    
	//Make sure to return it to the group when you're done with it
	public AudioSource GetFreeAudioSource( ProtoSoundGroup group )
	{
		// Returns null when there is no group. The slot is reserved with no sound data, so
		// GetFreeSlot skips it, even while it is silent, until ReturnAudioSourceToGroup clears the
		// reservation.
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		return soundGroup != null ? soundGroup.GetFreeAudioSource() : null;
	}
	
	//Use this method to return an AudioSource allocated from this AudioGroup instance
	public void ReturnAudioSourceToGroup( ProtoSoundGroup group, AudioSource source )
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		if ( soundGroup != null )
		{
			soundGroup.ReturnAudioSource( source );
		}
	}
	
	// * Layer Methods
	//Returns the ProtoSound object if the sound is marked as "loop" currently playing for each slot, or null
	public ProtoSound[] GetLoopingSounds( ProtoSoundGroup group )
	{
		// The array is indexed by slot: entry i holds slot i's ProtoSound if that slot is playing
		// and looping, else null.
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		return soundGroup != null ? soundGroup.GetLoopingSounds() : null;
	}
	
	//Pass a list of slot indices whose sounds should be stopped
	public void StopSounds( ProtoSoundGroup group, List<int> slots, float fadeOutDelay = 0f )
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );

		if ( soundGroup != null )
		{
			soundGroup.StopSounds( slots, fadeOutDelay );
		}
	}
	
	// Stops all loops that match the passed id
	public void StopLoopingSound( ProtoSoundGroup soundGroup, string soundID, float fadeOutDelay = 0f )
	{
		List<int> slots = new List<int>( 0 ); // initialize to 0 so that we never alloc.
		var loopingSounds = GetLoopingSounds( soundGroup );
		
		// Index i of loopingSounds is the slot number, so matching indices go straight to
		// StopSounds.
		for ( int i = 0; i < loopingSounds.Length; i++ )
		{
			var curSound = loopingSounds[ i ];
			
			if ( ( curSound != null ) && ( curSound.id == soundID ) )
			{
				slots.Add( i );
			}
		}
		
		if ( slots.Count > 0 )
		{
			StopSounds( soundGroup, slots, fadeOutDelay );
		}

		// if the sound is playing, it will be in one of the loop slots, but even if not playing, for safety, get rid of the event in the queue as well.
		for ( int i = _soundEventQueue.Count-1; i >= 0; i-- )
		{
			if ( _soundEventQueue[ i ].eventId == soundID )
			{
				_soundEventQueue.RemoveAt( i );
			}
		}
	}
	
	// Stops all loops that match the passed ids
	public void StopLoopingSounds( ProtoSoundGroup soundGroup, IEnumerable<string> soundIDs, float fadeOutDelay = 0f )
	{
		List<int> slots = new List<int>( 0 ); // initialize to 0 so that we never alloc.
		// Slots for all ids are collected first and stopped in one StopSounds call.
		var loopingSounds = Instance.GetLoopingSounds( soundGroup );
		
		foreach ( var soundId in soundIDs )
		{
			if ( string.IsNullOrEmpty( soundId ) )
			{
				continue;
			}
			
			for ( int i = 0; i < loopingSounds.Length; i++ )
			{
				var curSound = loopingSounds[ i ];
				
				if ( ( curSound != null ) && ( curSound.id == soundId ) )
				{
					slots.Add( i );
				}
			}

			// if the sound is playing, it will be in one of the loop slots, but even if not playing, for safety, get rid of the event in the queue as well.
			for ( int i = _soundEventQueue.Count-1; i >= 0; i-- )
			{
				if ( _soundEventQueue[ i ].eventId == soundId )
				{
					_soundEventQueue.RemoveAt( i );
				}
			}
		}

		if ( slots.Count > 0 )
		{
			Instance.StopSounds( soundGroup, slots, fadeOutDelay );
		}
	}
	
	// * Group Accessors
	//Adjust mute on the specified layer
	public bool GetGroupMute( ProtoSoundGroup group )
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		// Unknown groups read as unmuted.
		return soundGroup == null ? false : soundGroup.Mute;
	}
	
	public void SetGroupMute( ProtoSoundGroup group, bool mute )
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		if ( soundGroup == null )
		{
			return;
		}
		
		soundGroup.SetMute( mute );
	}
	
	//Adjust volume on the specified layer
	public float GetGroupVolume( ProtoSoundGroup group )
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		// -1 means there is no group for this value.
		return soundGroup == null ? -1 : soundGroup.Volume;
	}
	
	public void SetGroupVolume(	ProtoSoundGroup group, float volume	)
	{
		SoundGroup soundGroup = GetSoundGroup( group, null );
		
		if ( soundGroup == null )
		{
			return;
		}
		
		// If we are playing a Stinger, then we must defer set volume requests until after our Stinging is finished.
		
		if ( _processingStinger )
		{
			// The restore at the end of StingerProcessor would otherwise overwrite this volume
			// with the saved PreStingerVolume; the lambda captures the group and the volume for
			// that later call.
			_postProcessStingerActions.Add( () => { soundGroup.SetVolume( volume ); } );
		}
		else
		{
			soundGroup.SetVolume( volume );
		}
	}
	


	/// <summary>
	/// A fixed pool of AudioItems, each with an AudioSource on one GameObject, plus a group-wide
	/// Mute and Volume. GetFreeSlot reserves slots, PlaySoundSlot plays them and Update fades them.
	/// A sound's output volume is soundData.volume * Volume * Fade, and Update3D adds distance
	/// scaling for 3D sounds.
	/// </summary>
	private class SoundGroup
	{
		AudioItem[] _audioItems;
		
		Transform	_mainCameraTransform;
		ProtoSoundGroup _protoSoundGroup = ProtoSoundGroup.fx;
		List<AudioItem> _fadingInItems = new List<AudioItem>();
		List<AudioItem> _fadingOutItems = new List<AudioItem>();
		
		SoundGroup()
		{
		}
		
		public SoundGroup( GameObject go, int slots, ProtoSoundGroup protoSoundGroup )
		{
			Mute		= false;
			Volume		= 1f;
			
			_protoSoundGroup = protoSoundGroup;
			
			_audioItems 		= new AudioItem[ slots ];
			
			for ( int i = 0; i < slots; i++ )
			{
				_audioItems[ i ] = new AudioItem( go.AddComponent<AudioSource>(), go );
			}
			
			// We have to do this to be able to tie into the Input Manager.
			if ( _protoSoundGroup == ProtoSoundGroup.fx )
			{
				// The fx group also sets NGUITools.soundVolume; this constructor, SetMute and
				// SetVolume keep it at 0 when muted and at Volume otherwise.
				NGUITools.soundVolume = Mute ? 0f : Volume;
			}
			
			// The camera transform is cached once; if there is no main camera at construction,
			// Update3D does nothing for this group.
			if ( Camera.main != null )
			{
				_mainCameraTransform = Camera.main.transform;
			}
		}
		
		public bool Mute { get; private set; }
		public float Volume { get; private set; }
		/// <summary>
		/// Set by StingerProcessor before ducking and used as both the base of the ramp and the
		/// target of the restore.
		/// </summary>
		public float PreStingerVolume { get; set; }
		
		static IEnumerator FadeInWhenThemeFinished( AudioItem item, float fadeInTime )
		{
			// The source's current volume becomes the target. The source stays silent until the
			// intro ends, then rises in steps of 0.1 spaced so the rise takes about fadeInTime; a
			// target of 0.5 over 0.8 s gives 5 steps of 0.16 s. The loop stops early if the source
			// stops, and the final line still sets the target.
			float targetVol = item.audioSource.volume;
			item.audioSource.volume = 0;
			
			while ( !IsIntroSoundFinished() )
			{
				yield return null;
			}
			
			float incrementAmount = 0.1f;
			float updateDelay = incrementAmount * fadeInTime / targetVol;
			var wait = new WaitForSeconds( updateDelay );
			float updatedVol = 0;
			
			while ( updatedVol < targetVol && item.audioSource.isPlaying )
			{
				updatedVol += incrementAmount;
				yield return wait;
				
				item.audioSource.volume = updatedVol;
			}
			
			item.audioSource.volume = targetVol;
		}
		
		public int GetSoundInstanceCount( string soundId )
		{
			// Only slots that are playing with a matching id count; reserved slots that have not
			// started do not.
			int instanceCount = 0;
			
			for ( int i = 0, iLen = _audioItems.Length; i < iLen; i++ )
			{
				AudioItem item = _audioItems[ i ];
				
				if
				(
					( item != null ) &&
					( item.audioSource != null ) &&
					item.audioSource.isPlaying &&
					( item.soundData != null ) &&
					( item.soundData.id == soundId )
				)
				{
					instanceCount++;
				}
			}
			
			return instanceCount;
		}
		
		public bool SoundIsPlaying( string soundId )
		{
			for ( int i = 0, iLen = _audioItems.Length; i < iLen; i++ )
			{
				AudioItem item = _audioItems[ i ];
				
				if
				(
					( item != null ) &&
					( item.audioSource != null ) &&
					item.audioSource.isPlaying &&
					( item.soundData != null ) &&
					( item.soundData.id == soundId )
				)
				{
					return true;
				}
			}
			
			return false; // sound with the id was not found playing in the given group
		}
		
		public void SetMute( bool mute )
		{
			// Only sources that are already playing change; sources started later take Mute in
			// PlaySoundSlot.
			Mute						= mute;
			
			AudioSource source			= null;
			
			foreach ( AudioItem item in _audioItems )
			{
				source					= item.audioSource;
				
				if ( source.isPlaying )
				{
					source.mute			= Mute;
				}
			}
			
			if ( _protoSoundGroup == ProtoSoundGroup.fx )
			{
				NGUITools.soundVolume = Mute ? 0f : Volume;
			}
		}
		
		public void SetVolume( float newVolume, int slotToSkip = -1 )
		{
			// Sets each playing source to soundData.volume * Volume without Fade or 3D scaling
			// (0.5 * 0.6 = 0.3); slotToSkip lets the stinger's slot keep its own volume.
			Volume						= newVolume;
			
			for ( int i = 0; i < _audioItems.Length; i++ )
			{
				if ( i == slotToSkip )
				{
					continue;
				}
				
				AudioItem item			= _audioItems[ i ];
				
				if ( item.audioSource.isPlaying )
				{
					item.audioSource.volume = ( item.soundData != null ) ? ( item.soundData.volume * Volume ) : Volume;
				}
			}
			
			// We have to do this to be able to tie into the Input Manager.
			if ( _protoSoundGroup == ProtoSoundGroup.fx )
			{
				NGUITools.soundVolume = Mute ? 0f : Volume;
			} 
		}

		public bool PlaySoundFile( ProtoSound data, GameObject sourceObject = null, float fadeTimeSeconds = 0f, int soundListSlot = -1 )
		{
			if ( this == null )
			{
				return false;
			}

			// GetFreeSlot reserves a slot and stores data in it for PlaySoundSlot to read; -1
			// means every slot is busy and the sound is dropped.
			int slot					= GetFreeSlot( data );
			
			if ( slot != -1 && PlaySoundSlot( slot, sourceObject: sourceObject, fadeTimeSeconds: fadeTimeSeconds, soundListSlot: soundListSlot) != null )
			{
				return true;
			}
			
			return false;
		}
		
		public void Update3D()
		{
			// Needs a cached camera, and a live manager for the distance settings.
			if ( _mainCameraTransform == null || SVSoundManager.Instance == null )
			{
				return;
			}
			
			Ray cameraRay			= new Ray( _mainCameraTransform.position, _mainCameraTransform.forward );
			
			float distance			= 0;
			
			// Finds where the camera's forward ray meets the ground plane y = 0, with distance as
			// the ray length to that point; if the ray does not hit the plane, volumes stay as
			// they are.
			if ( new Plane( Vector3.up, Vector3.zero ).Raycast( cameraRay, out distance ) )
			{
				// heightScalar is 1 at or below minHeight and 0 at or above maxHeight; with 1000
				// and 2500, a distance of 1750 gives 0.5. pivot is the ground point the camera
				// looks at.
				float heightScalar	= Mathf.InverseLerp( SVSoundManager.Instance.maxHeight, SVSoundManager.Instance.minHeight, distance );
				Vector3 pivot		= _mainCameraTransform.position + _mainCameraTransform.forward * distance;
				
				for ( int i = 0; i < _audioItems.Length; i++ )
				{
					AudioItem item	= _audioItems[ i ];
					
					// Only playing 3D sounds that have a position object are scaled; sourceObject
					// is the GameObject the group's sources were added to.
					if
					(
						( item.audioSource != null ) && item.audioSource.isPlaying &&
						( item.soundData != null ) && item.soundData.is3D && ( item.sourceObject != null )
					
					)
					{	
						if ( SVSoundManager.Instance.Mute3DSounds )
						{
							item.audioSource.volume = 0;
						}
						else
						{
							// Distance from the pivot scales the same way: with 200 and 500, 350
							// gives 0.5, so soundData volume 0.8 at group Volume 1 and
							// heightScalar 0.5 plays at 0.8 * 1 * 0.5 * 0.5 = 0.2. Fade is not
							// part of this product.
							float distanceScalar	= Vector3.Distance( pivot, item.sourceObject.transform.position );
							float sourceScalar		= Mathf.InverseLerp( SVSoundManager.Instance.maxDistance, SVSoundManager.Instance.minDistance, distanceScalar );
							
							item.audioSource.volume = item.soundData.volume * Volume * heightScalar * sourceScalar;
						}
					}
				}
			}
		}

		public void Update()
		{
			// A finished fade is removed by moving the last entry into its place and shrinking
			// count, then i-- revisits the moved item; list order is not kept.
			for ( int i = 0, count = _fadingInItems.Count; i < count; i++ )
			{
				AudioItem item = _fadingInItems[ i ];
				
				// Items never played through PlaySoundSlot have no group and are skipped.
				if ( item == null || item.soundGroup == null )
					continue;
				
				item.FadeTimeRemaining -= Time.deltaTime;
				
				if ( item.FadeTimeRemaining <= 0 )
				{
					item.Fade = 1f;
					item.FadeTime = 0f;
					
					_fadingInItems[ i ] = _fadingInItems[ count - 1 ];
					_fadingInItems.RemoveAt( count - 1 );
					
					i--;
					count--;
					
					continue;
				}
				
				// Fade rises linearly: FadeTime 2 with 1.5 s remaining gives 0.25; the Fade setter
				// writes the source volume.
				item.Fade = 1f - item.FadeTimeRemaining / item.FadeTime;
			}
			
			for ( int i = 0, count = _fadingOutItems.Count; i < count; i++ )
			{
				AudioItem item = _fadingOutItems[ i ];
				
				if ( item == null || item.soundGroup == null )
					continue;
			
				item.FadeTimeRemaining -= Time.deltaTime;
				
				// When a fade-out completes the source is stopped, which lets GetFreeSlot reuse
				// the slot.
				if ( item.FadeTimeRemaining <= 0 )
				{
					item.Fade = 0;
					item.FadeTime = 0;
					
					_fadingOutItems[ i ] = _fadingOutItems[ count - 1 ];
					_fadingOutItems.RemoveAt( count - 1 );
					
					i--;
					count--;
					
					if ( item.audioSource != null )
					{
						item.audioSource.Stop();
					}
					
					continue;
				}
				
				// Fade falls linearly from 1 toward 0: 0.5 s left of 2 s gives 0.25.
				item.Fade = item.FadeTimeRemaining / item.FadeTime;
			}
		}
		
		bool AllowedToPlaySoundEvent( ProtoSound protoSound )
		{
			// Scans slots already playing this same ProtoSound object, compared by reference
			// rather than by id; a match started after frameCeiling refuses at once, and otherwise
			// each match counts toward the cap checked after it.
			int frameCeiling		= Time.frameCount - kMaxDuplicateOverlapFrames;
			int frameStart			= Time.frameCount;
			int soundsPlayed		= 0;
			
			for ( int i = 0, count = _audioItems.Length; i < count; i++ )
			{
				AudioItem item		= _audioItems[ i ];
				
				if
				(
					item != null &&
					( item.soundData == protoSound ) &&
					item.audioSource != null && item.audioSource.isPlaying
				)
				{
					if ( ( item.frameStarted > frameCeiling ) && !item.soundData.overrideDuplicateOverlapFrames )
					{
						return false;
					}
					
					if ( item.frameStarted < frameStart )
					{
						frameStart		= item.frameStarted;
					}
					
					soundsPlayed++;
				}
				
				// The cap is checked at each slot during the scan; a positive
				// overrideMaxDuplicates replaces kMaxDuplicateSoundsPlaying, so with a cap of 2,
				// finding two playing copies refuses a third.
				if
				(
					( item != null ) &&
					( item.soundData == protoSound ) &&
					( item.soundData.overrideMaxDuplicates > 0 )
				)
				{
					if ( soundsPlayed >= item.soundData.overrideMaxDuplicates )
					{
						return false;
					}
				}
				else if ( soundsPlayed >= kMaxDuplicateSoundsPlaying )
				{
					return false;
				}
			}
			
			return true;
		}
		
		public AudioSource PlaySoundSlot( int slot, float customVolume = -1, GameObject sourceObject = null, float fadeTimeSeconds = 0, int soundListSlot = -1 )
		{
			AudioItem item				= _audioItems[ slot ];
			int randomSoundId			= 0;
			// The reservation is cleared first, so every early return below also releases the
			// slot.
			item.reservedItem			= false;
			
			// Slots reserved through GetFreeAudioSource have no soundData and can't be played
			// here.
			if ( item.soundData == null )
			{
				return null;
			}
			
			// The slot being started is not playing yet, so it is not counted as a duplicate of
			// itself.
			bool allowedToPlayEvent		= AllowedToPlaySoundEvent( item.soundData );
			
			if ( !allowedToPlayEvent )
			{
				return null;
			}
			
			if ( ( item.soundData.soundFiles == null ) || ( item.soundData.soundFiles.Length == 0 ) )
			{
				return null;
			}
			
			// A negative or out-of-range soundListSlot picks a random file; slot 5 with 3 files
			// picks any of 0..2.
			if ( soundListSlot < 0 || soundListSlot >= item.soundData.soundFiles.Length )
			{
				randomSoundId				= Random.Range( 0, item.soundData.soundFiles.Length );
			}
			else
			{
				randomSoundId				= soundListSlot;
			}
			
			// The group is assigned first so the Fade setter below writes the volume.
			item.soundGroup				= this;
			
			item.audioSource.loop		= item.soundData.loop;
			// The clip is loaded by path under Sounds/ using the chosen file name.
			item.audioSource.clip		= SVAssetManager.Load<AudioClip>( "Sounds/" + item.soundData.soundFiles[ randomSoundId ] );
	
			item.Fade = 1;

			// 3D has already been updated, sound starts at 0 volume
			if ( _protoSoundGroup == ProtoSoundGroup.vehicle && SVSoundManager.Instance.Mute3DSounds )
			{
				item.audioSource.volume = 0;
			}
			else if ( customVolume == -1 )
			{
				// customVolume -1 means soundData.volume * group Volume; any other value is
				// applied as given.
				item.audioSource.volume		= item.soundData.volume * this.Volume * item.Fade;
			}
			else
			{
				item.audioSource.volume = customVolume;
			}
			
			// Mute mechanism:
			// sounds marked to mute during game load fade in once the intro sound has finished.
			if ( !Mute && item.soundData.muteDuringGameLoad && !SVSoundManager.IsIntroSoundFinished() )
			{
				// If the group is unmuted and the intro is still playing, the sound starts silent
				// and fades in over 0.8 s once the intro ends; otherwise the source takes the
				// group's Mute.
				SVSoundManager.Instance.StartCoroutine( FadeInWhenThemeFinished( item, 0.8f ) );
			}
			else
			{
				item.audioSource.mute		= Mute;
			}
			
			item.audioSource.Play();
			
			// Used by the duplicate-overlap check in AllowedToPlaySoundEvent.
			item.frameStarted				= Time.frameCount;

			
			// fade begins as soon as play is initiated.
			if ( fadeTimeSeconds > 0 )
			{
				// Fade 0 sets the volume to 0 right after Play, overriding the volume chosen
				// above, and Update raises it from there; any pending fade-out on this reused slot
				// is cancelled.
				item.Fade = 0;
				item.FadeTime = item.FadeTimeRemaining = fadeTimeSeconds;
				_fadingOutItems.Remove( item );
				
				if ( !_fadingInItems.Contains( item ) )
				{
					_fadingInItems.Add( item );
				}
			}
			// Make sure this slot isn't fading
			else if ( fadeTimeSeconds == 0 )
			{
				// A zero fade removes any fade still attached to this reused slot so Update
				// doesn't change or stop the new sound; negative values leave the fade lists as
				// they are.
				_fadingOutItems.Remove( item );
				_fadingInItems.Remove( item );
			}
			
			// Applies 3D scaling right away to the new sound and to the group's other playing 3D
			// sounds.
			Update3D();
			
			return item.audioSource;
		}

		// get a free slot that is not currently playing audio
		public int GetFreeSlot( ProtoSound data )
		{					
			// Takes the first slot that is neither reserved nor playing, reserves it and stores
			// data; returns -1 when there is none, for example with all 14 fx slots busy.
			if ( _audioItems != null )
			{				
				for ( int i = 0; i < _audioItems.Length; i++ )
				{
					AudioItem item	= _audioItems[ i ];
					
					// ignore NULL entries
					if ( item != null && !item.reservedItem )
					{
						// ignore null audio sources
						if ( item.audioSource != null )
						{
							if ( !item.audioSource.isPlaying )
							{
								item.reservedItem	= true;
								item.soundData		= data;
								
								return i;
							}
						}
					}
				}
			}
			
			return -1;
		}
		
		public AudioSource GetFreeAudioSource()
		{
			int slot					= GetFreeSlot( null );
			
			return slot == -1 ? null : _audioItems[ slot ].audioSource;
		}
		
		public void ReturnAudioSource( AudioSource source )
		{
			for ( int i = 0; i < _audioItems.Length; i++ )
			{
				// Clears the reservation on any slot using this source; the source itself is not
				// stopped.
				if ( _audioItems[ i ].audioSource == source )
				{
					_audioItems[ i ].reservedItem = false;
				}
			}
		}
		
		public bool HasDestroyedSources()
		{
			// All of the group's sources were added to the same GameObject, so a null first source
			// is taken to mean that object was destroyed.
			return ( _audioItems.Length > 0 ) && ( _audioItems[ 0 ].audioSource == null );
		}
		
		public ProtoSound[] GetLoopingSounds()
		{
			ProtoSound[] loopingSounds	= new ProtoSound[ _audioItems.Length ];
			
			for ( int i = 0; i < _audioItems.Length; i++ )
			{
				if ( _audioItems[ i ].audioSource.isPlaying && _audioItems[ i ].audioSource.loop )
				{
					loopingSounds[ i ]	= _audioItems[ i ].soundData;
				}
				else
				{
					loopingSounds[ i ]	= null;
				}
			}
			
			return loopingSounds;
		}
		

		public void StopSounds( List<int> slots, float fadeOutDelay = 0f )
		{
			foreach ( var slot in slots )
			{
				// Indices beyond the pool are ignored and idle slots are skipped.
				if ( ( slot < _audioItems.Length ) && _audioItems[ slot ].audioSource.isPlaying )
				{
					if ( fadeOutDelay > 0 )
					{
						StopWithFade( _audioItems[ slot ], fadeOutDelay );
					}
					else
					{
						_audioItems[ slot ].audioSource.Stop();
					}
				}
			}
		}

		void StopWithFade( AudioItem item, float fadeTimeSeconds )
		{
			// A non-positive time stops the sound at once and clears both fade lists.
			if ( fadeTimeSeconds <= 0 )
			{ 
				_fadingInItems.Remove( item );
				_fadingOutItems.Remove( item );

				item.audioSource.Stop();
			}
			else
			{
				_fadingInItems.Remove( item );
				
				// A slot already fading out keeps its current timing; a slot that was fading in
				// switches to fading out, starting again from Fade 1 over the new time.
				if ( !_fadingOutItems.Contains( item ) )
				{
					item.FadeTime = item.FadeTimeRemaining = fadeTimeSeconds;
					_fadingOutItems.Add( item );
				}
			}
		}

		
		/// <summary>
		/// Per-slot state: reservedItem marks a slot claimed by GetFreeSlot but not yet played,
		/// soundGroup is set on first play, frameStarted records the frame it started, and Fade
		/// scales volume between 0 and 1.
		/// </summary>
		private class AudioItem
		{
			public bool			reservedItem;			
			public AudioSource	audioSource;			
			public ProtoSound	soundData;
			public GameObject	sourceObject;
			public SoundGroup	soundGroup;
			
			float				_fadeTime;
			float				_fadeTimeRemaining;
			public int			frameStarted			= -1;
			float				_fade					= 1f;

			public AudioItem( AudioSource source, GameObject sourceObj )
			{
				audioSource							= source;
				sourceObject						= sourceObj;
			}

			public float Fade
			{
				get
				{
					return _fade;
				}
				
				set
				{
					// Clamped to 0..1; once the item has a group, the setter also writes volume as
					// soundData.volume (1 if there is none) * group Volume * fade.
					_fade = Mathf.Max( 0f, Mathf.Min( 1f, value ) );
					
					if ( ( audioSource != null ) && ( soundGroup != null ) )
					{
						audioSource.volume = ( ( soundData != null ) ? soundData.volume : 1 ) * soundGroup.Volume * _fade;
					}
				}
			}

			public float FadeTime
			{
				get
				{
					return _fadeTime;
				}
				
				set
				{
					// Both fade times clamp at 0, so FadeTimeRemaining stops at 0 and Update's <=
					// 0 test ends the fade.
					_fadeTime = Mathf.Max( 0f, value );
				}
			}
			
			public float FadeTimeRemaining
			{
				get
				{
					return _fadeTimeRemaining;
				}
				
				set
				{
					_fadeTimeRemaining = Mathf.Max( 0f, value );
				}
			}
		}
	}

	/// <summary>
	/// Queue entry with an absolute Time.time start; Update plays it with its fade time once it is
	/// due.
	/// </summary>
	private struct QueuedSoundEvent
	{
		public string		eventId;
		public float		startTime;
		public GameObject	sourceObject;
		public float		fadeTime;
	}
}

/*
 * Previews a promoted song inside a MOTD panel and links to a platform-specific music store page.
 * Start records whether the music and fx sound groups were muted. A preview click mutes the music,
 * fx and doober groups, borrows a music-group audio source and streams an MP3 from runtime config.
 * Two coroutines then wait for the clip to load and for playback to end. Pause, song end, failed
 * load, app pause and destroy all call RestoreMuteStates to put the recorded mute states back, and
 * UpdatePlayButton keeps the play, pause and spinner objects in step with playback.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class MusicPromoMOTD : MonoBehaviour, IMotdData
{
	public UILabel MusicStoreButtonLabel;
	public string ZRuntimeKey;
	public GameObject PlayButton;
	public GameObject PauseButton;
	public GameObject Spinner;

	/// <summary>
	/// Taken from the music group on the first preview and reused by later previews; OnDestroy
	/// stops it and gives it back to the group.
	/// </summary>
	private AudioSource _audioSource;
	/// <summary>
	/// Defaults to false until Start runs, so RestoreMuteStates called before Start would unmute
	/// the music group.
	/// </summary>
	private bool _initialMusicMute;
	/// <summary>
	/// Also restores the doober group, since no separate doober state is recorded.
	/// </summary>
	private bool _initialFXMute;

	public ProtoMotd MotdData { get; set; }		// required for IMotdData
	public MotdMainDialog MotdMainDialog { get; set; }
	private const string kLogGroup = "MusicPromoMOTD";

	void Start()
	{
		if (MusicStoreButtonLabel != null)
			MusicStoreButtonLabel.text = ZLoc.T("Dialogs", "MOTD_MusicStore_" + GameHelper.PlatformId);

		_initialMusicMute = SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.music);
		_initialFXMute = SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.fx);
	}

	/// <summary>
	/// Set on application quit so that OnDestroy skips the sound manager cleanup while the app
	/// shuts down.
	/// </summary>
	private bool quitting;

	void OnApplicationQuit()
	{
		quitting = true;
	}

	void OnDestroy()
	{
		if (!quitting)
		{
			if (_audioSource != null)
			{
				if (_audioSource.isPlaying)
				{
					_audioSource.Stop();
				}
				SVSoundManager.Instance.ReturnAudioSourceToGroup(ProtoSoundGroup.music, _audioSource);
			}
			RestoreMuteStates();
		}
	}

        void OnCloseClick()
        {
            if (this.MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
            }
        }

	/// <summary>
	/// Restore all sound mutes to their original states.
	/// </summary>
	void RestoreMuteStates()
	{
		if (SVSoundManager.Instance == null)
			return;

		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, _initialMusicMute);
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, _initialFXMute);
		// Doober reuses the fx state; for example, if fx was muted at Start, doober ends up muted
		// too.
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.doober, _initialFXMute);
	}

	/// <summary>
	/// enabled=true shows Play and hides Pause, and false does the reverse; the spinner is set on
	/// its own. For example, (true, true) while loading shows Play with the spinner, and (false)
	/// shows Pause with no spinner.
	/// </summary>
	void UpdatePlayButton(bool enabled, bool spinner=false)
	{
		if (PlayButton != null)
			PlayButton.SetActive(enabled);
		if (PauseButton != null)
			PauseButton.SetActive(!enabled);
		if (Spinner != null)
			Spinner.SetActive(spinner);
	}

	void OnApplicationPause(bool paused)
	{
		// Passing null pauses playback without recording a pause click stat.
		OnPauseSongClicked(null);
		RestoreMuteStates();
	}

	void OnGoToMusicStore(GameObject button)
	{
		if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f); // fail: 1827513
            return;
        }
        
		// With an empty or missing store URL nothing opens, but the download click is still
		// tracked.
		string redirectUrl = SVZRuntime.GetOrDefault(ZRuntimeKey + "_Store_" + GameHelper.PlatformId, string.Empty);
		if (!string.IsNullOrEmpty(redirectUrl))
		{
			GameSettingsDialog.VisitUrl(redirectUrl);
		}

		StatManager.Instance.TrackCount("hud_clicks", "motd", ZRuntimeKey, "download", 1);
	}

	void OnPauseSongClicked(GameObject button)
	{
		UpdatePlayButton(true);

		if (_audioSource != null && _audioSource.isPlaying)
		{
			_audioSource.Pause();
			RestoreMuteStates();
		}

		if (button != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", ZRuntimeKey, "pause", 1);
		}
	}

	void OnPreviewSongClicked(GameObject button)
	{
		if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f); // fail: 1827513
            return;
        }

		// Ignore clicks if the song is already downloading
		if (Spinner != null && Spinner.activeSelf)
			return;

		// The active spinner is what the check above uses to ignore repeat clicks until loading
		// ends.
		UpdatePlayButton(true, true);

		// Mute all sounds, we don't want any gameplay sounds sneaking in.
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.music, true);
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.fx, true);
		SVSoundManager.Instance.SetGroupMute(ProtoSoundGroup.doober, true);

		FetchClip();
		StartCoroutine(PlayWhenReady());

		StatManager.Instance.TrackCount("hud_clicks", "motd", ZRuntimeKey, "play", 1);
	}

	void FetchClip()
	{
		if (_audioSource == null)
		{
			_audioSource = SVSoundManager.Instance.GetFreeAudioSource(ProtoSoundGroup.music);
			_audioSource.volume = 0.8f;
			_audioSource.mute = false;
			_audioSource.loop = false;

			// Fetch the MP3 link.
			string mp3Url = SVZRuntime.GetOrDefault(ZRuntimeKey + "_MP3", string.Empty);
			// With no MP3 URL configured the clip stays null, and PlayWhenReady then resets the
			// buttons and the mutes.
			if (!string.IsNullOrEmpty(mp3Url))
			{
				// Create the WWW object to download it.
				WWW intro = new WWW(mp3Url);

				// Assign the audio clip.
				_audioSource.clip = intro.GetAudioClip(false, true);
			}
		}
	}

	IEnumerator PlayWhenReady()
	{
		// Checks once per frame while the streamed clip is still loading.
		while (_audioSource != null && _audioSource.clip != null && _audioSource.clip.loadState == AudioDataLoadState.Loading)
		{
			yield return null;
		}

		if (_audioSource != null && _audioSource.clip == null)
		{
			UpdatePlayButton(true);
			RestoreMuteStates();
			yield break;
		}

		// It can happen that the song is already playing because the user spam-clicked
		// the play button.
		if (!_audioSource.isPlaying)
		{
			_audioSource.Play();
		}

		UpdatePlayButton(false);
		// Pause also makes isPlaying false, so pausing ends this watcher too and restores the
		// mutes.
		StartCoroutine(OnSongFinished());
	}

	IEnumerator OnSongFinished()
	{
		while (_audioSource != null && _audioSource.isPlaying)
		{
			yield return null;
		}

		// If the pause button is activer, switch it back to the play button.
		UpdatePlayButton(true);
		RestoreMuteStates();
	}
}

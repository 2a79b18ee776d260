/*
 * Drives a game-board button that either opens the reward wheel dialog or tries to play a
 * "game_board" video ad. When no video can play, it shows a popup explaining why. Game mode and
 * Enabled both stay false until an experiment event sets _expLoaded. Start subscribes to
 * experiment, ad-view and nine-second update events, and each event re-raises change notifications
 * for the three bound properties. OnDestroy removes these subscriptions.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

//On the GameBoard model, if there are 2+ normal W2Es and 2 or more game based W2E rollers
//this will replace one of the normal W2E buttons
public class WatchToEarnGameBoardProp : ViewModelBase {
	/// <summary>
	/// Only OnExperimentsLoaded sets this, and nothing resets it to false; it gates both GameModeOn
	/// and Enabled.
	/// </summary>
	private bool _expLoaded = false;

	public WatchToEarnGameBoardProp() {}

	public override void Initialize(ViewModelBase parent, params object[] models) {
		base.Initialize(parent, models);
	}

	public void OnClick() {
		// GameModeOn is read at click time, so a click before experiments load takes the video
		// path.
		if (GameModeOn) {
			OnPlayGame();
		} else {
			OnViewNormalW2E();
		}
		// Counted once per click, after whichever branch ran.
		StatManager.Instance.TrackCount("game_actions", "w2e", AdsPlatformManager.Instance.GetTypeForSlotID("game_board"), "view_surfacing", null, "watch_dialog", 1);
	}

	// player wants to play w2e tiers
	private void OnPlayGame() {
		RewardWheelManager.Instance.OpenGameBoardWheelDialog();
	}
	
	// player wants to watch a video w2e
	private bool OnViewNormalW2E() {
		AdsPlatformManager apm = AdsPlatformManager.Instance;
		bool idfaOn = AdsPlatformManager.IsIDFAEnabled();
		bool canPlayVideo = apm.IsFeatureEnabled("game_board") &&
			apm.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID);
		// The IDFA check comes first, so with IDFA off its popup shows even if a video could play.
		if (!idfaOn) {
			//The popup for when IDFA's not enabled
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_IDFAOff_Title", "WatchToEarn_IDFAOff_Text", "Okay");
			dialog.DismissOnFocusOutside = true;
		} else if (canPlayVideo && AdsPlatformManager.Instance.HasViews()) {
			apm.ShowVideoAd("game_board", true);
		} else if(AdsPlatformManager.GetDisableReason() == "Level") {
			//The popup for when an earn is not unlocked
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_VideoConfirm_Title", "WatchToEarn_UnlocksAtLevel", "OK");
			dialog.DismissOnFocusOutside = true;
			System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
			// The "WatchToEarnLevelGate" setting is cast to int and fills the "level" replacement
			// in the unlock text.
			dict["level"] = (int)PelneVexDatabase.GetSetting("WatchToEarnLevelGate");
			dialog.SetLocReplacements(dict);
		} else {
			//The popup for when we're out of videos to watch
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("WatchToEarn_NoVideos_Title", "WatchToEarn_NoVideos_Text", "OK");
			dialog.DismissOnFocusOutside = true;
			// This count records the number of views available rather than 1, and looks up the
			// type for a null slot ID.
			StatManager.Instance.TrackCount("game_actions", "w2e", AdsPlatformManager.Instance.GetTypeForSlotID(null), "view_surfacing", null, "no_ads_dialog", AdsPlatformManager.Instance.GetViewsAvailable());
		}
		// The result is always true, and OnClick ignores it.
		return true;
	}

	void Start() {
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsLoaded;
		EosManager.Instance.ExperimentsInitialized += OnExperimentsLoaded;
		AdsPlatformManager.OnUpdateViews += RefreshProperties;
		SVGameNotifications.PeriodicUpdate9Sec += RefreshProperties;
		// Initializes with no parent if nothing did so before Start, then refreshes so bindings
		// read current values.
		if(!IsInitialized)
			Initialize(null);
		RefreshProperties();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (EosManager.Instance != null) {
			EosManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
		}
		AdsPlatformManager.OnUpdateViews -= RefreshProperties;
		SVGameNotifications.PeriodicUpdate9Sec -= RefreshProperties;
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsLoaded;
	}

	void OnExperimentsLoaded() {
		_expLoaded = true;
		RefreshProperties();
		// Only the EosManager subscription is dropped here, so later experiment overrides still
		// trigger refreshes until OnDestroy.
		EosManager.Instance.ExperimentsInitialized -= OnExperimentsLoaded;
	}

	public bool GameModeOn {
		get { return _expLoaded && RewardWheelManager.FEATURE_ON; }
	}

	public bool Enabled {
		get {
			bool idfaFM = AdsPlatformManager.Instance.IsFeatureEnabled("game_board");
			// A "Memory Size" reason, or any reason containing "tt_w2e", forces the flag off. A
			// "Level" reason with the flag off turns it back on, so the result then depends only
			// on _expLoaded and CanShowVideoAd.
			if (AdsPlatformManager.GetDisableReason() == "Memory Size" ||
			    AdsPlatformManager.GetDisableReason().Contains("tt_w2e")) {
				idfaFM = false;
			}
			if (!idfaFM && AdsPlatformManager.GetDisableReason() == "Level")
				idfaFM = true;
			return _expLoaded && (AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID) && idfaFM);
		}
	}

	public bool VideosAvailable {
		get { 
			AdsPlatformManager apm = AdsPlatformManager.Instance;
			// Unlike Enabled, this ignores _expLoaded and CanShowVideoAd.
			return apm.HasViews() && apm.IsFeatureEnabled("game_board");
		}
	}

	private void RefreshProperties() {
		// These strings must match the property names exactly, or bound views will not update.
		NotifyPropertyChanged("GameModeOn");
		NotifyPropertyChanged("Enabled");
		NotifyPropertyChanged("VideosAvailable");
	}
}

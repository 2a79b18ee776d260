using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;

/// <summary>
/// Dialog for a feature locked by level, social sign-in or a time limit; Update closes it once
/// level and connection requirements are both met.
/// </summary>
public class GenericLockedPanel : MonoBehaviour
{
	public enum IconType {
		FarmHands,
		SalesmanNed,
		PrizeTent,
		GameOfChance,
		Sophia, 
		EagleEyeEddie, 
		Pike, 
		Farmstand,
		Lighthouse,
		WebConnect,
		CaliforniaMilk,
		SpecialEvent,
		Mastery,
		POI,
		Workshop,
		ShellyTheMermaid,
		Events,
		ComingSoon,
		CrittersComingSoon,
		CritterCenter,
		CritterHabitat,
		LandExpansion,
		/// <summary>
		/// Length marks "no icon"; every other value indexes IconObjects, so new entries must keep
		/// list order and go before Length.
		/// </summary>
		Length,
	}
	
	public List<GameObject> IconObjects;
	
	public GameObject LockIcon;
	
	public GameObject SocialLockedContainer;
	public GameObject GameCenterConnect;
	public GameObject GooglePlusConnect;
	public GameObject SocialConnectContainer;
	public ButtonConnectToFacebook FacebookConnectIncentive;
	public ButtonConnectToFacebook FacebookConnect;
	
	public UILabel Title;
	public UILabel LevelLockedLabel, LevelLockDescription;

	public UISprite Icon;
	
	public GameObject ExpiringContainer;
	public UILabel ExpiringLabel;
	
	public GenericLockedPanelPOI POIScript;
	public GenericLockedPanelComingSoon ComingSoonScript;
	public LandExpansionDialog LandExpansionScript;	
	public GenericLockedPanelComingSoon CrittersComingSoonScript;
	public GenericLockedPanelComingSoon CritterCenter;
	public GenericLockedPanelCritterHabitat CritterHabitatScript;

	public bool IsSocialGated { get { return _isSocialGated; } }

	private bool _isSocialGated;
	private bool _isFacebookOnly;
	private int _unlockLevel;
	private long _expireTime;
	private bool _pushedMiniHud;
	
	public static event System.Action DialogClose;
	
	/// <summary>
	/// POI and ComingSoon panels draw their own level text, so Setup hides the shared description
	/// for them.
	/// </summary>
	public static bool IconTypeHasCustomLevelLocked(GenericLockedPanel.IconType iconType)
	{
		switch (iconType)
		{
			case IconType.POI:
			case IconType.ComingSoon:
				return true;
		}
		return false;
	}
	
	private void Awake() {
		// The HUD is tweened away here and reset in OnDestroy with the same 0.5s timing; the two
		// must stay paired.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);

		// Add MiniHudState if it's not the current state
		SVGameState state = SVGameStateManager.Instance.CurrentState();
		MiniHudState miniHudState = MiniHudState.Instance;
        // During the first-time tutorial the mini HUD is left untouched; OnDestroy pops it only if
        // it was pushed here.
        if (!FTUEManager.IsFTUEActive()) {
            if (state == miniHudState) {
                miniHudState.SetPosition(MiniHudState.MiniHudPosition.Left, true);
            } else {
                SVGameStateManager.Instance.PushGameState(miniHudState);
                _pushedMiniHud = true;
            }
        }
	}
	
	private void OnDestroy() {
		SVGameStateManager svgsm = SVGameStateManager.Instance;
		MiniHudState miniHudState = MiniHudState.Instance;
		if (_pushedMiniHud && svgsm != null && miniHudState != null) {
			svgsm.PopGameState(miniHudState);
		}
		
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}
	
	public void SetIconsInactive() {
		if (IconObjects != null && IconObjects.Count > 0) {
			foreach (GameObject ic in IconObjects) {
				if (ic != null) {
					ic.SetActive(false);
				}
			}
		}
	}
	
	public void Setup(int levelLock, string titleId, string unlockId, string descriptionId, GenericLockedPanel.IconType iconName, bool isSocialGated, bool isFacebookOnly, string statsData, long expireTime, bool titleIsTranslated)
	{
		SVLevelManager svLevelManager = SVLevelManager.Instance;
		
		_isSocialGated = isSocialGated;
		_isFacebookOnly = isFacebookOnly;
		_unlockLevel = levelLock;
		_expireTime = expireTime;
		
		SetIconsInactive();
		
		// Level gating takes priority: an under-level player sees the level lock, never the
		// sign-in buttons.
		if (svLevelManager.Level < levelLock)
		{
			ToggleSocialNetworkButtons(false);		
		}
		else if (isSocialGated && !IsConnected())
		{
			ToggleSocialNetworkButtons(true);
			
			if (isFacebookOnly)
			{
				SocialConnectContainer.SetActive(false);
				if (FacebookConnect != null) {
					FacebookConnect.StatsKingdom = statsData;
				}
				if (FacebookConnectIncentive != null) {
					FacebookConnectIncentive.StatsKingdom = statsData;
				}
				GooglePlusConnect.SetActive(false);
				GameCenterConnect.SetActive(false);
			}
			else
			{
				// Kindle clients never show the Google Plus button.
				GooglePlusConnect.SetActive(!(WellezoConstants.ClientId == DRAVALINClientID.Kindle));
				GameCenterConnect.SetActive(false);
			}
		}
		else
		{
			// Neither under-level nor awaiting sign-in, so no lock visuals are shown at all.
			SocialLockedContainer.SetActive(false);
			LevelLockedLabel.gameObject.SetActive(false);
			LockIcon.SetActive(false);
		}
		
		Title.text = titleIsTranslated ? titleId : ZLoc.T2("Dialogs", titleId);
		if (LevelLockDescription != null)
		{
			if (!string.IsNullOrEmpty(descriptionId) && !IconTypeHasCustomLevelLocked(iconName)){
				LevelLockDescription.gameObject.SetActive(true);
				LevelLockDescription.text = ZLoc.T2("Dialogs", descriptionId, "level", levelLock);
			} else {
				LevelLockDescription.gameObject.SetActive(false);
			}
		}
		
		// The && binds before ||, so a null or empty unlockId hides the level label even if the
		// player is under level.
		if ((svLevelManager != null) && (svLevelManager.Level >= levelLock) || string.IsNullOrEmpty(unlockId))
		{
			LevelLockedLabel.gameObject.SetActive(false);
			LockIcon.SetActive(false);
		}
		else
		{
			LevelLockedLabel.text = ZLoc.T2("Dialogs", unlockId, "level", levelLock);
		}

		// With IconType.Length or an unassigned slot, the generic Icon sprite is shown instead.
		if ((iconName != IconType.Length) && (IconObjects[(int)iconName] != null))
		{
			IconObjects[(int)iconName].SetActive(true);
		}
		else
		{
			Icon.gameObject.SetActive(true);
		}
		
		if (ExpiringContainer != null)
		{
			bool hasExpiry = false;
			// A zero or negative expireTime, the default -1 included, or one already past, hides
			// the countdown.
			if (expireTime > 0)
			{
				long curTime = SVTime.CurrentUnix();
				long timeRemaining = expireTime - curTime;
				if (timeRemaining > 0)
				{
					hasExpiry = true;
					// Called after hasExpiry is set but before the container is shown; if the
					// container is still inactive the label is not filled until the next Update.
					UpdateExpiringText();
				}
			}
			
			ExpiringContainer.SetActive(hasExpiry);
		}
		
		StatManager.Instance.TrackCount("hud_clicks", "dialog", iconName.ToStringInvariant(), "view", statsData);
	}
	
	private void UpdateExpiringText()
	{
		if ((ExpiringContainer != null) && (ExpiringLabel != null) && ExpiringContainer.activeSelf)
		{
			long curTime = SVTime.CurrentUnix();
			// Remaining seconds are cut to int and clamped at zero, so an expired lock reads as
			// zero time, shown as "0s" when the formatter returns nothing.
			long timeRemaining = Mathf.Max(0, (int)(_expireTime - curTime));
			
			string timeString = SVTime.SecondsAsFormattedString((int)timeRemaining, 2, "dhms%");
			if (string.IsNullOrEmpty(timeString))
			{
				timeString = "0s";
			}
			timeString = timeString.Trim();
			
			ExpiringLabel.text = ZLoc.T2("Dialogs", "Generic_Locked_Dialog_ExpiresIn", "time", timeString);
		}
	}

	private void Update()
	{
		UpdateExpiringText();
		
		// Auto-close applies only to socially gated panels; a level-only lock stays open even
		// after a level-up.
		if (SVLevelManager.Instance.Level >= _unlockLevel
			&& _isSocialGated
			&& IsConnected())
		{
			if (DialogClose != null) {
				DialogClose();
			}
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
	
	private bool IsConnected() {
        // Facebook-only locks need a Facebook login; otherwise any connected social channel, with
        // connectivity, counts.
        return _isFacebookOnly ? SocialManager.IsFacebookAuthenticated :
            SocialManager.FastConnectivityCheck() && WellezoMiSocial.AnyChannels();
	}
	private void ToggleSocialNetworkButtons(bool show) {
		SocialLockedContainer.SetActive(show);
		LevelLockedLabel.gameObject.SetActive(!show);
		LockIcon.SetActive(!show);
	}

	/// <summary>
	/// This method will spawn a generic dialog in the kingdom for when the player is locked out
	/// of a given feature/system.  This should cover 95% of our use cases in most of our kingdoms
	/// and provides a standardized look and feel for locks across our kingdoms.
	/// </summary>
	/// <param name="unlockLevel">Represents the level that this feature unlocks for the player.</param>
	/// <param name="titleId">The loc key for the dialog title.</param>
	/// <param name="unlockId">The loc key for the dialog level lock.</param>
	/// <param name="descriptionId">The loc key for the dialog description.</param>
	/// <param name="iconName">The graphic name of the feature.</param>
	/// <param name="isSocialGated">Does the viewer of this locked panel need to login/connect in order to unlock this?</param>
	/// <param name="isFacebookOnly">If this is social locked, does the viewer have to connect only via facebook?</param>
	/// <param name="statsData">Use this to provide additional information for stats tracking.</param>
	/// <param name="expireTime">Put a value here, in UTC timestamp, to show a countdown until the lock expires.</param>
	/// <returns>Returns the instantiated dialog in case the caller needs it.</returns>
	public static SVDialog SpawnGenericLockedDialog(int unlockLevel,
		string titleId,
		string unlockId,
		string descriptionId = null,
		IconType iconName = IconType.Length,
		bool isSocialGated = false,
		bool isFacebookOnly = false,
		string statsData = "",
		long expireTime = -1,
		bool titleIsTranslated = false)
	{
		GenericLockedPanel genericLockedPanel = SVUIManager.Instance.OpenCustomDialog<GenericLockedPanel>();
		genericLockedPanel.Setup(unlockLevel, titleId, unlockId, descriptionId, iconName, isSocialGated, isFacebookOnly, statsData, expireTime, titleIsTranslated);
		// Variant panels are hidden after Setup; callers needing one must call its own Setup
		// afterwards, which reactivates it.
		genericLockedPanel.POIScript.gameObject.SetActive(false);
		genericLockedPanel.ComingSoonScript.gameObject.SetActive(false);
		
		genericLockedPanel.LandExpansionScript.gameObject.SetActive(false);
		
		return genericLockedPanel.GetComponent<SVDialog>();
	}	
}

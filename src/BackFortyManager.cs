/*
 * Runs a Unity component that trades item packages between this game and a second app through an
 * HTTP service, keyed by the player's Facebook session id. After entity chunks finish loading, the
 * CheckForPackages coroutine polls on a runtime-set interval. It first fetches init data (config,
 * item limits and levels, cooldowns, web-farm status). After that it picks one request per pass,
 * in priority order: acknowledge received message ids, poll outgoing messages while a sent package
 * is still waiting, or fetch new incoming messages. A local flag allows one request in flight at a
 * time, and each response callback clears it. Incoming packages and pending acknowledgement ids
 * are saved and restored through the user-blob callbacks, while the truck object, dialogs and
 * static events show the resulting state.
 */
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single scene component exposed through Instance, which Start sets and OnDestroy clears. It
/// registers itself for user-blob saving in Awake, so GetBlobDataToSave and RestoreFromBlobData
/// carry its state across sessions.
/// </summary>
public class BackFortyManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
    /// <summary>
    /// Raised from the send callback once for each outgoing package whose itemId is "Water_01",
    /// after that item has been removed from inventory.
    /// </summary>
    public delegate void BackFortyWaterEvent();
    public static event BackFortyManager.BackFortyWaterEvent OnBackFortyWaterSent;
    /// <summary>
    /// The null check skips the call when no handler is subscribed, because invoking a null event
    /// delegate would throw.
    /// </summary>
    private static void BackFortyWaterSentHandler()
    {
        if (BackFortyManager.OnBackFortyWaterSent != null)
        {
            BackFortyManager.OnBackFortyWaterSent();
        }
    }

    /// <summary>
    /// Raised after every init response that has a "data" object, and after a pending-outgoing poll
    /// only when packagesWaitingAtBF actually flips.
    /// </summary>
    public delegate void BackFortyPackagesWaitingChanged();
    public static event BackFortyManager.BackFortyPackagesWaitingChanged OnBackFortyPackagesWaitingChanged;
    private static void RaiseBackFortyPackagesWaitingChanged()
    {
        if (BackFortyManager.OnBackFortyPackagesWaitingChanged != null)
        {
            BackFortyManager.OnBackFortyPackagesWaitingChanged();
        }
    }

    /// <summary>
    /// Raised once per successful send, after inventory has been updated and before the outgoing
    /// list is cleared.
    /// </summary>
    public delegate void SentPackages();
    public static event BackFortyManager.SentPackages OnSentPackages;
    private static void RaiseSentPackages()
    {
        if (BackFortyManager.OnSentPackages != null)
        {
            BackFortyManager.OnSentPackages();
        }
    }
    
	/// <summary>
	/// Receives the finished request. Every callback here treats a null response or a status of 400
	/// or above as failure.
	/// </summary>
	public delegate void WellezoHttpCallback(HTTP.Request wwwRequest);
    
	
	public static BackFortyManager Instance;
    /// <summary>
    /// Set true only after an init response passes both ProcessResponse and ProcessInitData. Until
    /// then the poll loop keeps running even while IsEnabled is false, and ShowDialog shows the
    /// spinning-up dialog.
    /// </summary>
    private bool initFound;
    /// <summary>
    /// Unix time before which sending is blocked. ProcessCooldownTime sets it from a send or from
    /// the server's timeRemaining.
    /// </summary>
    private long nextSendTime;
	/// <summary>
	/// Copied from the config "active" flag in init data. It stays false until an init response
	/// supplies it, so IsEnabled stays false until then.
	/// </summary>
	private bool passesExperimentChecks;
    /// <summary>
    /// True while a package this game sent has not been acknowledged by the other app. While it is
    /// set, the poll loop checks outgoing status instead of fetching new messages, and the truck
    /// does not drive in.
    /// </summary>
    private bool packagesWaitingAtBF;
    private bool hasWebFarm;
    /// <summary>
    /// Set on resume once init has succeeded, so the next poll pass fetches init data again before
    /// doing anything else.
    /// </summary>
    private bool refreshingAfterSuspend;
    /// <summary>
    /// Player level in the other app, read from init data "appLevels". It stays 0 unless the other
    /// app is installed and listed.
    /// </summary>
    private int webFarmLevel;
    public string webFarmName;
    private const string BACK_FORTY_ENABLED_RUNTIME = "BackFortyEnabled";
    private const string BACK_FORTY_UPDATE_SECONDS_RUNTIME = "BackFortyUpdateSeconds";
    public bool DisableTapOpen;
    /// <summary>
    /// Packages the player has picked to send. Their items leave inventory only after the server
    /// accepts the send.
    /// </summary>
    private List<BackFortyPackage> outgoingPackages = new List<BackFortyPackage>(0);
    /// <summary>
    /// Packages received but not yet unloaded or sold. They are saved in the user blob and shown on
    /// the truck.
    /// </summary>
    private List<BackFortyPackage> incomingPackages = new List<BackFortyPackage>(0);
    /// <summary>
    /// Message ids already turned into incoming packages but not yet acknowledged to the server.
    /// They are saved in the blob so a restart neither loses nor repeats them.
    /// </summary>
    private List<string> ids_toacknowledge = new List<string>(0);
    private string backFortyURL = string.Empty;
    private string backFortyAppId = string.Empty;
    /// <summary>
    /// Per-item send limits from the config "itemMap". Items that are not listed fall back to 3 in
    /// GetLimit.
    /// </summary>
    private Dictionary<string, int> itemLimits = new Dictionary<string, int>();
    /// <summary>
    /// Per-item web level from each config "itemLevels" entry's "web" value, which IsAvailableOnWeb
    /// compares against webFarmLevel.
    /// </summary>
    private Dictionary<string, int> itemLevels = new Dictionary<string, int>();
    /// <summary>
    /// Cooldown in seconds, added to the current Unix time after a send. Start can override it from
    /// runtime settings, and init config "cooldown" can replace it again.
    /// </summary>
    private int cooldowntime = 64800;
    private TapOpenBackForty backFortyTruck;
    private const string BACK_FORTY_INTRO_DIALOG = "BackFortyIntroDialog";
    private string crossPromoDialog = "BackFortyCrossPromo";
    /// <summary>
    /// Because of the Conditional attribute, calls to Diag are left out of the build unless the
    /// DIAG symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DIAG")]
    private static void Diag(string text)
    {
    }
    public bool HasBackFortyPackagesWaiting()
    {
        return this.packagesWaitingAtBF;
    }
    private bool IsUnlocked()
    {
        SVLevelManager instance = SVLevelManager.Instance;
        // Returns false when there is no level manager, so the feature stays locked before the
        // level system exists.
        return !(instance == null) && instance.Level >= (int)PelneVexDatabase.GetSetting("BackFortyLevelLock");
    }
    private WellezoUsersession GetFacebookSession()
    {
        WellezoUsersession result = null;
        if (WellezoUsersessionManager.Singleton != null)
        {
            result = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook, false);
        }
        return result;
    }
    private bool HasFacebookSession()
    {
        return this.GetFacebookSession() != null;
    }
    private bool IsEnabled()
    {
        // Visit mode, the level lock and the server's "active" flag must all pass. Any one of them
        // failing disables sending and the truck.
        return !SVGameManager.VisitMode && this.IsUnlocked() && this.passesExperimentChecks;
    }
    private bool IsTruckArrived()
    {
        return !(this.backFortyTruck == null) && this.backFortyTruck.IsArrived();
    }
    private bool IsPlayerActiveOnFarm2Web()
    {
        // The other app must be installed and its level must reach the BackFortyWebLevelLock
        // setting. Otherwise ShowDialog opens the cross-promo dialog.
        return this.hasWebFarm && this.webFarmLevel >= (int)PelneVexDatabase.GetSetting("BackFortyWebLevelLock");
    }
    public bool OutgoingPackages()
    {
        return this.outgoingPackages.Count > 0;
    }
    public void ClearOutgoingPackages()
    {
        this.outgoingPackages.Clear();
    }
    public void Awake()
    {
        // Subscribes to the chunk-load event so polling starts only once the farm's entities are
        // loaded.
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
        SVEntityChunkManager.LoadAddedEntitiesComplete += new System.Action(this.OnGameDidLoad);
    }
    public void Start()
    {
        // Instance is set here in Start rather than in Awake, so other objects' Awake methods
        // cannot rely on it yet.
        BackFortyManager.Instance = this;
        // The runtime setting replaces the 64800 default. A later init response may replace it
        // again.
        this.cooldowntime = SVZRuntime.GetOrDefault("BackFortyCooldown", this.cooldowntime);
        // Starts with the localized default name, then uses the social player name if one is set.
        // Init data "webFarmName" later takes precedence.
        this.webFarmName = ZLoc.T2("Dialogs", "backforty_defaultwebfarmname", new object[0]);
        SocialManager instance = SocialManager.Instance;
        if (instance != null && !string.IsNullOrEmpty(instance.PlayerName))
        {
            this.webFarmName = instance.PlayerName;
        }
    }
    private void OnDestroy()
    {
        // Unsubscribes here too, in case the object is destroyed before the load event ever fired.
        // Removing a newly built delegate works because delegates compare equal by target and
        // method.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= new System.Action(this.OnGameDidLoad);
        BackFortyManager.Instance = null;
    }
    private void OnGameDidLoad()
    {
        // One-shot: the handler detaches itself so that a second load event cannot start a second
        // poll coroutine.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= new System.Action(this.OnGameDidLoad);
        base.StartCoroutine(this.CheckForPackages());
    }
    private void OnApplicationPause(bool pause)
    {
        // Only a resume after a successful init asks for a refresh. Before init, the loop is
        // already fetching init data.
        if (!pause && this.initFound)
        {
            this.refreshingAfterSuspend = true;
        }
    }
    public int GetLimit(string itemName)
    {
        // Returns the server limit when the item is listed in itemMap, otherwise the default of 3.
        if (this.itemLimits.ContainsKey(itemName))
        {
            return this.itemLimits[itemName];
        }
        return 3;
    }
    public int GetWebLevel(string itemName)
    {
        // Unlisted items report 99, which in practice places them out of reach.
        if (this.itemLevels.ContainsKey(itemName))
        {
            return this.itemLevels[itemName];
        }
        return 99;
    }
    public bool IsAvailableOnWeb(string itemName)
    {
        // Unlike GetWebLevel, an unlisted item is simply unavailable here instead of being
        // compared with 99.
        return this.itemLevels.ContainsKey(itemName) && this.webFarmLevel >= this.itemLevels[itemName];
    }
    public void SetTruck(TapOpenBackForty obj)
    {
        this.backFortyTruck = obj;
        // Packages start hidden. The truck is switched off entirely in visit mode or below the
        // unlock level.
        if (this.backFortyTruck != null)
        {
            this.backFortyTruck.HidePackages();
            if (SVGameManager.VisitMode || !this.IsUnlocked())
            {
                this.backFortyTruck.gameObject.SetActive(false);
            }
        }
    }
    public bool IsEligibleForFirstTimeIntro()
    {
        return this.IsUnlocked() && !this.HasSeenFirstTimeIntro();
    }
    public bool HasSeenFirstTimeIntro()
    {
        // Any nonzero flag value counts as seen. SetHasSeenFirstTimeIntro writes 1.
        return InventoryHelper.GetFlag("BackFortyIntroDialog") != 0;
    }
    public void SetHasSeenFirstTimeIntro()
    {
        InventoryHelper.SetFlag("BackFortyIntroDialog", 1);
    }
    public void ShowDialog()
    {
		// The checks run in a fixed order and the first match wins. For example, an unlocked
		// player who has seen the intro and is online, inited and enabled, with no waiting or
		// incoming packages and with nextSendTime in the past, reaches the final branch and the
		// send dialog.
		if(SVZRuntime.GetOrDefault("BackFortyEnabled", false)){
			if (!this.IsUnlocked())
	        {
	            GenericLockedPanel.SpawnGenericLockedDialog((int)PelneVexDatabase.GetSetting("BackFortyLevelLock"), "backforty_locked_title", "backforty_locked_msg1", "backforty_locked_msg2", GenericLockedPanel.IconType.WebConnect, true, true, "web_connect", -1L, false);
	        }
	        else if (this.IsEligibleForFirstTimeIntro())
	        {
	            // The intro counts as seen as soon as it opens, so the next tap goes on to the
	            // remaining checks.
	            SVUIManager.Instance.OpenCustomDialog<BackFortyIntroDialog>();
	            this.SetHasSeenFirstTimeIntro();
	        }
	        else if (!SocialManager.IsFacebookAuthenticated)
	        {
	            GenericLockedPanel.SpawnGenericLockedDialog((int)PelneVexDatabase.GetSetting("BackFortyLevelLock"), "backforty_locked_title", "backforty_locked_msg1", "backforty_locked_msg2", GenericLockedPanel.IconType.WebConnect, true, true, "web_connect", -1L, false);
	        }
	        else if (!SocialManager.FastConnectivityCheck())
	        {
	            ToasterHelper.ShowMDSToaster(5f, null);
	        }
	        else if (!this.initFound)
	        {
	            this.ShowSpinningUpDialog();
	        }
	        else if (!this.IsEnabled())
	        {
	            this.ShowDisabledDialog();
	        }
	        else if (!this.IsPlayerActiveOnFarm2Web())
	        {
	            // The cross-promo dialog is loaded as a prefab by name from crossPromoDialog, not
	            // opened by type.
	            SVDialog customDialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab(this.crossPromoDialog);
	            SVUIManager.Instance.OpenDialog(customDialogPrefab, -1);
	        }
	        else if (this.packagesWaitingAtBF)
	        {
	            this.ShowGoodsWaitingDialog();
	        }
	        else if (this.incomingPackages.Count > 0)
	        {
	            // Incoming goods are shown only once the truck has arrived. Otherwise the player
	            // gets the spinning-up dialog and can tap again later.
	            if (this.IsTruckArrived())
	            {
	                this.FocusCamera(new System.Action(this.ShowGoodIncoming));
	            }
	            else
	            {
	                this.ShowSpinningUpDialog();
	            }
	        }
	        else if (SVTime.CurrentUnix() < this.nextSendTime)
	        {
	            BackFortyCooldownDialog backFortyCooldownDialog = SVUIManager.Instance.OpenCustomDialog<BackFortyCooldownDialog>();
	            if (backFortyCooldownDialog != null)
	            {
	                backFortyCooldownDialog.nextSendTime = this.nextSendTime;
	                long val = this.nextSendTime - SVTime.CurrentUnix();
	                StatManager.Instance.TrackCount("game_actions", "web_truck", "cool_down_dialog", "view", (int)val);
	            }
	        }
	        else
	        {
	            // Set before the camera move and cleared in ShowBackFortyDialog, covering the time
	            // the camera is moving toward the truck.
	            this.DisableTapOpen = true;
	            this.FocusCamera(new System.Action(this.ShowBackFortyDialog));
	        }
		}
		else
		{
			this.ShowDisabledDialog();
		}
    }
    private void FocusCamera(System.Action callback)
    {
        if (this.IsTruckArrived())
        {
            // With num -125 and num2 125 the offset is (0, 0, 250), so the camera target sits 250
            // units along z from the truck.
            float num = -125f;
            float num2 = 125f;
            Vector3 offset = new Vector3(num + num2, 0f, -num + num2);
            float nonNormalizedDistance = SVRtsCameraController.GetNonNormalizedDistance(0f);
            SVRtsCameraController.FocusCameraAt(this.backFortyTruck.gameObject.transform.position + offset, nonNormalizedDistance, callback, 2f, false);
        }
        else
        {
            // Without an arrived truck the callback runs at once, in the same call, with no camera
            // move.
            callback.Invoke();
        }
    }
    private void ShowDisabledDialog()
    {
        StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_maintenance_dialog", "view", 1);
        SVGenericDialog.OpenLocalized("backforty_disabled_title", "backforty_disabled_body", "backforty_disabled_button", null, null);
    }
    private void ShowSpinningUpDialog()
    {
        StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_waiting_for_data_dialog", "view", 1);
        SVGenericDialog.OpenLocalized("backforty_spinningup_title", "backforty_spinningup_body", "backforty_spinningup_button", null, null);
    }
    private void ShowBackFortyDialog()
    {
        BackFortyDialog backFortyDialog = SVUIManager.Instance.OpenCustomDialog<BackFortyDialog>();
        if (backFortyDialog != null)
        {
            backFortyDialog.Setup();
            StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_send", "view_dialog", 1);
        }
        this.DisableTapOpen = false;
    }
    private void ShowGoodIncoming()
    {
        BackFortyCongratsDialog backFortyCongratsDialog = SVUIManager.Instance.OpenCustomDialog<BackFortyCongratsDialog>();
        if (backFortyCongratsDialog != null)
        {
            // Builds comma-joined id and amount lists for the stat. For example, packages Egg×2
            // and Milk×1 give "Egg,Milk" and "2,1".
            string itemIds = string.Empty;
            string amounts = string.Empty;
            for (int i = 0; i < this.incomingPackages.Count; i++)
            {
                BackFortyPackage backFortyPackage = this.incomingPackages[i];
                itemIds += backFortyPackage.itemId;
                amounts += backFortyPackage.amount;
                if (i + 1 < this.incomingPackages.Count)
                {
                    itemIds += ",";
                    amounts += ",";
                }
            }
            StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "item_received_dialog", itemIds, amounts, 1);
            backFortyCongratsDialog.Setup(this.incomingPackages);
        }
    }
    public IEnumerator CheckForPackages()
    {
        // Set when a request is sent and cleared in its callback. While it is set, each pass only
        // waits, so at most one request from this loop is in flight at a time.
        bool packetOut = false;
        while (true)
        {
			// Both settings are read on every pass, so changes to the interval or the kill switch
			// take effect without a restart.
			float updateSeconds = SVZRuntime.GetOrDefault("BackFortyUpdateSeconds", 10);
			if (SVZRuntime.GetOrDefault("BackFortyEnabled",false)) {
				// Before the first successful init, the loop also runs while IsEnabled is false,
				// because passesExperimentChecks comes only from init data.
				if (this.IsEnabled ()
					|| !this.initFound) {
					if (!packetOut) {
						if (!SocialManager.FastConnectivityCheck ()) { //See if the player is connected to the network.
							yield return new WaitForSeconds (updateSeconds);
							continue;
						}
						if (!this.HasFacebookSession ()) {
							yield return new WaitForSeconds (updateSeconds);
							continue;
						}

						//Get the BF and Session Data if not done and wait for the data.
						if (!this.initFound || this.refreshingAfterSuspend) {
							// The literal "ZRuntimeMissing!" is the default returned when a
							// setting is absent. If either setting is missing, no request is made
							// and the pass just waits.
							this.backFortyAppId = SVZRuntime.GetOrDefault ("BackFortyAppId", "ZRuntimeMissing!");
							this.backFortyURL = SVZRuntime.GetOrDefault ("BackFortyURL", "ZRuntimeMissing!");
							if (this.backFortyAppId != "ZRuntimeMissing!" && this.backFortyURL != "ZRuntimeMissing!") {

								packetOut = true;
								this.GetBackFortyInit (delegate(HTTP.Request r) {
									// The && order matters: ProcessResponse shows any server error
									// dialog, and ProcessInitData runs only on an error-free body.
									if (r.response != null && r.response.status < 400 && this.ProcessResponse (r.response.Text) && this.ProcessInitData (r.response.Text)) {
                                        // Checked only on a successful init. The flag inside makes
                                        // the welcome basket a one-time check per player.
                                        this.CheckWelcomeBasketEligibility();
                                        if (this.backFortyTruck != null)
										{
											if (this.IsEnabled())
											{
												if (!this.packagesWaitingAtBF)
												{
													if (this.incomingPackages.Count > 0)
													{
														this.backFortyTruck.DriveInFull();
													}
													else
													{
														this.backFortyTruck.DriveInEmpty();
													}
												}
											}
											else
											{
												// Disables only the truck component when the feature
												// is off. The object itself stays active.
												this.backFortyTruck.enabled = false;
											}
										}
										// These flags are set only on success, so a failed init is
										// retried on the next pass while the rest of the loop
										// stays blocked.
										this.initFound = true;
										this.refreshingAfterSuspend = false;
									}
									// Cleared on every outcome so the loop can continue whether
									// the request succeeded or failed.
									packetOut = false;
								});
							}
							//If we aren't enabled or don't have the init data, we dont move any packages.
						}
						//Check For Ack First
						else if (this.ids_toacknowledge.Count > 0) {
							packetOut = true;    
							this.AcknowledgeMessagesById (this.ids_toacknowledge, delegate(HTTP.Request r) {
								if (r.response != null && r.response.status < 400 && this.ProcessResponse (r.response.Text)) {
									// The ids are cleared only after the server confirms. The save
									// then writes a blob that no longer lists them.
									this.ids_toacknowledge.Clear ();
									SVGameManager.RequestSaveUserBlob ();
								}
								packetOut = false;
							}
							);
						}
						//Then check if the existing backs forty is waiting, we don't want to overwrite it with another package
						else if (this.packagesWaitingAtBF) {
							packetOut = true;
							this.GetPendingOutgoingMessages (delegate (HTTP.Request r)
							{
                                if (r.response != null && r.response.status < 400 && this.ProcessResponse(r.response.Text))
								{
                                    this.ProcessPendingOutgoingMessages(r.response.Text);
                                }
                                packetOut = false;
							}
							);
						}
						//Then check Backs Forty
						else {
							// Only reached when init is done, nothing is waiting to be
							// acknowledged and no sent package is pending.
							packetOut = true;
							this.GetFromBackForty (delegate(HTTP.Request r) {
								if (r.response != null && r.response.status < 400 && this.ProcessResponse (r.response.Text)) {
									this.ProcessLoadedBackFortyTruck (r.response.Text);
								}
								packetOut = false;
							}
							);
						}
					}
				}
			}
			// This wait closes every path through the loop that did not already wait and continue.
			yield return new WaitForSeconds(updateSeconds);
        }
    }
    /// <summary>
    /// Sends body_string as-is in the query string. Without a Facebook session nothing is sent and
    /// the callback is never invoked.
    /// </summary>
    private void SendToBackForty(string body_string, BackFortyManager.WellezoHttpCallback callback)
    {
        var backFortyAppId_str = this.backFortyAppId;
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            // The level is "-1" when no level manager exists.
            string valLevel = "-1";
            if (SVLevelManager.Instance != null)
                valLevel = WellezoConvert.ToStringInvariant(SVLevelManager.Instance.Level);

            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            var srcGameId_str = WellezoConvert.ToStringInvariant(WellezoConstants.AppId);
            // Queries the service with action sendMessage and type itemPackage, with destGameId
            // set to the other app's id and srcGameId to this app's id.
            var url = string.Format("{0}?zid={1}&action={2}&type={3}&destGameId={4}&srcGameId={5}&level={6}&body={7}",
                this.backFortyURL,
                zid,
                "sendMessage",
                "itemPackage",
                backFortyAppId_str,
                srcGameId_str,
                valLevel,
                body_string
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            // The request is sent first, and the coroutine then waits for it to finish and passes
            // it to the callback.
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Asks for init data for this game's id. The response is parsed by ProcessResponse and then
    /// ProcessInitData.
    /// </summary>
    private void GetBackFortyInit(BackFortyManager.WellezoHttpCallback callback)
    {
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            string valLevel = "-1";
            if (SVLevelManager.Instance != null)
                valLevel = WellezoConvert.ToStringInvariant(SVLevelManager.Instance.Level);
            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            var url = string.Format("{0}?zid={1}&action={2}&level={3}&gameId={4}",
                this.backFortyURL,
                zid,
                "getInitData",
                valLevel,
                WellezoConvert.ToStringInvariant(WellezoConstants.AppId)
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Asks for this player's itemPackage messages that are still pending delivery.
    /// ProcessPendingOutgoingMessages reads the response.
    /// </summary>
    private void GetPendingOutgoingMessages(BackFortyManager.WellezoHttpCallback callback)
    {
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            string valLevel = "-1";
            if (SVLevelManager.Instance != null)
                valLevel = WellezoConvert.ToStringInvariant(SVLevelManager.Instance.Level);
            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            var url = string.Format("{0}?zid={1}&action={2}&level={3}&gameId={4}&type={5}",
                this.backFortyURL,
                zid,
                "getPendingOutgoingMessages",
                valLevel,
                WellezoConvert.ToStringInvariant(WellezoConstants.AppId),
                "itemPackage"
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Asks for this player's itemPackage messages addressed to this game.
    /// ProcessLoadedBackFortyTruck reads the response.
    /// </summary>
    private void GetFromBackForty(BackFortyManager.WellezoHttpCallback callback)
    {
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            string valLevel = "-1";
            if (SVLevelManager.Instance != null)
                valLevel = WellezoConvert.ToStringInvariant(SVLevelManager.Instance.Level);
            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            var url = string.Format("{0}?zid={1}&action={2}&level={3}&gameId={4}&type={5}",
                this.backFortyURL,
                zid,
                "getMessages",
                valLevel,
                WellezoConvert.ToStringInvariant(WellezoConstants.AppId),
                "itemPackage"
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Sends the ids as a JSON array in the query string, for example ["a","b"].
    /// </summary>
    private void AcknowledgeMessagesById(List<string> ids, BackFortyManager.WellezoHttpCallback callback)
    {
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            string body_json = Json.Serialize(ids);
            var url = string.Format("{0}?zid={1}&action={2}&ids={3}",
                this.backFortyURL,
                zid,
                "acknowledgeMessages",
                body_json
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Asks the service to delete every itemPackage message for this player. The same session rule
    /// applies: without a session, nothing is sent.
    /// </summary>
    private void DeleteAllMessages(BackFortyManager.WellezoHttpCallback callback)
    {
        WellezoUsersession facebookSession = this.GetFacebookSession();
        if (facebookSession != null)
        {
            string zid = WellezoConvert.ToStringInvariant(facebookSession.Zid);
            var url = string.Format("{0}?zid={1}&action={2}&type={3}",
                this.backFortyURL,
                zid,
                "deleteMessagesByType",
                "itemPackage"
            );
            var wwwRequest = new HTTP.Request("post", url);
            wwwRequest.Send();
            base.StartCoroutine(this.WaitForRequest(wwwRequest, callback));
        }
    }
    /// <summary>
    /// Yields the request each frame until isDone, then invokes the callback once. A null callback
    /// means the result is simply dropped.
    /// </summary>
    private IEnumerator WaitForRequest(HTTP.Request wwwRequest, BackFortyManager.WellezoHttpCallback callback)
    {
        while (!wwwRequest.isDone)
        {
            yield return wwwRequest;
        }
        if (callback != null)
        {
            callback.Invoke(wwwRequest);
        }
        yield break;
    }
    public BackFortyPackage CreateIncomingPackage(string itemId, int amount)
    {
        var bfp = new BackFortyPackage();
        // The id is "temp_" plus the current Unix second, so packages created in the same second
        // share an id, for example "temp_4400".
        bfp.id = "temp_" + SVTime.CurrentUnix();
        bfp.itemId = itemId;
        bfp.amount = amount;
        this.incomingPackages.Add(bfp);
        return bfp;
    }
    /// <summary>
    /// Same construction as incoming packages, plus a stat event for the item picked.
    /// </summary>
    public BackFortyPackage CreateOutgoingPackage(string itemId, int amount)
    {
        var bfp = new BackFortyPackage();
        bfp.id = "temp_" + SVTime.CurrentUnix();
        bfp.itemId = itemId;
        bfp.amount = amount;
        this.outgoingPackages.Add(bfp);
        StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_send", "item_select", itemId, WellezoConvert.ToStringInvariant(amount), 1);
        return bfp;
    }
    /// <summary>
    /// Sums amounts over every outgoing entry with this itemId. For example, Egg×2 and Egg×3 picked
    /// separately give 5.
    /// </summary>
    public int GetOutgoingCount(string id)
    {
        int count = 0;
        foreach (BackFortyPackage current in this.outgoingPackages)
        {
            if (id == current.itemId)
            {
                count += current.amount;
            }
        }
        return count;
    }
    /// <summary>
    /// Does nothing while the feature is disabled. Inventory changes only after the server accepts
    /// the request.
    /// </summary>
    public void SendOutgoingPackages()
    {
        if (!this.IsEnabled())
        {
            return;
        }
        // The body has the form {"items":[{"name":itemId,"quantity":amount},…]}, with one entry
        // per outgoing package, including repeats of the same item.
        var dict = new Dictionary<string, object>();
        var items_list = new List<object>(0);
        int packedCount = 0; //track count of packed items
        foreach (BackFortyPackage current in this.outgoingPackages)
        {
            var dict_bfed = new Dictionary<string, object>();
            dict_bfed.Add("name", current.itemId);
            dict_bfed.Add("quantity", current.amount);
            items_list.Add(dict_bfed);
            packedCount++;
        }
        dict.Add("items", items_list);
        string body_string = Json.Serialize(dict);
        StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_send", "send_truck", WellezoConvert.ToStringInvariant(packedCount), 1);

        this.SendToBackForty(body_string, delegate(HTTP.Request r)
        {
            if (r.response != null && r.response.status < 400 && this.ProcessResponse(r.response.Text))
            {
                // The cooldown starts only when the send succeeds. A failed send leaves
                // nextSendTime and the outgoing list as they were.
                this.ProcessCooldownTime(this.cooldowntime);
                int sentCount = 0; //track count of actual packed items

                foreach (var current in this.outgoingPackages) {
                    // Items leave inventory only now, after the server has accepted the send.
                    InventoryHelper.Currency.Remove(current.itemId, current.amount, "backfortypackage", current.itemId);
                    sentCount++;

                    // Adds the amount to a per-item "sentBackforty" flag, so totals build up
                    // across sends.
                    InventoryHelper.Flags.Add("sentBackforty " + current.itemId, current.amount, "Flag");

                    if (current.itemId == "Water_01")
                    {
                        BackFortyManager.BackFortyWaterSentHandler();
                    }
				}
				// Saves only when at least one package was processed.
				if (sentCount > 0)
				{
					SVGameManager.RequestSaveUserBlob();
				}
                // The event fires before the list is cleared, so handlers can still read
                // outgoingPackages.
                BackFortyManager.RaiseSentPackages();
                this.outgoingPackages.Clear();
				// The truck leaves full and stays away until a pending-outgoing poll finds no
				// unacknowledged package.
				this.packagesWaitingAtBF = true;
		        this.backFortyTruck.DriveOutFull();
            }
        });
    }
    public void ShowGoodsWaitingDialog()
    {
        StatManager.Instance.TrackCount("game_actions", "web_truck", "check_webfarm_dialog", "view", 1);
        SVUIManager.Instance.OpenCustomDialog<BackFortyGoodsWaitingDialog>();
    }
    /// <summary>
    /// For example, a current time of 1000 and 64800 seconds give a nextSendTime of 65800.
    /// </summary>
    private void ProcessCooldownTime(int secondsRemaining)
    {
        this.nextSendTime = SVTime.CurrentUnix() + secondsRemaining;
    }
    /// <summary>
    /// Reads the init response. It returns true in every case, so success depends on the HTTP
    /// status and ProcessResponse.
    /// </summary>
    private bool ProcessInitData(string text)
    {
        Dictionary<string, object> response = (Dictionary<string, object>)Json.Deserialize(text);
        Dictionary<string, object> data = WellezoUtil.GetDictionary(response, "data");
        if (data != null)
        {
            Dictionary<string, object> config = WellezoUtil.GetDictionary(data, "config");
            if (config != null)
            {
				// The value is cast straight to bool, so "active" must be a JSON boolean.
				if(config.ContainsKey("active"))
					this.passesExperimentChecks = (bool)config["active"];
                Dictionary<string, object> itemMap = WellezoUtil.GetDictionary(config, "itemMap");
                if (itemMap != null)
                {
                    foreach (string itemId in itemMap.Keys)
                    {
                        // Values are converted through their invariant string form, and existing
                        // entries for the same key are overwritten.
                        this.itemLimits[itemId] = Convert.ToInt32(WellezoConvert.ToStringInvariant(itemMap[itemId]));
                    }
                }
                // Uses "cooldown" from config when present and otherwise keeps the current value.
                this.cooldowntime = WellezoUtil.GetOrDefault(config, "cooldown", this.cooldowntime);
                Dictionary<string, object> itemLevelMap = WellezoUtil.GetDictionary(config, "itemLevels");
                if (itemLevelMap != null)
                {
                    foreach (string itemId in itemLevelMap.Keys)
                    {
                        // Only entries with a "web" key set a level. Other entries are ignored.
                        Dictionary<string, object> levels = WellezoUtil.GetDictionary(itemLevelMap, itemId);
                        if (levels != null && levels.ContainsKey("web"))
                        {
                            this.itemLevels[itemId] = Convert.ToInt32(WellezoConvert.ToStringInvariant(levels["web"]));
                        }
                    }
                }
            }
            List<string> installedApps = WellezoUtil.GetList<string>(data, "installedApps");
            // The other app counts as present only when its id appears in "installedApps".
            this.hasWebFarm = (installedApps != null && installedApps.Contains(this.backFortyAppId));
            if (this.hasWebFarm)
            {
                Dictionary<string, object> appLevels = WellezoUtil.GetDictionary(data, "appLevels");
                if (appLevels != null)
                {
                    // Falls back to 0 when the other app's id has no entry in "appLevels".
                    this.webFarmLevel = WellezoUtil.GetOrDefault(appLevels, this.backFortyAppId, 0); 
                }
            }
            Dictionary<string, object> pendingOutgoing = WellezoUtil.GetDictionary(data, "pendingOutgoingMessages");
            // Any non-empty "pendingOutgoingMessages" object marks a sent package as still
            // waiting.
            this.packagesWaitingAtBF = (pendingOutgoing != null && pendingOutgoing.Count > 0);
            if (data.ContainsKey("webFarmName"))
            {
                this.webFarmName = WellezoConvert.ToStringInvariant(data["webFarmName"]);
            }
            Dictionary<string, object> cooldowns = WellezoUtil.GetDictionary(data, "cooldowns");
            if (cooldowns != null)
            {
                Dictionary<string, object> itemPackage = WellezoUtil.GetDictionary(cooldowns, "itemPackage");
                if (itemPackage != null)
                {
                    // A cooldown still running on the server, found under
                    // cooldowns.itemPackage.<this app id>.timeRemaining, sets nextSendTime.
                    // Otherwise the current value is kept.
                    Dictionary<string, object> appCooldown = WellezoUtil.GetDictionary(itemPackage, WellezoConvert.ToStringInvariant(WellezoConstants.AppId));
                    if (appCooldown != null && appCooldown.ContainsKey("timeRemaining"))
                    {
                        string s = appCooldown["timeRemaining"].ToString();
                        this.ProcessCooldownTime(Convert.ToInt32(s));
                    }
                }
            }
            
            // isInit tells the parser to look in data.messages, since init data nests messages
            // there. Unacknowledged ones become incoming packages at once.
            this.ProcessLoadedBackFortyTruck(text, true);

            // Raised on every init that has a "data" object, whether or not the waiting flag
            // changed.
            BackFortyManager.RaiseBackFortyPackagesWaitingChanged();
        }
        return true;
    }
    /// <summary>
    /// Returns false for a null body, non-object JSON or an "error" key, and shows a dialog in the
    /// error case.
    /// </summary>
    private bool ProcessResponse(string response)
    {
        if (response == null)
        {
            return false;
        }
        Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(response);
        if (json == null)
        {
            return false;
        }
        if (json.ContainsKey("error"))
        {
            string error = WellezoConvert.ToStringInvariant(json["error"]);
            // Any error text containing "Cooldown" gets the fixed cooldown message. All other
            // errors show their raw text.
            if (error.Contains("Cooldown"))
            {
                SVGenericDialog.Open("Back Forty Error", "Cooldown has not expired!", "Please Wait", null, null);
            }
            else
            {
                SVGenericDialog.Open("Back Forty Error", "An error occurred : " + error, "Doh!", null, null);
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Searches only the first BackFortyOfferSlots entries and removes the first one whose itemId
    /// matches, awarding its amount from the sender's position.
    /// </summary>
    public void UnloadPackage(BackFortyPackage p, GameObject sender)
    {
        int val = (int)PelneVexDatabase.GetSetting("BackFortyOfferSlots");
        for (int i = 0; i < val; i++)
        {
            if (i >= this.incomingPackages.Count)
            {
                break;
            }
            BackFortyPackage backFortyPackage = this.incomingPackages[i];
            if (backFortyPackage.itemId == p.itemId)
            {
                this.incomingPackages.RemoveAt(i);
                UIHelper.DooberReward(backFortyPackage.itemId, backFortyPackage.amount, sender.transform.position, 0, true, false, false, false, false, false, 0.5f, null);
                StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "item_collected", backFortyPackage.itemId, WellezoConvert.ToStringInvariant(backFortyPackage.amount), 1);
                break;
            }
        }
        // Hides the truck's packages once the last one is collected, then saves in every case.
        if (this.incomingPackages.Count == 0 && this.backFortyTruck != null)
        {
            this.backFortyTruck.HidePackages();
        }
        SVGameManager.RequestSaveUserBlob();
    }
    /// <summary>
    /// Adds value × amount for each package whose item is known. For example, Egg×2 at 5 and Milk×1
    /// at 10 give 20.
    /// </summary>
    public int GetBarnFullSellPrice()
    {
        int price = 0;
        for (int i = 0; i < this.incomingPackages.Count; i++)
        {
            BackFortyPackage backFortyPackage = this.incomingPackages[i];
            ProtoInventoryItem item = ItemManager.Instance.GetItem(backFortyPackage.itemId);
            if (item != null)
            {
                price += item.value() * backFortyPackage.amount;
            }
        }
        return price;
    }
    /// <summary>
    /// Sells every incoming package at once, for items that resolve to a known inventory item.
    /// </summary>
    public void SellGoods(Vector3 position)
    {		
        if (this.incomingPackages.Count > 0)
        {
            string data = string.Empty;
            string itemIds = string.Empty;
            string amounts = string.Empty;
            int coins = 0;
            for (int i = 0; i < incomingPackages.Count; i++)
            {
                var backFortyPackage = this.incomingPackages[i];
                ProtoInventoryItem item = ItemManager.Instance.GetItem(backFortyPackage.itemId);
                if (item != null)
                {                    
                    // Builds itemId_amount pairs for the stat. For example, Egg×2 and Milk×1 give
                    // "Egg_2,Milk_1".
                    data = data + backFortyPackage.itemId + "_" + backFortyPackage.amount;
                    itemIds += backFortyPackage.itemId;
                    amounts += WellezoConvert.ToStringInvariant(backFortyPackage.amount);
                    if (i + 1 < incomingPackages.Count)
                    {
                        itemIds += ",";
                        amounts += ",";
                        data += ",";
                    }
                    coins += item.value() * backFortyPackage.amount;
                    // The mastery bonus is computed from the same value × amount base and added on
                    // top.
                    coins += MasteryManager.CalculateBonusCoins(item.id, item.value() * backFortyPackage.amount);
                }
            }

            StatManager.Instance.TrackEconomy((long) coins, "coin", "inflow", "web_truck", itemIds, amounts);
            StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "inventory_full", "item_sell", data, coins);
            // The list is cleared before coins are granted. Packages whose item was not found are
            // dropped too.
            incomingPackages.Clear();
            InventoryHelper.Currency.Add("coin", coins, "backfortypackage", false, null, true);
            if (this.backFortyTruck != null)
            {
                this.backFortyTruck.HidePackages();
            }
            SVGameManager.RequestSaveUserBlob();
        }
    }
    /// <summary>
    /// Returns the live list rather than a copy, so callers' changes affect this manager.
    /// </summary>
    public List<BackFortyPackage> GetIncomingPackages()
    {
        return this.incomingPackages;
    }
    /// <summary>
    /// Checks storage overflow for this one package on its own, without counting other incoming
    /// packages.
    /// </summary>
    public bool CheckStorage(BackFortyPackage package)
    {
        Dictionary<string, int> packageItems = new Dictionary<string, int>();
        packageItems[package.itemId] = package.amount;
        StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(packageItems);
        return storageCheckResult.success;
    }
    /// <summary>
    /// The player is waiting if data.itemPackage.&lt;other app id&gt; lists any message with a
    /// srcGameId equal to this app's id and acknowledged false.
    /// </summary>
    private void ProcessPendingOutgoingMessages(string payload_json)
    {
        var root = (Dictionary<string, object>)Json.Deserialize(payload_json);
        var dataDict = WellezoUtil.GetDictionary(root, "data");
        var pendingAtBF = false;
        if (dataDict != null)
        {
            var itemPackageDict = WellezoUtil.GetDictionary(dataDict, "itemPackage");
            if (itemPackageDict != null)
            {
                var pendingPkgForApp = itemPackageDict.ContainsKey(this.backFortyAppId) ? (List<object>)itemPackageDict[this.backFortyAppId] : null;
                if (pendingPkgForApp != null)
                {
                    for (int j = 0; j < pendingPkgForApp.Count; j++)
                    {
					    var pkg = (Dictionary<string, object>)pendingPkgForApp[j];
						if (WellezoConvert.ToStringInvariant(pkg["srcGameId"]) == WellezoConstants.AppId
                            && !Convert.ToBoolean(pkg["acknowledged"]))
					    {
						    pendingAtBF = true;
						    break;
					    }
                    }
                }
            }
        }
        // Acts only on change, so the truck drives in once, when the last sent package is
        // acknowledged.
        if (this.packagesWaitingAtBF != pendingAtBF)
        {
            this.packagesWaitingAtBF = pendingAtBF;
        
            if (!this.packagesWaitingAtBF && this.backFortyTruck != null)
            {                
                if (this.incomingPackages.Count > 0)
                {
                    this.backFortyTruck.DriveInFull();
                }
                else
                {
                    this.backFortyTruck.DriveInEmpty();
                }
            }

            BackFortyManager.RaiseBackFortyPackagesWaitingChanged();
        }
    }
    private void ProcessLoadedBackFortyTruck(string payload_json, bool isInit = false)
    {
        var root = (Dictionary<string, object>)Json.Deserialize(payload_json);
        var dataDict = WellezoUtil.GetDictionary(root, "data");
        
        // Hacky way to get around messages being in different places for getMessage and getInitData
        var messages = isInit ? WellezoUtil.GetDictionary(dataDict,"messages") : dataDict;

        var foundPackage = false;
        if (messages != null)
        {
            foreach (var keyAndValue in messages.Values)
            {
                var message = (Dictionary<string, object>)keyAndValue;
                if (message != null)
                {
                    var body = WellezoUtil.GetDictionary(message, "body");
                    // Skips messages that are already acknowledged or already queued for
                    // acknowledgement, so repeated polls before the acknowledgement succeeds do
                    // not credit the same items twice.
                    if ((bool)message["acknowledged"]
                        || this.ids_toacknowledge.Contains(WellezoConvert.ToStringInvariant(message["id"])))
                    {
                        continue;
                    }
                    if (body != null)
                    {
                        var item_list = (List<object>)body["items"];
                        if (item_list != null)
                        {
                            // The id is queued once per message, and each item in the message
                            // becomes its own incoming package.
                            ids_toacknowledge.Add(WellezoConvert.ToStringInvariant(message["id"]));
                            for (int k = 0; k < item_list.Count; k++)
                            {
                                var item = (Dictionary<string, object>)item_list[k];

                                this.CreateIncomingPackage(
                                    WellezoConvert.ToStringInvariant(item["name"]),
                                    Convert.ToInt32(item["quantity"])
                                );
                                foundPackage = true;
                            }
                        }
                    }
                }
            }
        }
        // Saves when anything new arrived. The truck drives in full only if no sent package is
        // still waiting.
        if (foundPackage == true)
        {
            SVGameManager.RequestSaveUserBlob();
            if (this.backFortyTruck != null && !this.packagesWaitingAtBF)
            {
                this.backFortyTruck.DriveInFull();
            }
        }
    }
    /// <summary>
    /// Saves incoming packages as two parallel lists of item ids and amounts, with the amounts as
    /// invariant strings.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
        if (this.incomingPackages.Count > 0)
        {
            BlobSaveList itemIds = new BlobSaveList();
            BlobSaveList amounts = new BlobSaveList();
            for (int i = 0; i < this.incomingPackages.Count; i++)
            {
                itemIds.Add(this.incomingPackages[i].itemId);
                amounts.Add(WellezoConvert.ToStringInvariant(this.incomingPackages[i].amount));
            }
            blobSaveDictionary.Add("incoming_items", itemIds);
            blobSaveDictionary.Add("incoming_amounts", amounts);
        }
        // The acknowledgement ids are saved every time, even when the list is empty.
        blobSaveDictionary.Add("ids_toacknowledge", new BlobSaveList(this.ids_toacknowledge.GetEnumerator(), true));
        return blobSaveDictionary;
    }
    /// <summary>
    /// Restored packages are appended to any already in memory. amounts is read at the same index
    /// as itemIds.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        List<string> itemIds = WellezoUtil.GetList<string>(membersAndValues, "incoming_items") ?? new List<string>(0);
        List<string> amounts = WellezoUtil.GetList<string>(membersAndValues, "incoming_amounts") ?? new List<string>(0);
        for (int i = 0; i < itemIds.Count; i++)
        {
            this.CreateIncomingPackage(itemIds[i], Convert.ToInt32(amounts[i]));
        }
        // The ids are replaced only when the blob has the key. Otherwise the current list is kept.
        List<string> idsToAcknowledge = WellezoUtil.GetList<string>(membersAndValues, "ids_toacknowledge");
        if (idsToAcknowledge != null)
        {
            this.ids_toacknowledge.Clear();
            for (int i = 0; i < idsToAcknowledge.Count; i++)
            {
                this.ids_toacknowledge.Add(idsToAcknowledge[i]);
            }
        }
    }

    /// <summary>
    /// Runs the check once per player after unlock, and shows the dialog only when the other app is
    /// installed at level 1 or higher.
    /// </summary>
    public void CheckWelcomeBasketEligibility()
    {
        if (IsUnlocked())
        {
            if (InventoryHelper.GetFlag("hasCheckedForWelcomeBasket") != 1)
            {
                InventoryHelper.SetFlag("hasCheckedForWelcomeBasket", 1);
                if (hasWebFarm && webFarmLevel > 0)
                {
                    ShowWelcomeBasketDialog();
                }
            }
        }
    }

    /// <summary>
    /// Sets the "WebLevel" tuning input and then evaluates the "WelcomeWagonReward" expression with
    /// it.
    /// </summary>
    private int GetRewardAmount(int webLevel)
    {
        TuningManager.Instance.SetTuningValue("WebLevel", webLevel);
        return TuningManager.Instance.EvaluateTuningValue((ProtoExpression)TuningManager.Instance.GetProtoTuning("WelcomeWagonReward"));
    }

    /// <summary>
    /// The reward comes from the tuning expression at webFarmLevel, and is shown along with the
    /// player's first name.
    /// </summary>
    private void ShowWelcomeBasketDialog()
    {   
        int diamondamount = GetRewardAmount(webFarmLevel);
        WelcomeWagonDialog welcomeWagonDialog = SVUIManager.Instance.OpenCustomDialog<WelcomeWagonDialog>();
        if (welcomeWagonDialog != null)
        {
            welcomeWagonDialog.Setup(webFarmLevel, diamondamount, SocialManager.Instance.FirstName());
            StatManager.Instance.TrackCount("game_actions", "welcome_wagon", "claim_reward", "view_dialog", 1);
        }
    }

}

/*
 * Connects the game's social layer to Google Play Games and to an email-and-password account
 * service. Each one is a channel class that reports results by completing or failing
 * DRAVALINComponent callback ids. The two Google classes share one shape. The constructor
 * activates the Play Games platform once per class and may sign in silently when the stored login
 * state asks for it. EnsureRead runs an interactive sign-in and records that state, and Login
 * turns an already signed-in local user into a WellezoUsersession by resolving a zid and a token.
 * A per-class static staleConnection flag, together with the session's Suspended flag, gates
 * achievement loading and progress reporting; Pause sets both and a successful sign-in clears
 * them. The email channel logs in through DapiClientV2 calls made in the public context, restores
 * the saved user context in each response, and confirms the new zid with a profile lookup before
 * storing the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Legacy.Wellezo.Dravalin;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

using CallbackFailBackId = System.String;
using CallbackDoneBackId = System.String;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Legacy.Wellezo.Dravalin
{
    /// <summary>
    /// Google Play Games channel whose sessions are filed under ZDKSNID.GoogleGames and whose
    /// tokens come from the game server's issueToken endpoint. All of its state is static, so every
    /// instance shares the sign-in handler, the once-only flag and the stale-connection flag.
    /// </summary>
    public class WellezoMiSocialGoogleGames : WellezoMiSocial.IPauseChannel, WellezoMiSocial.IAchievementChannel, WellezoMiSocial.IConnectChannel

    {
		public delegate void GooglePlayAuthenticationHandler(bool authSuccess);
		/// <summary>
		/// Raised with the sign-in outcome from both the constructor's silent sign-in and
		/// EnsureRead; subscribers receive false as well as true.
		/// </summary>
		public static event GooglePlayAuthenticationHandler OnGooglePlayAuthenticate;
        
		/// <summary>
		/// Handler passed to Social.localUser.Authenticate. The constructor installs one and
		/// EnsureRead replaces it with one bound to a callback id, so whichever ran last handles a
		/// sign-in result.
		/// </summary>
		private static Action<bool> authenticate;
        public static void RaiseGooglePlayAuthenticateEvent(bool authSuccess)
		{
			// The null check keeps a raise with no subscribers from throwing.
			if( OnGooglePlayAuthenticate != null )
			{
				OnGooglePlayAuthenticate(authSuccess);
			}
		}

		public static event Action OnGooglePlayAchievementsReset;
		/// <summary>
		/// Null-checked like the authentication event, so it can be called with no listeners
		/// attached.
		/// </summary>
		public static void RaiseGooglePlayAchievementsReset()
		{
			if( OnGooglePlayAchievementsReset != null )
			{
				OnGooglePlayAchievementsReset();
			}
		}

        /// <summary>
        /// Every construction creates the Play Games helper object and reinstalls the silent
        /// sign-in handler. Platform activation and the silent attempt run only for the first
        /// instance of this class.
        /// </summary>
        public WellezoMiSocialGoogleGames()
        {
            PlayGamesHelperObject.CreateObject();

            // On success the handler clears both gates that Connected checks: the session's
            // Suspended flag, when a session exists, and staleConnection. On failure it only
            // raises the event and leaves the channel disconnected.
            authenticate = (result) => 
            {
				RaiseGooglePlayAuthenticateEvent(result);

                if (!result) return;

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.GoogleGames, true);

                    if (session != null)
                        session.Suspended = false;

                    staleConnection = false;
            };

            // First-time stuff
            if (sFirst)
            {
                sFirst = false;
                PlayGamesPlatform.DebugLogEnabled = true;
                // Activate makes Play Games the active Social platform, which is why later
                // Social.localUser and Social.LoadAchievements calls reach Google Play Games.
                PlayGamesPlatform.Activate();

                // The silent attempt runs only when the stored state is 2, which EnsureRead writes
                // after a successful interactive sign-in. The default 0 and the 1 that Logout
                // writes both skip it.
                int autoLogin = Preferences.GetInt(kLoginState, 0);
                // 2:  requested enable
                if (autoLogin == 2)
                    Social.localUser.Authenticate( authenticate );
            }
        }
        
        // Uniqueness
        private static bool sFirst = true;

        // State
        private static bool staleConnection = true;

        // Connectivity
        private static bool Connected
        {
            get
            {
                var session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.GoogleGames, true);
                // All three must hold: a session registered for this network, not suspended by
                // Pause, and staleConnection cleared by a successful sign-in. staleConnection
                // starts true, so nothing counts as connected until an authenticate handler
                // succeeds.
                return session != null && !session.Suspended && !staleConnection;
            }
        }

        // Returns if a connection is possible.  This can only return true if there was a prior login.
        public static bool CouldConnect()
        {
            string id = Preferences.GetString("gameCenterLoggedOutId", string.Empty);
            // A null local user short-circuits before its fields are read. Otherwise the result is
            // true only for an authenticated user on a connection not marked stale whose id equals
            // the stored id.
            return (Social.localUser != null && Social.localUser.authenticated && !staleConnection
                    && (Social.localUser.id == id));
        }
      
        // Callback to Integrations for Token request via Issue Token product
        // Cal issueToken service and callback with response
        private void IssueTokenServiceCall(string authCode, Action<HTTP.Request> callback)
        {
            // Builds a GET to the game server's issueToken path; the Play Games auth code travels
            // in a header rather than in the query string.
            string url = WellezoConstants.ServerUrl + "/issueToken";
            HTTP.Request request = new HTTP.Request("GET", url);
            request.headers.Add("app-id", WellezoConstants.AppId);
            // network-id carries the numeric value of ZDKSNID.GoogleGames, not its name.
            request.headers.Add("network-id", ((int)ZDKSNID.GoogleGames).ToString());
            request.headers.Add ("auth-code", authCode);
            // The request completes asynchronously and hands itself to callback; GetToken then
            // checks whether a response arrived.
            request.Send(callback);
        }

        /// <summary>
        /// Works in two hops: Play Games issues a server auth code, then issueToken exchanges it
        /// for an access token passed to callback. A request with no response yields null, which
        /// Login reports as an error.
        /// </summary>
        private void GetToken(Action<string> callback)
        {
            // With no callback there is no one to receive the token, so neither request is made.
            if (callback == null)
                return;
            PlayGamesPlatform.Instance.GetServerAuthCode((codes, serverAuthCode) =>
            {
            	IssueTokenServiceCall(serverAuthCode, request =>
                {
                    if (request.response != null)
                    {
                        // Expects a JSON object with an accessToken field; the value is cast
                        // straight to string.
                        var responseData = ZMiniJSON.Json.Deserialize(request.response.Text) as IDictionary;
                        callback((string)responseData["accessToken"]);
                    }
                    else
                        callback(null);
                });
            });
        }

        #region IPauseChannel

        /// <summary>
        /// Only a pause has an effect: it suspends the session and marks the connection stale, so
        /// Connected turns false. Resuming does nothing here; the gates reopen only when an
        /// authenticate handler reports success.
        /// </summary>
        public void Pause(bool pause)
        {
            if (!pause)
                return;

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.GoogleGames, true);
                if (session != null)
                    session.Suspended = true;

                staleConnection = true;
        }

        #endregion

        #region Facebook+Login

        /// <summary>
        /// Needs a local user already signed in to Play Games and a stored login state of 2, and
        /// never starts a sign-in itself. It then asks GetZids for this user's zid, fetches a token
        /// and registers a new session, failing callbackId at each point where a step gives nothing
        /// usable.
        /// </summary>
        public void Login(CallbackFailBackId callbackId)
        {
            // A null local user short-circuits before its authenticated flag is read.
            if (Social.localUser == null || staleConnection || !Social.localUser.authenticated)
            {
                DRAVALINComponent.Singleton.CallbackError(callbackId);
                return;
            }

            bool canConnect = false;
                canConnect = true;

                // Another user has already logged using this device.  Ask to switch
                string loggedOut = Preferences.GetString("googlePlayLoggedOutId", string.Empty);
                // snuid is read once here and captured by the callbacks below, both as the key
                // into ret and as the new session's UserId.
                string snuid = Social.localUser.id;

                // IDs match?  No teardown; same user
                if (canConnect && (snuid == loggedOut))
                {
                    // Different from cached
                }

            // Logout sets this to 1, so after a logout Login fails here until EnsureRead succeeds
            // and writes 2.
            int loginState = Preferences.GetInt( kLoginState, 0 );
            if( loginState != 2 ) // request state, user requested auto-login
            {
                // Actual state must stay at 0, to allow auto-login... but we're not going to
                // log in, simply because the user hasn't requested it.
                DRAVALINComponent.Singleton.CallbackError(callbackId);
                return;
            }
            {
                // GetZids takes a map from network user id to attributes. This one holds a single
                // entry for the local user, with "me" set to "true".
                Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
                ret[snuid] = new Dictionary<string, string>();
                ret[snuid]["me"] = "true";

                // The success lambda reads the result back from ret; the second lambda handles
                // failure of the zid lookup itself.
                WellezoMiSocial.GetZids(ZDKSNID.GoogleGames, ret, () =>
                {
                    if (this == null)
                        return;

                    long zid;
                    string zidString;
                    // TryGetValue leaves zidString null when the key is absent, and the next check
                    // treats that as failure.
                    ret[snuid].TryGetValue("zid", out zidString);

                    if (string.IsNullOrEmpty(zidString))
                    {
                        DRAVALINComponent.Singleton.CallbackError(callbackId);
                        return;
                    }

                    // A zid must parse as a 64-bit integer: "1234567" becomes 1234567, while
                    // "12a4" or a value beyond the long range reports an error.
                    if (!long.TryParse(zidString, out zid))
                    {
                        DRAVALINComponent.Singleton.CallbackError(callbackId);
                        return;
                    }

                    GetToken(token =>
                    {
                        if (this == null)
                            return;

                        if (token == null)
                        {
                            DRAVALINComponent.Singleton.CallbackError(callbackId);
                            return;
                        }

                        // The new session gets Expires set to null and the token from GetToken as
                        // its SessionToken.
                        WellezoUsersession session = new WellezoUsersession(ZDKSNID.GoogleGames, WellezoConstants.AppId);
                            session.Zid = zid;
                            session.UserId = snuid;
                            session.SessionToken = token;
                            session.Expires = null;

                        // The session is added before the profile fields below are touched, so it
                        // exists even if the avatar step finds no Play Games user.
                        WellezoUsersessionManager.Singleton.AddSession(session);

                        if (!canConnect)
                        {
                            session.PlayerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
                            session.New = false;
                            session.Gated = false;
                        }

                        // A picture that already points at the Facebook Graph service is kept,
                        // along with the name. Otherwise the Play Games avatar and name replace
                        // what was stored; for example, an empty PictureURL is filled from
                        // AvatarURL.
                        if (string.IsNullOrEmpty(WellezoMiSocial.PictureURL) || !WellezoMiSocial.PictureURL.StartsWith("http://graph.facebook.com/"))
                        {
                            // The cast yields null when the platform's local user is not a
                            // PlayGamesLocalUser, and then only a log line is written.
                            PlayGamesLocalUser playGamesDude = PlayGamesPlatform.Instance.localUser as PlayGamesLocalUser;
                            if (playGamesDude != null)
                            {
                                 WellezoMiSocial.PictureURL = playGamesDude.AvatarURL;
                                 WellezoMiSocial.PlayerName = playGamesDude.userName;
                            }
                            else
                                DLog.Log("playGamesDude was null");
                        }

                        // Reached only after the session has been added.
                        DRAVALINComponent.Singleton.CallbackComplete(callbackId);
                    });
                },
                () => DRAVALINComponent.Singleton.CallbackError(callbackId));
            }

        }

        /// <summary>
        /// Keeps the Play Games sign-in and the session object. It records the session's user id as
        /// googlePlayLoggedOutId and sets the login state to 1, which stops both the constructor's
        /// silent sign-in and Login until EnsureRead runs again.
        /// </summary>
        public void Logout(CallbackDoneBackId callbackId)
        {
        // This doesn't actually sign out of Google - we want to auto login the player without prompting them,
        // which is otherwise something that can't be done with the GPGS SDK if they sign out.
        // See: https://cloud.google.com/games-services/articles/unity-plugin

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.GoogleGames, true);
                // Without a session no id is recorded, but the login state still changes.
                if (session != null)
                    Preferences.SetString("googlePlayLoggedOutId", session.UserId);
            
            Preferences.SetInt( kLoginState, 1 );
			
            DRAVALINComponent.Singleton.CallbackComplete(callbackId);
        }

        #endregion
		
	    #region Googles AutoLogin

		/// <summary>
		/// Both Google classes read and write the same key, so one class's EnsureRead or Logout
		/// changes what the other's constructor and Login see.
		/// </summary>
		private const string kLoginState = "googlePlayDisableAutoLogin"; // Preference key
	    /// <summary>
	    /// Interactive sign-in: clears the recorded logged-out id and swaps in a handler tied to
	    /// callbackId. On success that handler writes login state 2 and reopens the connection
	    /// gates before completing.
	    /// </summary>
	    public void EnsureRead(CallbackFailBackId callbackId)
		{
            Preferences.DeleteKey("googlePlayLoggedOutId");
				
			
            // Assigning the static field replaces the constructor's handler for every instance.
            // The callback id is captured, so each EnsureRead call answers its own id.
            authenticate = (result) =>
            {
				RaiseGooglePlayAuthenticateEvent(result);
			
			    if (!result)
			    {
			        DRAVALINComponent.Singleton.CallbackError(callbackId);
			        return;
			    }

                // Writing 2 here is what lets Login proceed later and lets the next launch's first
                // constructor sign in silently.
                Preferences.SetInt( kLoginState, 2 );

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.GoogleGames, true);

                if (session != null)
                    session.Suspended = false;

                staleConnection = false;
				
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
            };

            Social.localUser.Authenticate(authenticate);
		}

        #endregion

        #region IConnectChannel members

        public void Friends(int offset, int limit, WellezoMiSocial.CacheFriendsCallback cacheFriends)
        {
        }

        /// <summary>
        /// Always answers the callback: with an empty dictionary at once when not connected, or
        /// with the platform's achievements keyed by id once they load.
        /// </summary>
        public void LoadAchievements(Action<SODictionary<float>> callback)
        {
            if (!Connected)
            {
                callback(new SODictionary<float>());
                return;
            }
           
            // load remote achievements
            Social.LoadAchievements(
                delegate(IAchievement[] remoteAchievements)
                {
                    var achievements = new SODictionary<float>();

                    // percentCompleted is a double narrowed to float, so 100.0 becomes 100f. An
                    // empty array yields an empty dictionary plus a warning.
                    if (remoteAchievements.Length > 0)
                        foreach (var achievement in remoteAchievements)
                            achievements[achievement.id] = (float)achievement.percentCompleted;
                    else
                        DLog.LogWarning("No achievements were found for player on Google Plus");

                    callback(achievements);
                }
                );
        }

        /// <summary>
        /// Sends only the new progress value. Nothing is sent while disconnected or in the editor,
        /// and the success flag from the platform is not checked.
        /// </summary>
        public void ReportProgress(string id, float oldProgress, float progress)
        {
            if (!Connected)
                return;
            
            // Don't bother in the editor
            if (Application.isEditor)
                return;

            Social.ReportProgress(id, progress,
                success =>
                {
                }
            );
        }

        public void ResetProgress(List<string> oldKeys, Action<bool> callback)
        {
            if (!Connected)
                return;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A coroutine that yields the request itself while isDone is false, then passes the
        /// request to callback once.
        /// </summary>
        private IEnumerator WaitForRequest(HTTP.Request wwwRequest, Action<HTTP.Request> callback)
        {
            while (!wwwRequest.isDone)
                yield return wwwRequest;

            if (callback != null)
                callback(wwwRequest);
            yield break;
        }

        /// <summary>
        /// Queue layer to call the Callback function method after @seconds.
        /// </summary>
        /// <param name="seconds">The delay in seconds</param>
        private IEnumerator CallLater(float seconds, Action callback)
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 holds the callback back until
            // time resumes.
            yield return new WaitForSeconds(seconds);

            if (callback != null)
                callback();
            yield break;
        }

        #endregion
    }

    /// <summary>
    /// Same flow as WellezoMiSocialGoogleGames, but sessions go under ZDKSNID.Google and a profile
    /// request supplies the name and picture instead of the Play Games avatar. It keeps its own
    /// static handler, once-only flag and stale flag; with the other class it shares only the
    /// preference keys.
    /// </summary>
    public class WellezoMiSocialGooglePlay : WellezoMiSocial.IPauseChannel, WellezoMiSocial.IAchievementChannel, WellezoMiSocial.IConnectChannel

    {
		public delegate void GooglePlayAuthenticationHandler(bool authSuccess);
		/// <summary>
		/// A separate event from the other Google class's; subscribers to one hear nothing from the
		/// other.
		/// </summary>
		public static event GooglePlayAuthenticationHandler OnGooglePlayAuthenticate;
        
		private static Action<bool> authenticate;
        public static void RaiseGooglePlayAuthenticateEvent(bool authSuccess)
		{
			if( OnGooglePlayAuthenticate != null )
			{
				OnGooglePlayAuthenticate(authSuccess);
			}
		}

		public static event Action OnGooglePlayAchievementsReset;
		public static void RaiseGooglePlayAchievementsReset()
		{
			if( OnGooglePlayAchievementsReset != null )
			{
				OnGooglePlayAchievementsReset();
			}
		}

        /// <summary>
        /// sFirst is per class, so if both Google classes are constructed, each one's first
        /// instance activates the platform and may start a silent sign-in.
        /// </summary>
        public WellezoMiSocialGooglePlay()
        {
            PlayGamesHelperObject.CreateObject();

            // Success clears Suspended on the ZDKSNID.Google session and this class's
            // staleConnection.
            authenticate = (result) => 
            {
				RaiseGooglePlayAuthenticateEvent(result);

                if (!result) return;

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Google, true);

                    if (session != null)
                        session.Suspended = false;

                    staleConnection = false;
            };

            // First-time stuff
            if (sFirst)
            {
                sFirst = false;
                PlayGamesPlatform.DebugLogEnabled = true;
                PlayGamesPlatform.Activate();

                int autoLogin = Preferences.GetInt(kLoginState, 0);
                // 2:  requested enable
                if (autoLogin == 2)
                    Social.localUser.Authenticate( authenticate );
            }
        }
        
        // Uniqueness
        private static bool sFirst = true;

        // State
        private static bool staleConnection = true;

        // Connectivity
        private static bool Connected
        {
            get
            {
                var session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Google, true);
                // Checks the ZDKSNID.Google session, not the GoogleGames one.
                return session != null && !session.Suspended && !staleConnection;
            }
        }

        // Returns if a connection is possible.  This can only return true if there was a prior login.
        public static bool CouldConnect()
        {
            string id = Preferences.GetString("gameCenterLoggedOutId", string.Empty);
            return (Social.localUser != null && Social.localUser.authenticated && !staleConnection
                    && (Social.localUser.id == id));
        }
      
        // Temporary Token placeholder until we can add Issue Token over the wrapper.
        private void GetToken(Action<string> callback)
        {
            callback(null);
        }

        #region IPauseChannel

        /// <summary>
        /// Works like the other class's Pause, but for the ZDKSNID.Google session and this class's
        /// stale flag.
        /// </summary>
        public void Pause(bool pause)
        {
            if (!pause)
                return;

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Google, true);
                if (session != null)
                    session.Suspended = true;

                staleConnection = true;
        }

        #endregion

        #region Facebook+Login

        public void Login(CallbackFailBackId callbackId)
        {
            if (Social.localUser == null || staleConnection || !Social.localUser.authenticated)
            {
                DRAVALINComponent.Singleton.CallbackError(callbackId);
                return;
            }

            bool canConnect = false;
                canConnect = true;

                // Another user has already logged using this device.  Ask to switch
                string loggedOut = Preferences.GetString("googlePlayLoggedOutId", string.Empty);
                string snuid = Social.localUser.id;

                // IDs match?  No teardown; same user
                if (canConnect && (snuid == loggedOut))
                {
                    // Different from cached
                }

            // Shares the login-state key with WellezoMiSocialGoogleGames, so a Logout in either
            // class blocks Login here.
            int loginState = Preferences.GetInt( kLoginState, 0 );
            if( loginState != 2 ) // request state, user requested auto-login
            {
                // Actual state must stay at 0, to allow auto-login... but we're not going to
                // log in, simply because the user hasn't requested it.
                DRAVALINComponent.Singleton.CallbackError(callbackId);
                return;
            }
            {
                Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
                ret[snuid] = new Dictionary<string, string>();
                ret[snuid]["me"] = "true";

                // Resolves the zid under ZDKSNID.Google.
                WellezoMiSocial.GetZids(ZDKSNID.Google, ret, () =>
                {
                    if (this == null)
                        return;

                    long zid;
                    string zidString;
                    ret[snuid].TryGetValue("zid", out zidString);

                    if (string.IsNullOrEmpty(zidString))
                    {
                        DRAVALINComponent.Singleton.CallbackError(callbackId);
                        return;
                    }

                    if (!long.TryParse(zidString, out zid))
                    {
                        DRAVALINComponent.Singleton.CallbackError(callbackId);
                        return;
                    }

                    GetToken(token =>
                    {
                        if (this == null)
                            return;

                        if (token == null)
                        {
                            DRAVALINComponent.Singleton.CallbackError(callbackId);
                            return;
                        }

                        WellezoUsersession session = new WellezoUsersession(ZDKSNID.Google, WellezoConstants.AppId);
                            session.Zid = zid;
                            session.UserId = snuid;
                            session.SessionToken = token;
                            session.Expires = null;

                        WellezoUsersessionManager.Singleton.AddSession(session);

                        if (!canConnect)
                        {
                            session.PlayerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
                            session.New = false;
                            session.Gated = false;
                        }

                        if (string.IsNullOrEmpty(WellezoMiSocial.PictureURL) || !WellezoMiSocial.PictureURL.StartsWith("http://graph.facebook.com/"))
                        {
                            // The HTTP helper is a component added to the DRAVALIN game object for
                            // this one request and destroyed at the end of its handler.
                            WellezoHttpCall profilePicHttpCall = DRAVALINComponent.Singleton.gameObject.AddComponent<WellezoHttpCall>();
                            // The access token goes in the query string, along with a field filter
                            // asking only for image and name.
                            string profilePicUrl = "https://www.googleapis.com/plus/v1/people/" + Social.localUser.id + "?fields=image,name&access_token=" + token;
                            profilePicHttpCall.ZGCallEncodedPayload(profilePicUrl, string.Empty, "GET", delegate(HTTP.Request profilePicRequest) 
                            {
                                if(this == null || profilePicRequest == null || profilePicRequest.response == null)
                                    return;

                                // Response
                                string responseString = profilePicRequest.response.Text;
                                // Response json
                                var responseData = ZMiniJSON.Json.Deserialize(responseString) as IDictionary;
                                // if responseData exits
                                if (responseData != null)
                                {
                                    // Parse for error
                                    var responseError = responseData["error"] as IDictionary;
                                    // An error object in the reply is logged and leaves PlayerName
                                    // and PictureURL unchanged.
                                    if (responseError != null)
                                    {
                                        var errorMsg = responseError["message"] as string;
                                        DLog.Log("[Google Plus: Profile Image request Error]: " + errorMsg);
                                    }
                                    else
                                    {
                                        // Parse for image
                                        string profileImageUrl = string.Empty;
                                        string profileFamilyName = string.Empty;
                                        string profileGivenName = string.Empty;
                                        string profileDisplayName = string.Empty;
                                        // A missing image or name object leaves the matching local
                                        // at string.Empty.
                                        var responseImage = responseData["image"] as IDictionary;
                                        if (responseImage != null)
                                        {
                                            profileImageUrl = responseImage["url"] as string;

                                        }

                                        // Parse for name
                                        var responseName = responseData["name"] as IDictionary;
                                        if (responseName != null)
                                        { 
                                            profileFamilyName = responseName["familyName"] as string;
                                            profileGivenName = responseName["givenName"] as string;
                                            // The display name is the given name, a space, then
                                            // the family name: "A" and "B" give "A B". A missing
                                            // family name leaves a trailing space.
                                            profileDisplayName = profileGivenName + " " + profileFamilyName;
                                        }

                                        // Any difference triggers the write, so a reply without a
                                        // name sets PlayerName to an empty string.
                                        if (string.IsNullOrEmpty(WellezoMiSocial.PlayerName) || WellezoMiSocial.PlayerName != profileDisplayName)
                                        {
                                            WellezoMiSocial.PlayerName = profileDisplayName;
                                        }

                                        if (string.IsNullOrEmpty(WellezoMiSocial.PictureURL) || WellezoMiSocial.PictureURL != profileImageUrl)
                                        {
                                            WellezoMiSocial.PictureURL = profileImageUrl;
                                        }
                                    }
                                }

                                GameObject.Destroy(profilePicHttpCall);
                                
                            }, false);
                        }

                        // Completion is reported before the profile reply arrives, so PlayerName
                        // and PictureURL may change after the caller has been told that login
                        // succeeded.
                        DRAVALINComponent.Singleton.CallbackComplete(callbackId);
                    });
                },
                () => DRAVALINComponent.Singleton.CallbackError(callbackId));
            }

        }

        /// <summary>
        /// Like the other class's Logout: it records the ZDKSNID.Google session's user id and sets
        /// the shared login state to 1.
        /// </summary>
        public void Logout(CallbackDoneBackId callbackId)
        {
        // This doesn't actually sign out of Google - we want to auto login the player without prompting them,
        // which is otherwise something that can't be done with the GPGS SDK if they sign out.
        // See: https://cloud.google.com/games-services/articles/unity-plugin

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Google, true);
                if (session != null)
                    Preferences.SetString("googlePlayLoggedOutId", session.UserId);
            
            Preferences.SetInt( kLoginState, 1 );
			
            DRAVALINComponent.Singleton.CallbackComplete(callbackId);
        }

        #endregion
		
	    #region Googles AutoLogin

		private const string kLoginState = "googlePlayDisableAutoLogin"; // Preference key
	    public void EnsureRead(CallbackFailBackId callbackId)
		{
            Preferences.DeleteKey("googlePlayLoggedOutId");
				
			
            // Replaces this class's static handler; a success writes state 2 and clears the
            // ZDKSNID.Google session's Suspended flag.
            authenticate = (result) =>
            {
				RaiseGooglePlayAuthenticateEvent(result);
			
			    if (!result)
			    {
			        DRAVALINComponent.Singleton.CallbackError(callbackId);
			        return;
			    }

                Preferences.SetInt( kLoginState, 2 );

                WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Google, true);

                if (session != null)
                    session.Suspended = false;

                staleConnection = false;
				
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
            };

            Social.localUser.Authenticate(authenticate);
		}

        #endregion

        #region IConnectChannel members

        public void Friends(int offset, int limit, WellezoMiSocial.CacheFriendsCallback cacheFriends)
        {
        }

        /// <summary>
        /// Same answer rules as in the GoogleGames channel, gated on the ZDKSNID.Google session.
        /// </summary>
        public void LoadAchievements(Action<SODictionary<float>> callback)
        {
            if (!Connected)
            {
                callback(new SODictionary<float>());
                return;
            }
           
            // load remote achievements
            Social.LoadAchievements(
                delegate(IAchievement[] remoteAchievements)
                {
                    var achievements = new SODictionary<float>();

                    if (remoteAchievements.Length > 0)
                        foreach (var achievement in remoteAchievements)
                            achievements[achievement.id] = (float)achievement.percentCompleted;
                    else
                        DLog.LogWarning("No achievements were found for player on Google");

                    callback(achievements);
                }
                );
        }

        /// <summary>
        /// Sends nothing while disconnected or in the editor.
        /// </summary>
        public void ReportProgress(string id, float oldProgress, float progress)
        {
            if (!Connected)
                return;
            
            // Don't bother in the editor
            if (Application.isEditor)
                return;

            Social.ReportProgress(id, progress,
                success =>
                {
                }
            );
        }

        public void ResetProgress(List<string> oldKeys, Action<bool> callback)
        {
            if (!Connected)
                return;
        }

        #endregion

        #region Helpers

        private IEnumerator WaitForRequest(HTTP.Request wwwRequest, Action<HTTP.Request> callback)
        {
            while (!wwwRequest.isDone)
                yield return wwwRequest;

            if (callback != null)
                callback(wwwRequest);
            yield break;
        }

        /// <summary>
        /// Queue layer to call the Callback function method after @seconds.
        /// </summary>
        /// <param name="seconds">The delay in seconds</param>
        private IEnumerator CallLater(float seconds, Action callback)
        {
            yield return new WaitForSeconds(seconds);

            if (callback != null)
                callback();
            yield break;
        }
  
        #endregion
    }

    /// <summary>
    /// Email-and-password channel backed by DapiClientV2 account calls. A successful login stores a
    /// ZDKSNID.WellezoWithFriends session and remembers only the email.
    /// </summary>
    public class WellezoMiSocialWFN : WellezoMiSocial.IConnectChannel
	{
        public delegate void SurfaceDialogDelegate(CallbackFailBackId callbackId);
        /// <summary>
        /// Set from outside. EnsureRead hands it the caller's callback id when stored credentials
        /// fail, so the dialog then has to finish that id, for example through CancelLogin or
        /// Login.
        /// </summary>
        public static SurfaceDialogDelegate SurfaceDialog;

		/// <summary>
		/// Lets a dialog end a pending request as failed.
		/// </summary>
		public static void CancelLogin(CallbackFailBackId callbackId)
		{
            DRAVALINComponent.Singleton.CallbackError(callbackId);
		}
		/// <summary>
		/// Creates the account in the public context and restores the saved user context in the
		/// response. It then logs in with the same email and password under the original callback
		/// id.
		/// </summary>
		public static void CreateAccountAndLogin(string email,string password,string username, CallbackFailBackId callbackId)
		{		
			// Store current session
			var backup = DapiClientV2.Singleton.CurrentSessionObject;
			
			// We dont want the player logged in.. switch to public context
			if (backup == null)
			{
				// Without a current session there would be nothing to restore afterwards, so the
				// request fails before the context is switched.
				DRAVALINComponent.Singleton.CallbackError(callbackId);
				return;
			}
			
			var dapi = DapiClientV2.Singleton;
			dapi.SetToPublic();
			
			// Laid out as name, value pairs for ParamsToHash; gwfExists is sent as a boolean, not
			// a string.
			var ps = new object[] { "email", email, 
				"password", password,
				"username", username,
                "gwfExists", true
			};

			var psh = DapiClientV2.ParamsToHash(ps);
			// A null AppId is sent as an empty string.
			psh.Add("appId", WellezoConstants.AppId == null ? string.Empty : WellezoConstants.AppId);

			dapi.CallImmediate("account.createAndLogin",
			                   psh,
			                   delegate(DapiResponse response) {
				// The context is restored first, so both the error and the success path leave the
				// client in the user context.
				dapi.SetToUserContext(backup);
				
				if (response.Error)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				
				// This second login backs up the context and switches to public again on its own.
				Login(email,password, callbackId);
			});
		}
		public void Login(CallbackFailBackId callbackId)
		{
			
            // Get stored email and password. No password is kept on the device, so this login
            // fails; from EnsureRead the sign-in dialog then asks for it.
            string email = Preferences.GetString("wfnEmail", string.Empty);
			string password = Preferences.GetString("wfnPassword", string.Empty);
			
			Login (email, password, callbackId);
			
			
		}
		/// <summary>
		/// Checks both credentials, then signs in through account.getOrMigrateAndLogin in the
		/// public context. It confirms the returned zid with CheckSession before the session is
		/// stored and the email remembered.
		/// </summary>
		public static void Login(string email, string password, CallbackFailBackId callbackId)
		{
			DLog.Log("WFN login happened");
			
			// A null or empty email or password fails at once, with no server call and no context
			// change.
			if (string.IsNullOrEmpty(email))
			{
				DRAVALINComponent.Singleton.CallbackError(callbackId);
				return;
			}
			
			if (string.IsNullOrEmpty(password))
			{
				DRAVALINComponent.Singleton.CallbackError(callbackId);
				return;
			}

			// The password goes into the name, value array and the email is added afterwards; both
			// end up in the same parameter map.
			var ps = new [] { "appId", WellezoConstants.AppId,
				"password", password
			};

			var psh = DapiClientV2.ParamsToHash(ps);
			psh.Add("email", email);
			
			// Store current session
			var backup = DapiClientV2.Singleton.CurrentSessionObject;
			// The inputs are checked before this point, so bad input never touches the client
			// context.
			if (backup == null)
			{
				DRAVALINComponent.Singleton.CallbackError(callbackId);
				return;
			}
			
			var dapi = DapiClientV2.Singleton;
			dapi.SetToPublic();

			var callStr = "account.getOrMigrateAndLogin";

            DapiResponseCallback callbackFunc = delegate(DapiResponse response) 
            {
                DLog.Log("WFN login callback from server received");
				// The context is restored before any check, as in CreateAccountAndLogin.
				dapi.SetToUserContext(backup);
				
				if (response.Error)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				
				// The data is cast to Dictionary<string, object>, and a reply with null data fails
				// here.
				var data = (Dictionary<string, object>) response.Data;
				
				if (data == null)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				
				// The zid is converted to an invariant-culture string, parsed as a long for the
				// session, and passed as that string to CheckSession.
				var zidString = WellezoConvert.ToStringInvariant((object) data["zid"]);
				
				long zid;
				if (!long.TryParse(zidString, out zid))
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
                // Runs only after CheckSession succeeds, so a login whose profile lookup fails
                // leaves no session and no stored email.
                var checkSuccessCallback = new System.Action(() => 
                {
					var session = new WellezoUsersession(ZDKSNID.WellezoWithFriends, WellezoConstants.AppId);
					session.Zid = zid;
					// UserId is the fixed text "Unknown"; the token and expiry come straight from
					// the login reply.
					session.UserId = "Unknown";
					session.SessionToken = WellezoConvert.ToStringInvariant((object) data["token"]);
					session.Expires = WellezoConvert.ToStringInvariant((object) data["expires"]);
					WellezoUsersessionManager.Singleton.AddSession(session);

                    Preferences.SetString("wfnEmail", email);
					// The password is not kept on the device; one kept before is removed.
					Preferences.DeleteKey("wfnPassword");
					// Save persists the email write and the password removal together.
					Preferences.Save();

                    DRAVALINComponent.Singleton.CallbackComplete(callbackId);
				});
                var checkSuccessFailCallback = new System.Action(() => {
                    DRAVALINComponent.Singleton.CallbackError(callbackId);
				});
				// RegisterCallback wraps the success and failure actions in a new id. CheckSession
				// completes or fails that id, which in turn answers the caller's callbackId.
				var checkSuccessCallbackId = DRAVALINComponent.RegisterCallback(checkSuccessCallback, checkSuccessFailCallback);
                CheckSession(zidString, checkSuccessCallbackId);
			};
                var psh1 = psh;
			dapi.CallImmediate(callStr, psh1, callbackFunc);
		}
		
		/// <summary>
		/// Fetches the profile for one zid and fills PlayerName and PictureURL only where they are
		/// still empty. It completes callbackId whether or not those fields were present.
		/// </summary>
		public static void CheckSession(string zid, CallbackFailBackId callbackId)
		{
			var ps = new List<string>();
			
			ps.Add(zid);
			
			// zids is sent as a list even for a single id.
			var psh = new Dictionary<string, object>();
			psh.Add("zids", ps);
			DapiClientV2.Singleton.CallImmediate("Profile.get",
			                                     psh,
			                                     delegate(DapiResponse response) {
				if (response.Error)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				
				var data = (Dictionary<string, object>) response.Data;
				
				// The reply may be keyed by zid. If it is, the inner profile map is used;
				// otherwise the data is read as the profile itself.
				if (data.ContainsKey(zid))
					data = (Dictionary<string, object>) data[zid];
					
				object firstName;
				// An existing PlayerName is kept, for example one set by a Google channel; a new
				// one is HTML-decoded first.
				if (data.TryGetValue("firstName", out firstName) && string.IsNullOrEmpty(WellezoMiSocial.PlayerName))
					WellezoMiSocial.PlayerName = WellezoMiSocial.DecodeHtmlChars(WellezoConvert.ToStringInvariant(firstName));
				object image;
				if (data.TryGetValue("image", out image) && string.IsNullOrEmpty(WellezoMiSocial.PictureURL))
					WellezoMiSocial.PictureURL = WellezoConvert.ToStringInvariant(image);
					
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
			});
		}

        #region IConnectChannel Members

        /// <summary>
        /// Tries the stored credentials under a fresh callback id. Success completes callbackId;
        /// failure passes callbackId to SurfaceDialog when one is set, and otherwise fails it.
        /// </summary>
        public void EnsureRead(CallbackFailBackId callbackId)
        {
            Login(
                DRAVALINComponent.RegisterCallback(
                    delegate() { DRAVALINComponent.Singleton.CallbackComplete(callbackId); },
                    delegate() 
                    {                        
                        if (SurfaceDialog != null) 
                        { 
                            SurfaceDialog(callbackId);                            
                        }
                        else
                        {
                            DRAVALINComponent.Singleton.CallbackError(callbackId); 
                        }
                    }                 

                    )
                );
        }

        /// <summary>
        /// Forgets the stored email and any stored password, saves, and completes without any
        /// server call.
        /// </summary>
        public void Logout(CallbackDoneBackId callbackId)
        {
            Preferences.DeleteKey("wfnEmail");
            Preferences.DeleteKey("wfnPassword");
            Preferences.Save();
            DRAVALINComponent.Singleton.CallbackComplete(callbackId);
        }

        #endregion
    }
	}

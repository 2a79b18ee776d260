using UnityEngine;
using System.Diagnostics;
using Legacy.Wellezo.Dravalin;

sealed class SVBranchManager : MonoBehaviour
{
	public static SVBranchManager Instance;
	public static event System.Action<string, string, bool, string> ReferralReceived;

	const string playerIdKey = "~playerId";
	const string channelKey = "~channel";
	const string isFirstSessionKey = "+is_first_session";
	const string clickedBranchLinkKey = "+clicked_branch_link";
	const string sharedChannelKey = "sharedChannel";

	bool _testMode;
	BranchUniversalObject _universalObject;
	BranchLinkProperties _linkProperties;

	#region lifecycle
	public SVBranchManager()
	{
		Instance = this;
	}

	void RaiseReferralReceived(string feature, string playerId, bool installed, string channel)
	{
		if(ReferralReceived != null)
			ReferralReceived(feature, playerId, installed, channel);
	}
	
	void Awake()
	{
		TormeVexNotifications.GameDidLoad += HandleGameDidLoad;
		TormeVexNotifications.Authenticate += HandleAuthenticate;
	}
	
	void OnDestroy()
	{
		Instance = null;
		TormeVexNotifications.GameDidLoad -= HandleGameDidLoad;
		TormeVexNotifications.Authenticate -= HandleAuthenticate;
	}
	
	void HandleAuthenticate(WellezoUsersession session, bool autoFlag)
	{
		UpdateIdentity();
	}
	
	void HandleGameDidLoad()
	{
		// Unsubscribes first so Branch is initialized only on the first game load.
		TormeVexNotifications.GameDidLoad -= HandleGameDidLoad;
		InitBranch();
	}

	//use the Wellezo player ID to setup user identity
	void UpdateIdentity()
	{
		// A player ID of "0" is treated as no identity, so Branch is not told about an
		// unauthenticated player.
		if(!string.IsNullOrEmpty(SVGameManager.PlayerIDString) && SVGameManager.PlayerIDString != "0")
		{
			Branch.setIdentity(SVGameManager.PlayerIDString);
		}
	}

	void InitBranch()
	{
		UpdateIdentity();
		
		// Parsing the literal "False" always leaves _testMode false, so setDebug is never reached
		// here.
		bool.TryParse("False", out _testMode);
		if(_testMode)
		{
			Branch.setDebug();
		}
		
		//initialize the Branch SDK
		Branch.initSession(HandleBranchInit);
	}
	
	//called when Branch Session is installed
	void HandleBranchInit(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error)
	{
		if(error != null)
		{
			Log("init <color=red>failed</color> "+error);
		}
		else
		{
			Log("init came back. success!");
			CheckForReferral(universalObject, linkProperties);
		}
	}

	void CheckForReferral(BranchUniversalObject universalObject, BranchLinkProperties linkProperties)
	{
		//default to using deep linking
		bool hasFeatureMatch = true;
		string playerId = null; 
		bool installed = false;
		string channel = null;

		//read feature
		if(linkProperties.controlParams.ContainsKey(clickedBranchLinkKey))
		{
			bool clickedBranchLink;
			// Without the clicked-link flag the match stays true; a false flag suppresses the
			// player ID, so no referral is raised.
			if(bool.TryParse(linkProperties.controlParams[clickedBranchLinkKey], out clickedBranchLink))
				hasFeatureMatch &= clickedBranchLink; //only use deep linking if this was clicked on a shared link... if they landed here don't refer
		}

		//read playerId
		if(hasFeatureMatch && universalObject.metadata.ContainsKey(playerIdKey))
		{
			playerId = universalObject.metadata[playerIdKey];
		}

		//read install
		if(universalObject.metadata.ContainsKey(isFirstSessionKey))
		{
			// Install and channel are read regardless of the match, but they only matter when a
			// player ID passes the check below.
			bool.TryParse(universalObject.metadata[isFirstSessionKey], out installed);
		}
		
		//read channel
		if(universalObject.metadata.ContainsKey(channelKey))
		{
			channel = universalObject.metadata[channelKey];
		}

		//send through the event
		if(!string.IsNullOrEmpty(playerId))
			RaiseReferralReceived(linkProperties.feature, playerId, installed, channel);
	}
	#endregion

	#region implementation
	/// <summary>
	/// With TRACE_ON undefined, calls to Log and the string concatenation in their arguments are
	/// removed.
	/// </summary>
	[Conditional("TRACE_ON")]
	public static void Log(string logString)
	{
	}
	#endregion

	#region public interface

	// Sharing link to designated site with url generated on the fly
	public void ShareLink(string feature, string title, string message, string description, string imageURL, System.Action<string> onSelected = null)
	{
		try
		{    
			string _playerID = SVGameManager.PlayerIDString;

			//build stage string
			string stageLevel = "level_"+WellezoConvert.ToStringInvariant(SVLevelManager.Instance.Level);
		
			//create canonicalIdentifier as channel_user_id
			
			if(_universalObject == null)
			{
				_universalObject = new BranchUniversalObject();

				// This identifier is overwritten just below; only title, description and image
				// keep their first-call values.
				_universalObject.canonicalIdentifier = feature+"from"+_playerID;

				_universalObject.title = title;

				_universalObject.contentDescription = description;
	
				_universalObject.imageUrl = imageURL;

				//add metadata for deep linking back to the device sharing the link
				_universalObject.metadata.Add(playerIdKey, _playerID);
			}

			// Recomputed on every share, so a later share with a different feature or player gets
			// a matching identifier, e.g. feature "invite" and player "42" give "invite42".
			_universalObject.canonicalIdentifier = feature +_playerID;

			// The indexer replaces the value added above, keeping the current player ID on a
			// reused object.
			_universalObject.metadata[playerIdKey] = _playerID;
			
		
			//create share properties
			if(_linkProperties == null)
			{
				_linkProperties = new BranchLinkProperties();

				_linkProperties.feature = feature;
				
				//create base channel param and add share destination
				_linkProperties.channel = "Twitter";

				// Channel and feature are fixed at first creation; only the stage follows the
				// current level.
				_linkProperties.stage = stageLevel;
			}
		
			_linkProperties.stage = stageLevel;
			
			//trigger the share
			Branch.shareLink( _universalObject, _linkProperties, message, (parameters, error) =>
			{
				if(error != null)
				{
					Log("shareLink <color=red>failed</color> "+error);
				}
				else
				{
					// The callback forwards a channel only when the result names a non-empty one.
					if(parameters != null && parameters.ContainsKey(sharedChannelKey))
					{
						string sharedChannel = parameters[sharedChannelKey] as string;
						if(onSelected != null && !string.IsNullOrEmpty(sharedChannel))
							onSelected(sharedChannel);
					}
				}
			});
		}
		catch(System.Exception)
		{
		}
	}

	#endregion
}

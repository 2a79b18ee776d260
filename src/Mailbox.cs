using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin;
using Wellezo.Core.Platform;

public class Mailbox : SVTouchBehavior
{
	private enum MailboxAnimationState
	{
		ABSENT,
		ARRIVING,
		ALERTING,
		IDLE,
		LEAVING
	}

	private GameObject _hudCard = null;
	private bool _giftsAvailable = false;
	private bool _canSendGifts = false;

	public AttachAndAnimate AnimationSpawner;
	private AnimationPlayer _animationPlayer;

	private DateTime nextUpdateGifts = DateTime.Now;

	public AnimationClip GotMailAggressiveClip;
	public AnimationClip GotMailClip;
	public AnimationClip OpenLidClip;
	public AnimationClip CloseLidClip;
	public AnimationClip IdleClip;
	
	public WaypointPathControllerTrigger LeavePath;
	public WaypointPathControllerTrigger EnterPath;
	
	public Transform DefaultPlacement;
	
	private bool _hasArrived = false;
	
	public GameObject readyEffect;	

	private MailboxAnimationState _currentState = MailboxAnimationState.ABSENT;
	private bool _hasBeenAlerting = false;
	
	// =========================================================================
	private void Awake()
	{
		// initial operations to create animations, etc
		if (!SVGameManager.VisitMode)
		{
			SVGameNotifications.FriendGiftAccepted += this.UpdateGifts;
			
			SVGameManager.VisitModeChanging += this.OnVisitModeChanging;
		}	

		_giftsAvailable = true;
		
		SetState( false );
		
		nextUpdateGifts = SVDateTime.Now.AddSeconds(3);
		
		AnimationSpawner.OnAttach+=InitializeTriggers;
	}
	
	// =========================================================================
	private void OnDestroy()
	{
		if (!SVGameManager.VisitMode)
		{
			SVGameNotifications.FriendGiftAccepted -= this.UpdateGifts;
			
			SVGameManager.VisitModeChanging -= this.OnVisitModeChanging;
			
			SVDialog.DialogClosing -= OnDialogClose;
		}
		
		AnimationSpawner.OnAttach-=InitializeTriggers;	
		
		LeavePath.OnPathingComplete-=this.OnSendComplete;
		EnterPath.OnPathingComplete-=this.OnArriveComplete;
	}
	
	private void OnVisitModeChanging( bool visit )
	{
		if (visit)
		{
			if (_hudCard != null)
			{
				_hudCard.SetActive(false);
			}
		}
		else
		{
			if (_hudCard != null)
			{
				_hudCard.SetActive(true);
			}
		}
	}

	private void Update()
	{
		if (!SVGameManager.VisitMode && SVDateTime.Now >= nextUpdateGifts)
		{
			this.nextUpdateGifts = SVDateTime.Now.AddSeconds(3);
			UpdateGifts();
		}
	}
	
	// =========================================================================
	public override bool OnTouch( SVGestureEvent gesture )
	{
		if (gesture is SVTapEvent)
		{
			StatManager.Instance.TrackCount( "game_actions", "gifting", "mailbox", "click_open", _giftsAvailable ? "friendpic_displayed" : "empty", string.Empty, 1 );
			
			if ( !SocialManager.FastConnectivityCheck() && !SpeedSeedIntroDialog.IsEligible() )
			{
				// no internet connection
				ToasterHelper.ShowMDSToaster(5.0f);
			}
			else
			{
				PopUI();
			}
			
			return true;
		}
		
		return false;
	}
	
	// =========================================================================
	
	private void UpdateGifts()
	{
		bool tempGifts = false;

		if (SocialGiftManager.ShouldReplaceFacebookGifting)
		{
			if (SocialGiftManager.Instance != null)
			{
				// we'll also check if to see if there are gifts to accept here as there are no other 'pre-anounced' requests
				int gifts = SocialGiftManager.Instance.GetEntityCountForDestination(SocialGiftManager.DestinationType.SUNSHINE, false) + SocialGiftManager.Instance.GetEntityCountForDestination(SocialGiftManager.DestinationType.SUNSHINE, true);
				
				tempGifts = (gifts > 0);
			}			
		}
		else
		{
			if (FacebookGiftingManager.Instance != null)
			{
				tempGifts = FacebookGiftingManager.Instance.AnyGiftsToAccept() || FacebookGiftingManager.Instance.AnyGiftRequests();
			}
		}
		
		bool speedseedGifts = SpeedSeedIntroDialog.IsEligible();
		
		tempGifts = tempGifts && SocialManager.FastConnectivityCheck();
		
		UpdateCanSend();
		
		SetState( speedseedGifts || tempGifts );
	}
	
	
	private void UpdateCanSend()
	{
		this._canSendGifts = true;

		if (SocialGiftManager.ShouldReplaceFacebookGifting)
		{
			if (!HasFriendAvailable())
			{
				this._canSendGifts = false;
			}
		}
		else
		{
			// make sure we didn't already send 50 sunshine requests/50 to gifts to other
			int requestedFriendCount = SocialManager.Instance.GetRequestedFriendCount(SVTime.DayStartSeconds(), SVTime.DayEndSeconds(), SocialManager.RequestType.RequestSpeedSeed);
			int giftedFriendCount = SocialManager.Instance.GetRequestedFriendCount(SVTime.DayStartSeconds(), SVTime.DayEndSeconds(), SocialManager.RequestType.SendSpeedSeed);

			if (giftedFriendCount >= 50 && requestedFriendCount >= 50)
			{
				this._canSendGifts = false;
				return;
			}

			// make sure there is potentially a friend that we can gift to
			List<Friend> players = new List<Friend>(SocialManager.Instance.AppUserFriends.Values);

			int available_friends_requestable = 0;
			int available_friends_giftable = 0;
			
			foreach (Friend p in players)
				{
					if (p.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
					{
						continue;
					}

					if (p.SnId == WellezoConvert.ToStringInvariant(1))
					{
						if (SocialManager.Instance.IsFriendRequestOutdated(p.ZID, SocialManager.RequestType.RequestSpeedSeed))
						{
							available_friends_requestable++;
						}

						if (SocialManager.Instance.IsFriendRequestOutdated(p.ZID, SocialManager.RequestType.SendSpeedSeed))
						{
							available_friends_giftable++;
						}
					}			
				}
			if (available_friends_giftable == 0 && available_friends_requestable == 0)
			{
				this._canSendGifts = false;
				return;
			}
		}
	}

	private bool HasFriendAvailable()
	{
		List<Friend> friends = GraphManager.Instance.GetFriendsAsFriends();

        if (friends != null && friends.Count > 0)
        {
        	long now = SocialGiftManager.FeatureTime;
        	
        	foreach (Friend f in friends)
			{
				if (f.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID) || f.PlayerID == null)
					continue;
				
				if (!CanSendToPID(f.PlayerID, now))
					continue;

				if (f != null)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	private bool CanSendToPID(string pid, long now = -1)
	{
		if (now < 0)
			now = SocialGiftManager.FeatureTime;
		return (SocialGiftManager.Instance.CanSendSocialEntityToPlayer(SocialGiftManager.DestinationType.SUNSHINE, SocialGiftManager.RequestType.SendGift, pid, now) ||
				SocialGiftManager.Instance.CanSendSocialEntityToPlayer(SocialGiftManager.DestinationType.SUNSHINE, SocialGiftManager.RequestType.RequestGift, pid, now));
	}
	// =========================================================================
	
	private void SetState( bool giftsAvailable )
	{
		if ( _giftsAvailable != giftsAvailable )
		{
			_giftsAvailable = giftsAvailable;
		}

		UpdateAnimationState();
			
		if ( _giftsAvailable && _hudCard != null )
		{
			List<Friend> friendsForGifts = new List<Friend>();
			
			if (SocialGiftManager.ShouldReplaceFacebookGifting)
			{
				var gifts = SocialGiftManager.Instance.GetEntitiesForDestination(SocialGiftManager.DestinationType.SUNSHINE, false);
				foreach (Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntitySocial s in gifts)
				{
					friendsForGifts.Add(SocialManager.Instance.GetFriendByPID(s.OwnerId));
				}
			
				gifts = SocialGiftManager.Instance.GetEntitiesForDestination(SocialGiftManager.DestinationType.SUNSHINE, true);
				foreach (Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntitySocial s in gifts)
				{
					friendsForGifts.Add(SocialManager.Instance.GetFriendByPID(s.OwnerId));
				}
			}
			else
			{
				var gifts = FacebookGiftingManager.Instance.GetGiftsToAccept();
				foreach (FacebookGiftingManager.Gift g in gifts)
				{
					friendsForGifts.Add(g.friend);
				}

				var giftRequests = FacebookGiftingManager.Instance.GetGiftRequests();
				foreach (FacebookGiftingManager.Gift g in giftRequests)
				{
					friendsForGifts.Add(g.friend);
				}
			}
			
			_hudCard.GetComponent<FriendGiftingHUDCard>().Setup(friendsForGifts, true);
		}
	}

	private void UpdateHUDCard(MailboxAnimationState lastState)
	{
		if (lastState != _currentState)
		{
			if(_currentState == MailboxAnimationState.ALERTING)
			{
				_hudCard = FriendGiftingHUDCard.CreateInstance();
				_hudCard.GetComponent<SVUIFollowTarget>().Target = this.gameObject.transform;

				UIButtonMessage buttonMessage = _hudCard.AddComponent<UIButtonMessage>();
				
				buttonMessage.target = this.gameObject;
				buttonMessage.functionName = "PopUI";
			}
			else if(_hudCard != null)
			{
				_hudCard.SetActive(false);
				GameObject.Destroy(_hudCard);
				_hudCard = null;
			}
		}
	}
	
	private void CameraPanPopUI()
	{
		#if UNITY_EDITOR
		{
			Debug.LogError("Input Mailbox was touched");
		}
		#endif
		
		float a = 310;
		float b = 175;
		
		var location = new Vector3(a+b, 0, -a+b);
		
		var distance = SVRtsCameraController.GetNonNormalizedDistance(0f);
		SVRtsCameraController.FocusCameraAt(this.gameObject.transform.position + location,
						distance,
						PopUI);
	}
	
	private void PopUI()
	{
		if ( SpeedSeedIntroDialog.IsEligible() )
		{
			SpeedSeedIntroDialog ssDialog = SVUIManager.Instance.OpenCustomDialog<SpeedSeedIntroDialog>();
			if (ssDialog != null)
			{
				ssDialog.dooberSpawnPoint = this.transform.position;
			}
		}
		else if (!PlayerPurchaseTracker.IsMarkedAsCheater())
		{
			if (SocialGiftManager.ShouldReplaceFacebookGifting)
			{
				if (!GraphManager.ShouldUseGraphService() && !SocialManager.IsFacebookAuthenticated)
				{
					FriendsConnectDialog dialog = DialogManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
					
					if (dialog != null)
					{
						dialog.onlyFacebook = WellezoMiSocial.AnyFriendChannels();

						dialog.OnClose = (bool connectButtonClicked, bool incentivizedConnect) =>
						{
							if (connectButtonClicked)
							{
								SocialManager.Instance.OnSocialConnect = this.PopUI;
							}
						};
					}
				}
				else
				{
				    var social = SVUIManager.Instance.OpenCustomDialog<SocialCenterDialog>();
				    social.Initialize(null, new object[] {"sunshine"});
				}
			}
			else
			{
				CommunityDialog cForm = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
				FacebookGiftingManager instance = FacebookGiftingManager.Instance;
				
				if (instance != null)
				{
					if (instance.AnyGiftRequests())
					{
						cForm.SetDefaultTab(cForm.GiftingRequestTab);
					}
					else if (instance.AnyGiftsToAccept())
					{
						cForm.SetDefaultTab(cForm.GiftingReceiveTab);
					}
					else
					{
						cForm.SetDefaultTab(cForm.GiftingSendTab);
					}
				}
			}

			SVDialog.DialogClosing+=OnDialogClose;
		}
	}
	
	private void OnDialogClose(GameObject target, bool slide)
	{
	    EventComponent eComponent = GetComponent<EventComponent>();
	    
	    if(eComponent != null)
	    {
	      //second is the duration of the animation to be supplied to the mailbox, just opening it.
		  FVAnimationEvent evt = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2);
		  eComponent.FireEvent(evt);
	    }
		
		SVDialog.DialogClosing-=OnDialogClose;
	}

	private IEnumerator ResetCamera()
	{
		yield return new WaitForSeconds(0.75f);
		
		SVRtsCameraController wellezoCamera = Camera.main.GetComponent<SVRtsCameraController>();
		wellezoCamera.RestorePreFocus();
	}

	private MailboxAnimationState GetNextState()
	{
		MailboxAnimationState next_state = _currentState;

		switch (_currentState)
		{
			case MailboxAnimationState.ABSENT:
				if (_giftsAvailable || _canSendGifts)
				{
					next_state = MailboxAnimationState.ARRIVING;
				}
				break;

			case MailboxAnimationState.ARRIVING:
				if (_hasArrived)
				{
					if (_giftsAvailable)
					{
						next_state = MailboxAnimationState.ALERTING;
					}
					else if (_canSendGifts)
					{
						next_state = MailboxAnimationState.IDLE;
					}
					else if (!_giftsAvailable && !_canSendGifts)
					{
						next_state = MailboxAnimationState.LEAVING;
					}
				}
				break;

			case MailboxAnimationState.ALERTING:
				if (!_giftsAvailable)
				{
					if (_canSendGifts)
					{
						next_state = MailboxAnimationState.IDLE;
					}
					else
					{
						next_state = MailboxAnimationState.LEAVING;
					}
				}
				else if (!_hasArrived)
				{
					next_state = MailboxAnimationState.ARRIVING;
				}
				break;

			case MailboxAnimationState.IDLE:
				if (_giftsAvailable)
				{
					next_state = MailboxAnimationState.ALERTING;
				}
				else if (!_canSendGifts)
				{
					next_state = MailboxAnimationState.LEAVING;
				}
				else if (!_hasArrived)
				{
					next_state = MailboxAnimationState.ARRIVING;
				}
				break;
			case MailboxAnimationState.LEAVING:
				// We are done when the pathing is done.
				if (!LeavePath.IsPathing())
				{
					if (_giftsAvailable || _canSendGifts)
					{
						next_state = MailboxAnimationState.ARRIVING;
					}
					else
					{
						next_state = MailboxAnimationState.ABSENT;
					}
				}

				break;
		}

		return next_state;
	}

	private void UpdateAnimationState()
	{
		MailboxAnimationState next_state = GetNextState();

		MailboxAnimationState last_state = _currentState;

		if (_currentState != next_state || _currentState == MailboxAnimationState.ALERTING)
		{
			_currentState = next_state;
			UpdateAnimations(last_state);

			UpdateHUDCard(last_state);

			_hasBeenAlerting = (_currentState == MailboxAnimationState.ALERTING);
		}
	}
	
	private void UpdateAnimations(MailboxAnimationState lastState)
	{
		if (_animationPlayer == null)
		{
			return;
		}

		switch (_currentState)
		{
			case MailboxAnimationState.ABSENT:
				if (this.AnimationSpawner.gameObject.activeSelf)
				{
					this.AnimationSpawner.gameObject.SetActive(false);
				}
				break;
			case MailboxAnimationState.ARRIVING:
				TryPlayArriveAnimation();
				break;
			case MailboxAnimationState.ALERTING:
				PlayGotMail();
				break;
			case MailboxAnimationState.IDLE:
				PlayIdle();
				break;
			case MailboxAnimationState.LEAVING:
				if (_hasArrived)
				{
					PlayCollectMail();
				}
				else
				{
					// if the mailbox never touched the map then we need to remove
					// it before it gets removed.
					TryPlaySendAnimation();
				}
				break;
		}

		if (lastState != _currentState && lastState == MailboxAnimationState.ALERTING)
		{
			if (readyEffect != null && readyEffect.activeSelf)
			{
				readyEffect.SetActive(false);
			}
		}
	}

	private void InitializeTriggers(GameObject obj)
	{
		if (obj!=null)
		{
			this._animationPlayer = obj.GetComponent<AnimationPlayer>();
			
			if (this._animationPlayer!=null)
			{
				this.LeavePath.Setup(obj,this.OnSendComplete);
				this.EnterPath.Setup(obj,this.OnArriveComplete);
				
				UpdateAnimationState();
				if (_giftsAvailable)
				{
					PlayGotMail();
				}
				else
				{
					TryPlaySendAnimation();
					LeavePath.EndPathing();
				}
			}
		}
	}

	private void TryPlaySendAnimation()
	{
	    if (_animationPlayer != null && !LeavePath.IsPathing())
		{
			_hasArrived = false;
			if (EnterPath.IsPathing())
			{
				EnterPath.EndPathing();
			}
			this.AnimationSpawner.gameObject.SetActive(true);
			LeavePath.BeginPathing();
		}
	}
	
	private void OnSendComplete()
	{
		_hasArrived = false;
		this.AnimationSpawner.gameObject.SetActive(false);
		UpdateAnimationState();
	}

	private void TryPlayArriveAnimation()
	{
	    if (_animationPlayer != null && !EnterPath.IsPathing())
	    {
			if (LeavePath.IsPathing())
			{
				LeavePath.EndPathing();
			}
			this.AnimationSpawner.gameObject.SetActive(true);
	        EnterPath.BeginPathing();
	    }
	}
	
	private void OnArriveComplete()
	{
		_hasArrived = true;
		
		_animationPlayer.transform.position = DefaultPlacement.position;
		_animationPlayer.transform.rotation = DefaultPlacement.rotation;
		
		UpdateAnimationState();
	}

	private void PlayCollectMail()
	{
	    if (this._animationPlayer != null && _hasArrived)
		{
			_hasArrived = false;
		    PlayAnimation(CloseLidClip, new System.Action(TryPlaySendAnimation));
		}
	}

	private void PlayGotMail()
	{
	    if (this._animationPlayer != null && _hasArrived)
		{
			if (!_hasBeenAlerting)
			{
				PlayAnimation(OpenLidClip, GotMailClip);
			}
			else if (UnityEngine.Random.Range(0, 100) < 50)
			{
				PlayAnimation(GotMailAggressiveClip);
			}
			else
			{
				PlayAnimation(GotMailClip);
			}
		}

		if (readyEffect != null && !readyEffect.activeSelf)
		{
			readyEffect.SetActive(true);
		}
	}

	private void PlayIdle()
	{
	    if (this._animationPlayer != null && _hasArrived)
		{
	    PlayAnimation(IdleClip);
		}	
	}
	
	private void PlayAnimation(AnimationClip first, AnimationClip second = null)
	{
	    if (this._animationPlayer != null )
	    {
			if (first != null)
			{
				_animationPlayer.CrossFade(first.name, false, float.NegativeInfinity, 0.025f);
			}

			if (second != null)
			{
				_animationPlayer.CrossFadeQueued(second.name, float.NegativeInfinity, 0.025f);
			}
		  
	    }	  
	}

	private void PlayAnimation(AnimationClip first, System.Action callback)
	{
	    if (this._animationPlayer != null )
	    {
			if (first != null && callback!=null)
			{
				_animationPlayer.CrossFade(first.name, true, float.NegativeInfinity, 0.025f, callback);
			}
	    }	  
	}
}

/*
 * Shows one visiting knight inside the keep dialog. Start and Update read the hero stored by
 * Setup, so Setup runs first. Each frame, Update maps the hero's state to one of three display
 * groups and refreshes that group's timer, while a coroutine swaps in the owner's picture once it
 * loads. The buttons either move the camera to the hero or, for expired heroes, delete it, save,
 * and have the parent dialog rebuild its knight list.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CastleKeepKnightCard : MonoBehaviour {
    private CastleKeepDialog _dialog;

    public UILabel titleLabel;
    public GameObject friendIconContainer;
    public GameObject defaultFriendIconContainer;
    public GameObject[] buttons;
    
    // The button group
    public GameObject busyGroup;
    public UILabel busyTimerLabel;
    public UILabel busyInProgressLabel;
    public GameObject dormantGroup;
    public UILabel dormantTimerLabel;
    public GameObject expiredGroup;
    
    private HeroBehavior _hero;
    
    /// <summary>
    /// None is only the starting value. Update always maps the hero to one of the other three
    /// states, so the first Update always calls SetState.
    /// </summary>
    private enum State
    {
        None,
        Dormant,
        Busy,
        Expired,
    }
    private State _currentState;

    private HeroManager _heroManager;

    public void Setup(HeroBehavior heroBehavior, CastleKeepDialog parentDialog, GameObject scrollHitZone)
    {
        _dialog = parentDialog;
        _hero = heroBehavior;

        if(_hero.IsFreeKnight)
        {
            titleLabel.text = ZLoc.T("Dialogs", "Knights_FreeKnightName");
        }
        else
        {
            // Other knights are titled with the owner's name, or with the unknown-knight text when
            // PlayerName is null.
            titleLabel.text = ZLoc.T2("Dialogs", "Knights_UsersKnight", new object[] { "user", ZLoc.TN(heroBehavior.PlayerName ?? ZLoc.T("Dialogs", "Knights_UnknownKnight"), "common") });
        }
        if(scrollHitZone != null)
        {
            // Press and drag events on each button are forwarded to the scroll hit zone, so
            // dragging on a button still scrolls the list.
            foreach(GameObject button in buttons)
            {
                UIForwardEvents scrollEvent = button.AddComponent<UIForwardEvents>();
                scrollEvent.onPress = true;
                scrollEvent.onDrag = true;
                scrollEvent.target = scrollHitZone.gameObject;
            }
        }
    }
    
    
    private void Awake()
    {
        _heroManager = HeroManager.Instance;
    }
    
    private void Start()
    {
        // And the friend's picture
        if(_hero.PlayerPic != null)
        {
            StartCoroutine(setOwnerPic(_hero.PlayerPic));
        }

        // The placeholder icon shows until setOwnerPic loads a picture and hides it.
        if (defaultFriendIconContainer != null)
        {
            defaultFriendIconContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Set only after this card increments the picture cache's texture count, so OnDestroy
    /// decrements it only for cards that took a reference.
    /// </summary>
    private bool cleanUpSocialPicRef;
    private void OnDestroy()
    {
        if(cleanUpSocialPicRef)
        {
            SVSocialPictureCache.Handle.TextureRefCount--;
        }
    }

    private void Update()
    {
        if(_hero == null)
        {
            return;
        }
        
        // Update the text display
        State actualState = State.None;
        // EXPIRED and SAD both show the expired group, and every other hero state shows the
        // dormant group.
        switch(_hero.CurrentState)
        {
            case HeroState.BUSY:
            actualState = State.Busy;
            break;
            case HeroState.EXPIRED:
            actualState = State.Expired;
            break;
            case HeroState.SAD:
            actualState = State.Expired;
            break;
            default:
            {
                actualState = State.Dormant;
            }
            break;
        }
        
        if(_currentState != actualState)
        {
            SetState(actualState);
        }
        
        switch(_currentState)
        {
            case State.Busy:
            {
                RuinBehavior ruin = _heroManager.GetRuin(_hero.LocationId);
                if(ruin != null)
                {
                    // A busy hero whose ruin timer has reached 0 shows the returned text instead
                    // of a countdown. If the ruin is not found, the labels stay unchanged.
                    bool inProgress = ruin.SecondsRemainingForExploration > 0;
                    if(busyInProgressLabel != null)
                    {
                        busyInProgressLabel.gameObject.SetActive(inProgress);
                    }
                    if(inProgress)
                    {
                        busyTimerLabel.text = ruin.GetTimeRemainingString();
                    }
                    else
                    {
                        busyTimerLabel.text = ZLoc.T("Dialogs", "CastleKeepCard_Returned");
                    }
                }
            }
            break;
            case State.Dormant:
            {
                // Counts down the seconds until expiry, truncated to int.
                dormantTimerLabel.text = SVTime.SecondsAsFormattedString((int)SVTime.SecondsUntil(_hero.ExpirationTime));
            }
            break;
        }
    }
    
    /// <summary>
    /// Shows only the group that matches the state; None would hide all three.
    /// </summary>
    private void SetState(State state)
    {
        _currentState = state;
        busyGroup.SetActive(state == State.Busy);
        dormantGroup.SetActive(state == State.Dormant);
        expiredGroup.SetActive(state == State.Expired);
    }
    
    private IEnumerator setOwnerPic(string playerPicUrl)
    {
        if(string.IsNullOrEmpty(playerPicUrl))
        {
            yield break;
        }
        
        var imageHandle = SVSocialPictureCache.Handle.GetHandle(playerPicUrl);
        if(imageHandle == null)
        {
            yield break;
        }
        
        bool loadDone = false;
        imageHandle.LoadTexture(() => { loadDone = true; });
        
        // Polls once per frame until the cache's load callback sets loadDone.
        while(!loadDone)
        {
            yield return null;
        }
        
        if(imageHandle.Texture == null)
        {
            yield break;
        }

        // Depth int.MaxValue puts the picture above the container's other widgets; it is scaled to
        // 75 by 75.
        UITexture ut = NGUITools.AddWidget<UITexture>(friendIconContainer,int.MaxValue);
        ut.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        ut.material.mainTexture = imageHandle.Texture;
        ut.transform.localScale = new Vector3(75, 75, 1);
        SVSocialPictureCache.Handle.TextureRefCount++;
        cleanUpSocialPicRef = true;
        if (defaultFriendIconContainer != null)
        {
            defaultFriendIconContainer.SetActive(false);
        }
    }
    
    private void OnGoToHeroClick()
    {
        SVUIManager.Instance.CloseDialog(_dialog.gameObject);
        
        SVRtsCameraController camera = Camera.main.GetComponent<SVRtsCameraController>();
        if(camera != null)
        {
            Vector3 pos = _hero.transform.position;
            // See if the hero is exploring. If so, get the ruin destination
            if(_hero.IsExploring)
            {
                // Exploring heroes are framed at their ruin when it is found, otherwise at their
                // own position.
                RuinBehavior desiredRuin = _heroManager.GetRuin(_hero.LocationId);
                if(desiredRuin != null)
                {
                    pos = desiredRuin.transform.position;
                }
            }
            
            camera.FocusAtLocation(pos);
        }
    }

    /// <summary>
    /// Destroys the hero, requests a save, then has the dialog rebuild its knight cards.
    /// </summary>
    private void OnClearExpiredClick()
    {
        _heroManager.DestroyHero(_hero.UniqueId);
        SVGameManager.RequestSaveUserBlob();
        _dialog.ShowAllianceContents();
    }
}

/*
 * Shows a HUD card that cycles through a list of friends, flipping the profile picture to each
 * friend in turn with a horizontal squash-and-expand tween. CreateInstance builds either an
 * alternative prefab chosen by a setting or the default card. Start records the picture's starting
 * scale, adjusts widget depths and starts the CycleFaces coroutine, unless the game is in visit
 * mode. Setup supplies a deduplicated friend list, and the running coroutine picks it up on its
 * next pass. Clicks are forwarded to the OnClickDelegates list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FriendGiftingHUDCard : MonoBehaviour
{
    /// <summary>
    /// Incremented at the end of Start and decremented in OnDestroy. A card hidden in visit mode
    /// still increments it, because the increment runs after SetActive(false).
    /// </summary>
    public static int InstanceCount = 0;
    
    public MaskedProfilePicture ProfilePicture;
    public GameObject _visualsAnchor;
    public List<EventDelegate> OnClickDelegates = new List<EventDelegate>();
    
    private List<Friend> _friends;
    /// <summary>
    /// Captured in Start before any tween runs. CycleFaces treats these as the full-size target and
    /// snaps back to them after every flip.
    /// </summary>
    private float InitPicXScale;
    private float InitPicYScale;
    /// <summary>
    /// When true and SpeedSeedIntroDialog reports eligibility, the coroutine shows a fixed default
    /// picture instead of the friends.
    /// </summary>
    private bool _allowMarie = true;
    
    /// <summary>
    /// Falls back to the default prefab in several cases: when the setting evaluates false, when
    /// the prefab name is null or empty, when the load returns null, or when instantiation returns
    /// null.
    /// </summary>
    public static GameObject CreateInstance()
    {
        // First check if we should show the alt card.
        if (((ProtoExpression)PelneVexDatabase.GetSetting("ShowAltPlayerCard")).EvaluateOrDefault(false))
        {
            // Get the prefab resource name from the gameparams and check if there is a valid value.
            string prefabResourceName = (string)PelneVexDatabase.GetSetting("PlayerCard_Prefab");
            if (prefabResourceName != null && prefabResourceName.Length > 0)
            {
                // Load the prefab from the gameparams.
                GameObject altPlayerCardPrefab = SVAssetManager.Load<GameObject>(prefabResourceName);
                if (altPlayerCardPrefab != null)
                {
                    GameObject card = UnityEngine.Object.Instantiate(altPlayerCardPrefab) as GameObject;
                    if (card != null)
                    {
                        return card;
                    }
                }
            }
        }

        // Load up the default player card.
        return UnityEngine.Object.Instantiate(SVAssetManager.Load<GameObject>("UI-Prefabs-F2M/HUD/FriendGiftingHUDCard")) as GameObject;
    }
    
    private void Start()
    {
        // These must be read before CycleFaces starts, because the coroutine sets the picture's
        // scale from them straight away.
        InitPicXScale = ProfilePicture.gameObject.transform.localScale.x;
        InitPicYScale = ProfilePicture.gameObject.transform.localScale.y;
        
        SVUIFollowTarget followScript = GetComponent<SVUIFollowTarget>();

        if (followScript != null)
        {
            followScript.UIOffsetY = 18f;
            followScript.DepthSort = true;
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
            foreach (UIWidget widget in widgets)
            {
                // Includes inactive children. The follow target's z is subtracted from each depth,
                // so a widget at depth 10 whose target sits at z 3 ends at depth 7.
                widget.depth = widget.depth - (int)followScript.Target.position.z;
            }
        }

        // In visit mode the card is hidden and no cycling coroutine runs.
        if (SVGameManager.VisitMode)
        {
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(CycleFaces());
        }

        ++InstanceCount;
    }

    private void InsertAltSprite(GameObject defaultSprite, GameObject altPrefab)
    {
        if(defaultSprite == null)
            return;

        if (altPrefab != null)
        {
            // Put the sprite sphere in the same place as the default sprite.
            GameObject ringObject = NGUITools.AddChild(defaultSprite.transform.parent.gameObject, altPrefab);
            if(ringObject != null)
            {
                ringObject.transform.localPosition = defaultSprite.transform.localPosition;
                ringObject.transform.localScale = defaultSprite.transform.localScale;
                ringObject.SetActive(true);
            }
        }
        else
        {
            // Just activate the default sprite because we didn't have an alt prefab.
            defaultSprite.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        --InstanceCount;
    }
    
    public void Setup(List<Friend> friends, bool allowMarie = true)
    {
        _allowMarie = allowMarie;
        // Duplicates are removed using Friend's equality. A null list is stored as null, and the
        // coroutine keeps polling every 2 seconds until it gets a list.
        if (friends != null)
        {
            friends = friends.Distinct().ToList();
        }

        // The index inside the coroutine is not reset here. If the new list is shorter, the next
        // advance wraps the index to 0.
        _friends = friends;
    }

    public void onClicked()
    {
        if (EventDelegate.IsValid(OnClickDelegates))
        {
            EventDelegate.Execute(OnClickDelegates);
        }
    }

    /// <summary>
    /// Each pass of the loop does one of the following. With no list it waits 2 seconds. When the
    /// player is eligible it shows the fixed picture each frame. With an empty list it clears the
    /// picture each frame. Otherwise it advances to the next friend and flips the picture if the
    /// friend changed, then holds for 2 seconds.
    /// </summary>
    private IEnumerator CycleFaces()
    {
        if (null != _visualsAnchor)
        {
            _visualsAnchor.SetActive(false);
        }
        ProfilePicture.transform.localScale = new Vector3(InitPicXScale, InitPicYScale, 1);
        Friend currentFriend = null;
        var currentIndex = -1;
        while(true)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // the coroutine ends after the card is destroyed. The check is repeated after every
            // wait.
            if (this == null)
            {
                yield break;
            }
            
            if (_friends == null)
            {
                yield return new WaitForSeconds(2f);
                continue;
            }
            
            // Eligibility is checked on every pass, so a change in it switches between the fixed
            // picture and cycling without a restart.
            bool isEligible = _allowMarie && SpeedSeedIntroDialog.IsEligible();
            
            if (isEligible)
            {
                if (null != _visualsAnchor)
                {
                    _visualsAnchor.SetActive(!FTUEManager.IsFTUEActive());
                }
                ProfilePicture.ShowDefault("marie-profilepic-001");
                yield return null;
                continue;
            }

            // Yields one frame at a time until the list gains entries or is replaced by null.
            while(_friends != null && _friends.Count == 0)
            {
                if (this == null)
                {
                    yield break;
                }
                
                ProfilePicture.ShowDefault(null);
                yield return null;
            }

            // If the list became null while the coroutine was waiting, control returns to the top
            // of the loop, which then waits 2 seconds.
            if (_friends == null)
            {
                continue;
            }

            if (null != _visualsAnchor)
            {
                _visualsAnchor.SetActive(true);
            }
            
            // Example: with 3 friends the index goes -1, 0, 1, 2 and then wraps to 0.
            ++currentIndex;
            if (currentIndex >= _friends.Count)
            {
                currentIndex = 0;
            }
            var friend = _friends[currentIndex];
            // With a single friend, every pass after the first finds the same friend. No flip
            // happens, only the 2-second hold.
            if (friend != currentFriend)
            {
                if (this == null)
                {
                    yield break;
                }
                
                currentFriend = friend;
                // A null entry skips the load and the squash, and goes straight to expanding from
                // the squashed width.
                if (currentFriend != null)
                {
                    ProfilePicture.StartLoadPicture(friend.Picture, friend.IsUsingCustomAvatar());
                    ProfilePicture.ShowDefault(friend.GetMappedDefaultPictureIcon());
                    
                    //If the avatar has no cutout, we want to show the player icon frame but not the friend's flag.
                    if(friend.IsUsingCustomAvatar())
                    {
                        ProfilePicture.SetBackgroundSprite("avatar_bg_01");
                    }
                    else
                    {
                        ProfilePicture.SetBackgroundSprite(null);
                    }
                    
                    ProfilePicture.transform.localScale = new Vector3(InitPicXScale, InitPicYScale, 1);
                    ProfilePicture.transform.localPosition = Vector3.zero;
                    // Squashes the x scale to .01 over 0.25 seconds. The wait of .26 seconds lets
                    // the tween finish before the next step.
                    ZTween.ScaleTo(ProfilePicture.gameObject, new Vector3(.01f, InitPicYScale, 1f), 0.25f);
                    yield return new WaitForSeconds(.26f);
                    if (this == null)
                    {
                        yield break;
                    }
                }
                currentFriend = friend;

                // Snaps to the squashed width, then expands back to full width over 0.25 seconds
                // to complete the flip.
                ProfilePicture.transform.localScale = new Vector3(.01f, InitPicYScale, 1);
                ProfilePicture.transform.localPosition = Vector3.zero;
                ZTween.ScaleTo(ProfilePicture.gameObject, new Vector3(InitPicXScale, InitPicYScale, 1f), 0.25f);
                yield return new WaitForSeconds(.26f);
                if (this == null)
                {
                    yield break;
                }
                
                // Forces the exact rest scale and position after the tween.
                ProfilePicture.transform.localScale = new Vector3(InitPicXScale, InitPicYScale, 1);
                ProfilePicture.transform.localPosition = Vector3.zero;
            }

            if (_visualsAnchor != null)
            {
                // The visuals stay hidden while the first-time user experience is active.
                _visualsAnchor.SetActive(!FTUEManager.IsFTUEActive());
            }
            yield return new WaitForSeconds(2f);
            if (this == null)
            {
                yield break;
            }
        }
    }
}

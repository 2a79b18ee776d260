/*
 * Shows the player's pending friend gifts as a scrollable grid of cells and lets the player accept
 * them one at a time or all at once. Start fetches the gift list and subscribes to friend-data
 * updates. Once friends are available, SetupFriends rebuilds the grid with one cell per gift in
 * the same order, so _gifts and _friendCells are paired by index everywhere. Accepting pays out
 * either a loot-table roll (thanks gifts) or speed seeds bounded by the inventory cap, then
 * reports the gifts to the gifting manager. When nothing acceptable is left, CloseAfterDelay arms
 * a timer that Update watches before switching the parent community dialog to its send tab.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ReceiveGiftsPanel : MonoBehaviour {
  public UIScrollView draggablePanel;
  public UIGrid itemGrid;
  public GameObject scrollHitZone;
  public Transform spinner;
  public GameObject CellPrefab;
  public UILabel TitleLabel;
  public UILabel SpecialDescriptionLabel;
  public UILabel CountLabel;
  public UIButton AcceptButton;
  public GameObjectSwitch IconSwitch;
  public const string WELCOME_GIFT_ICON_KEY = "WelcomeGift";
  public const string SPEED_SEED_ICON_KEY = "SpeedSeed";

  /// <summary>
  /// Set by SetupFriends; from then on Update re-enables the accept button every frame.
  /// </summary>
  private bool _friendsLoaded = false;
  /// <summary>
  /// _closing blocks taps and grid rebuilds once a close is scheduled. _closeStarted makes Update
  /// call TransitionDialog only once after _closeTime passes.
  /// </summary>
  private bool _closing = false;
  private bool _closeStarted = false;
  private float _closeTime;
  private float _closeDelaySeconds = 1.2f;

  /// <summary>
  /// Running speed-seed tally, read from the inventory in Start and raised by each single-cell
  /// accept. OnTapCell checks this tally against the cap, not the live inventory count.
  /// </summary>
  private int _speedseedcount = 0;
  
  private FacebookGiftingManager _giftingManager;
  private List<FacebookGiftingManager.Gift> _gifts; 
  private List<FriendCell> _friendCells;

  private void Start() {
    _giftingManager = FacebookGiftingManager.Instance;
    _gifts = _giftingManager.GetGiftsToAccept(true);
    // Stays disabled until SetupFriends has built the cells.
    AcceptButton.isEnabled = false;
    if (spinner != null) {
      spinner.GetComponent<FadeGroup>().Alpha = 1.0f;
    }

    // The handler is subscribed before the friend count is checked, so the grid is built now if
    // friends are already known, or later from the event. Either way a rebuild clears the old
    // cells first.
    TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
    if (SocialManager.Instance.SocialFriends.Count > 0) {
      SetupFriends(false);
    }


  
    
    var currencyInventory = SVPlayer.Instance.GetInventory("currency");
    _speedseedcount = currencyInventory.GetCount("speedseed");

    // The view is tracked with the number of pending send-gift alerts.
    var count = SVAlertManager.NumAlertsForCategory("sendGifts");
    StatManager.Instance.TrackSocialGifting("gift_accept", 
      "view",
      WellezoConvert.ToStringInvariant(count));  
  }

  private void Update() {
    if (spinner != null) {
      Vector3 euler = spinner.localEulerAngles;
      // 360 / 1.5 = 240 degrees per second, one full clockwise turn every 1.5 seconds; rotation
      // stops once SetupFriends nulls spinner.
      euler.z -= Time.deltaTime * 360 / 1.5f;
            spinner.localEulerAngles = euler;
    } 

    if (_friendsLoaded) {
      AcceptButton.isEnabled = true;
    }

    if (_closing && !_closeStarted && Time.time >= _closeTime) {
      TransitionDialog();
    }
  }

  private void TransitionDialog() {
    // Assumes this panel sits under a CommunityDialog; it switches to that dialog's send tab and
    // marks the close as done.
    CommunityDialog communityDialog = NGUITools.FindInParents<CommunityDialog>(gameObject);
    communityDialog.TransitionToGiftingTab(communityDialog.GiftingSendTab);
    _closeStarted = true;
  }

  private void OnDestroy() {
    TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
  }

  /// <summary>
  /// On error this dialog is closed and a generic error dialog is opened instead of building the
  /// grid.
  /// </summary>
  private void OnFriendsDataUpdated(bool error) {
    if (error) {
      SVUIManager.Instance.CloseDialog(gameObject, false);
      SVGenericDialog.Open(
        ZLoc.T("Dialogs", "Error"),
        ZLoc.T("App", "fb_friends_query_error"),
        ZLoc.T("Dialogs", "OK"), 
        null, 
        null
      );
    } else { 
      SetupFriends(false);
    }
  }

  /// <summary>
  /// Linear search by sender id; returns the first match or null.
  /// </summary>
  private FacebookGiftingManager.Gift FindGift(string fbid) {
    foreach (FacebookGiftingManager.Gift g in _gifts) {
      if (g.fromId == fbid) {
        return g;
      }
    }
    return null;
  }

  private FriendCell FindFriendCell(string fbid) {
    foreach (FriendCell f in _friendCells) {
      if (f.Friend.UserId == fbid) {
        return f;
      }
    }
    return null;
  }

  /// <summary>
  /// Rebuilds the whole grid from _gifts and sets the title, description, count text and button
  /// label. The bool parameter matches the event signature.
  /// </summary>
  private void SetupFriends(bool error) {
    if (error) {
      return;
    }
    TormeVexNotifications.FriendsDataUpdated -= SetupFriends;
    // Once a close is scheduled, rebuilding would reset accepted cells, so it is skipped.
    if (_closing) {
      return;
    }
    _friendsLoaded = true;
    if (spinner != null) {
      spinner.GetComponent<FadeGroup>().Alpha = 0.0f;
      spinner = null;
    }
    // Detaching makes childCount drop right away, so the loop ends even if destruction is
    // deferred.
    while (itemGrid.transform.childCount > 0) {
      Transform child = itemGrid.transform.GetChild(0);
      child.parent = null;
      NGUITools.Destroy(child.gameObject);
    }
    
    // Show special first-time gifts first.
    _gifts.Sort((FacebookGiftingManager.Gift a, FacebookGiftingManager.Gift b) => {
      // List.Sort is not stable, so gifts within the special and non-special groups may not keep
      // their original relative order.
      bool aIsSpecial = a.isSpecialFirstTime;
      bool bIsSpecial = b.isSpecialFirstTime;
      if (aIsSpecial && bIsSpecial) { 
        return 0;
      } else if (aIsSpecial) { 
        return -1; // a goes first 
      } else if (bIsSpecial) { 
        return 1; // b goes first 
      } else { 
        return 0;
      }
    });
    _friendCells = new List<FriendCell>(0);
    int welcomeCount = 0;
    int outdatedThanks = 0;
    int specialFirstTimeCount = 0;
    // Defaults to the first gift's farm name; the loop overwrites it with the last welcome gift's
    // sender, if there is one.
    string nameToShow = string.Empty;
    if (_gifts.Count > 0 && _gifts[0].friend != null) {
      nameToShow = _gifts[0].friend.FarmName;
    }
    int idx = 0;
    foreach (FacebookGiftingManager.Gift gift in _gifts) {
      // idx names each cell so grid order follows _gifts order.
      SetupGift(idx++, gift);
      if (gift.isSpecialFirstTime) {
        specialFirstTimeCount++;
      }
      if (gift.type == "welcome_gift") {
        ++welcomeCount;
        nameToShow = gift.friend.FarmName;
      }
      if (SocialManager.Instance.IsFriendRequestOutdated(gift.friend.ZID, SocialManager.RequestType.SendSpeedSeed)) {
        ++outdatedThanks;
      }
    }
    string stub = "FriendsAccept";
    // One sender is named in the text, so this counts the others: 3 gifts give 2, one gift gives 0
    // and an empty list gives -1. Both of the last two pick the singular text.
    int giftCount = _gifts.Count - 1;
    bool isWelcomeGift = welcomeCount > 0;
    // Welcome gifts take over the title and count. For example, 2 welcome gifts among 5 give a
    // giftCount of 1.
    if (isWelcomeGift) {  
      stub = "WelcomeWagonGiftAccept";
      giftCount = welcomeCount - 1;
    }
    IconSwitch.SetState(isWelcomeGift ? WELCOME_GIFT_ICON_KEY : SPEED_SEED_ICON_KEY);
    TitleLabel.text = ZLoc.T2("Dialogs", stub + "_title");
    if (SpecialDescriptionLabel != null) {
      if (specialFirstTimeCount > 0) {
        SpecialDescriptionLabel.gameObject.SetActive(true); 
        string firstFriendName = _gifts[0].friend.ContextSensitiveName;
        // Special gifts were sorted first, so _gifts[0] and _gifts[1] are special here. With 4
        // specials the count shown is 3, the ones after the named friend.
        if (specialFirstTimeCount > 2) {
          SpecialDescriptionLabel.text = ZLoc.T2("Dialogs", "FriendsAccept_3xDescMany",
            "friendName", firstFriendName,
            "count", (specialFirstTimeCount - 1));  
        } else if (specialFirstTimeCount > 1) {
          SpecialDescriptionLabel.text = ZLoc.T2("Dialogs", "FriendsAccept_3xDesc2",
            "friendName", firstFriendName, 
            "friendName2", _gifts[1].friend.ContextSensitiveName);
        } else {
          SpecialDescriptionLabel.text = ZLoc.T2("Dialogs", "FriendsAccept_3xDesc1",
            "friendName", firstFriendName); 
        }  
      } else {  
        SpecialDescriptionLabel.gameObject.SetActive(false);
      }
    }
    // The title was already set from the base stub; only the description key gets the _thank
    // suffix, and the button text is swapped.
    bool sendThanks = outdatedThanks > 0;
    if (sendThanks) {
      stub += "_thank";
    }
    if (giftCount < 1) {
      CountLabel.text = ZLoc.T2("Dialogs", stub + "_desc_singular", "friendName", nameToShow);
    } else {
      CountLabel.text = ZLoc.T2("Dialogs", stub + "_desc", "friendName", nameToShow, "count", giftCount);
    }
    // Repositions after all cells exist, then scrolls the panel back to its start.
    UIHelper.ForceRepositionGrid(gameObject, itemGrid);
    draggablePanel.ResetPosition();
    var acceptLabel = AcceptButton.GetComponentInChildren<UILabel>();
    string acceptButtonKey = "FriendsAccept_button";
    if (sendThanks) {
      acceptButtonKey = "FriendsAcceptAndThank_button";
    }
    if (acceptLabel != null) {
      acceptLabel.text = ZLoc.T2("Dialogs", acceptButtonKey);
    }
  }

  /// <summary>
  /// Creates one cell under the grid and routes its accept button to OnTapCell on this object
  /// through UIButtonMessage.
  /// </summary>
  private void SetupGift(int idx, FacebookGiftingManager.Gift gift) {
    GameObject cell = NGUITools.AddChild(itemGrid.gameObject, CellPrefab.gameObject);
    FriendCell friendCell = cell.GetComponent<FriendCell>();
    friendCell.SetupForwardEvents(scrollHitZone);
    UIButtonMessage buttonMessage = friendCell.AcceptButton.gameObject.AddComponent<UIButtonMessage>();
    buttonMessage.target = gameObject;
    buttonMessage.functionName = "OnTapCell";

    GameObjectSwitch giftIconSwitch = friendCell.AcceptButton.GetComponentInChildren<GameObjectSwitch>();
    if (giftIconSwitch != null) {
      giftIconSwitch.SetState(gift.type);
      if (giftIconSwitch.Background != null) {
        // The icon background is shown only for a welcome gift with a count above 1.
        giftIconSwitch.Background.SetActive(gift.type == "welcome_gift" && gift.count > 1);  
      }
    }

    friendCell.Setup(gift.friend, FriendCell.State.ACCEPT_GIFT, gift.count, usePurchase: true, isSpecialFirstTime: gift.isSpecialFirstTime);  
    friendCell.SetExpiry(gift.timestamp + FacebookGiftingManager.GiftExpirySeconds);
    cell.name = string.Format("{0:0000}", idx); // Cells are sorted by name.
    _friendCells.Add(friendCell);
  }

  /// <summary>
  /// Clears _closeStarted so Update fires TransitionDialog once Time.time reaches the new
  /// _closeTime.
  /// </summary>
  private void CloseAfterDelay(float delay) {
    _closing = true;
    _closeStarted = false;
    _closeTime = Time.time + delay;
  }

  /// <summary>
  /// Accept-all handler: processes every live, unexpired gift in list order, then reports the
  /// accepted ones in one call.
  /// </summary>
  private void OnClickAccept(GameObject target) {
    if (_closing) {
      return;
    }
    // Only accepting presently selected+displayed gifts is used.
    if (AnyAcceptableGiftsRemaining()) {
      int speedSeeds = 0;
      var acceptedGifts = new List<FacebookGiftingManager.Gift>(0);
      // Cells are built in gift order, so each gift is matched to its own cell by index.
      foreach (var gift in _gifts) {
        FriendCell friendCell = _friendCells[_gifts.IndexOf(gift)];
        // Skips expired gifts and cells whose accept button is inactive.
        if (friendCell == null || 
          gift.IsExpired(FacebookGiftingManager.GiftExpirySeconds) || 
          friendCell.AcceptButton.gameObject.activeSelf == false) {
            continue;
          }
        if (gift.type == "thanks_gift") {
          // A thanks gift rolls one entry from the loot table named by a game setting and pays it
          // out directly.
          string lootTableName = (string)PelneVexDatabase.GetSetting("hh_loot_table_setting");
          KeyValuePair<string, int> dropData = LootTableManager.Instance.RollSingleRandom(lootTableName);
          Dictionary<string, int> drops = new Dictionary<string, int>() {
              { dropData.Key, dropData.Value }
            };
          StatManager.Instance.SocialHelpThanksCollected(drops, friendCell.Friend);
          UIHelper.DooberReward(dropData.Key, dropData.Value, friendCell.ReceivedGroup.transform.position); 
        } else {
          var currency = SVPlayer.Instance.GetInventory("currency");
          if (currency.IsAtInventoryCap("speedseed") == true) { 
            SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>(); 
            // Hitting the cap stops the loop; gifts already processed this call are still sent to
            // AcceptGifts.
            if (acceptedGifts.Count == 0) {
              return;
            }
            break; 
          }
          // speedSeeds grows before the check, so a gift that would pass the cap is skipped but
          // stays in the total for later gifts. For example, with 90 owned and a max of 100, gifts
          // of 5 and 8 give 95, which passes, then 103, which is skipped.
          speedSeeds += gift.count;
          if ((currency.GetCount("speedseed") + speedSeeds) > currency.GetMaxValue("speedseed")) {
            continue;
          }
          UIHelper.DooberReward("speedseed", gift.count, friendCell.ReceivedGroup.transform.position);  
        }
        friendCell.Setup(gift.friend, FriendCell.State.ACCEPTED_GIFT, 0, usePurchase: true, isSpecialFirstTime: false);
        acceptedGifts.Add(gift);  
      }
      if (acceptedGifts.Count > 0) {
        _giftingManager.AcceptGifts(acceptedGifts, "click_accept_all");
      }
      // Runs whenever an acceptable gift existed at the start, even if the loop accepted none.
      SVGameNotifications.RaiseFriendGiftAccepted();
      CloseAfterDelay(_closeDelaySeconds);
    } else { 
        // Nothing left to accept, so the panel moves to the send tab at once.
        TransitionDialog(); 
    }
  }

  /// <summary>
  /// Pairs each cell with the gift at the same index; true as soon as one has an active button and
  /// an unexpired gift.
  /// </summary>
  private bool AnyAcceptableGiftsRemaining() {
    foreach(FriendCell friendCell in _friendCells) {
      FacebookGiftingManager.Gift gift = _gifts[_friendCells.IndexOf(friendCell)];
      if (gift == null || !friendCell.AcceptButton.gameObject.activeSelf || gift.IsExpired(FacebookGiftingManager.GiftExpirySeconds)) {
        continue;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Single-cell handler: finds the cell whose accept button was tapped and accepts only that gift.
  /// </summary>
  private void OnTapCell(GameObject target) {
    if (_closing) {
      return;
    }
    UIButton button = target.GetComponent<UIButton>();
    if (button != null) {
      foreach (var friendCell in _friendCells) {
        if (button == friendCell.AcceptButton) {
          FacebookGiftingManager.Gift gift = _gifts[_friendCells.IndexOf(friendCell)];
          if (gift == null || gift.IsExpired(FacebookGiftingManager.GiftExpirySeconds) || friendCell.AcceptButton.gameObject.activeSelf == false) {
            continue;
          }
          if (gift.type == "thanks_gift") {
            string lootTableName = (string)PelneVexDatabase.GetSetting("hh_loot_table_setting");
            KeyValuePair<string, int> dropData = LootTableManager.Instance.RollSingleRandom(lootTableName);
            Dictionary<string, int> drops = new Dictionary<string, int>() {
              { dropData.Key, dropData.Value }
            };
            // For thanks gifts the reward is rolled first and shown in a gift-box dialog.
            // Acceptance, the cell update and the close check wait for its callback.
            GenericCollectDialog dialog = SVUIManager.Instance.OpenCustomDialog<GenericCollectDialog>();
            dialog.Title.text = ZLoc.T("Dialogs", "RUX_prizebox_title");
            dialog.Rewards = drops;
            dialog.SetupGiftBox( () => {
              _giftingManager.AcceptGifts(new List<FacebookGiftingManager.Gift>(0) { gift }, "click_accept_one");
              SVGameNotifications.RaiseFriendGiftAccepted();
              friendCell.Setup(gift.friend, FriendCell.State.ACCEPTED_GIFT, 0, usePurchase: true, isSpecialFirstTime: false);
              StatManager.Instance.SocialHelpThanksCollected(drops, friendCell.Friend);
              if (AnyAcceptableGiftsRemaining() == false) {
                CloseAfterDelay(_closeDelaySeconds);
              }
            });
            break;
          } else {
            var currency = SVPlayer.Instance.GetInventory("currency");
            // Uses the _speedseedcount tally: with 95 counted, a max of 100 and a gift of 8, 103
            // exceeds the cap, so the cap dialog opens and nothing is accepted.
            if (currency.IsAtInventoryCap("speedseed") == true 
                || (_speedseedcount + gift.count) > currency.GetMaxValue("speedseed")) {
              SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>();
              return; 
            }
            _speedseedcount += gift.count;
            UIHelper.DooberReward("speedseed", gift.count, friendCell.ReceivedGroup.transform.position);
            friendCell.Setup(gift.friend, FriendCell.State.ACCEPTED_GIFT, 0, usePurchase: true, isSpecialFirstTime: false);
            _giftingManager.AcceptGifts(new List<FacebookGiftingManager.Gift>(0) { gift }, "click_accept_one");
            SVGameNotifications.RaiseFriendGiftAccepted();
            if (AnyAcceptableGiftsRemaining() == false) {
              CloseAfterDelay(_closeDelaySeconds);
            }
            break;
          }
        }
      }
    }
  }
}

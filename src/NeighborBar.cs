/*
 * Shows a scrollable strip of friend cells. Setup reparents the content and calls Repopulate,
 * which rebuilds the grid from the social manager's app friends, and every friends-data update
 * rebuilds it again. The static _IsOpen flag, read through IsOpen, reports whether a bar is
 * showing, and Close destroys the content and clears it. Update closes the bar while any dialog is
 * open or the device is offline, and any tap gesture closes it too. The opened and closed events
 * are raised from Start and OnDestroy, and the closed event is skipped during application quit.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class NeighborBar : MonoBehaviour, IGestureListener
{
	/// <summary>
	/// Cap on friend cells, replaced in Start by the runtime value MaxFriendsToDisplay when
	/// present. The invite cell does not count against it.
	/// </summary>
	private int kMaxFriendsToDisplay = 35;

	public GameObject FriendCellPrefab;
	public GameObject FriendInviteBubble;
	public GameObject ItemGrid;

	public static bool _IsOpen                 = false;
	private GameObject _content                = null;
	private ButtonOpenNeighborBar _neighborBarButton = null;
	private List<Friend> appFriends            = new List<Friend>(0);
	private List<string> _friendIds            = new List<string>(0);
	/// <summary>
	/// Time after which Update shows the invite bubble if no friends were added. Repopulate sets it
	/// to ten seconds after an empty rebuild.
	/// </summary>
	private float _showInviteBubble            = 0;
	/// <summary>
	/// Keeps the friend list from being requested from the network more than once per bar, however
	/// many empty rebuilds happen.
	/// </summary>
	private bool _recalledLoadFriends          = false;
	/// <summary>
	/// Set on application quit so that OnDestroy does not raise the closed event during shutdown.
	/// </summary>
	private bool quittingNow                   = false;

	public static event System.Action<NeighborBar> OnNeighborBarOpened;
	
	public static event System.Action<NeighborBar> OnNeighborBarClosed;
	
	// Use this for initialization
	void Start()
	{
		UIAnchor anchor = GetComponent<UIAnchor>();
		if (anchor != null)
			Destroy(anchor);
		
		// Each friends-data update triggers Repopulate, and the handler is removed again in
		// OnDestroy.
		TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;

		kMaxFriendsToDisplay = SVZRuntime.GetOrDefault<int>("MaxFriendsToDisplay", kMaxFriendsToDisplay);

		// _IsOpen is set here only when a listener is subscribed; Repopulate also sets it.
		if(OnNeighborBarOpened != null)
		{
			OnNeighborBarOpened(this);
			_IsOpen = true;
		}
	}
	
	void OnApplicationQuit()
	{
		quittingNow = true;
	}
	
	void OnDestroy()
	{
		if(!quittingNow && OnNeighborBarClosed != null)
		{
			OnNeighborBarClosed(this);
		}
		
		TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
	}
	
	void Update()
	{
		// close if any dialog is open or we are offline
		if(SVUIManager.Instance.AnyOpenDialogs() || !NetStatus.IsOnline())
		{
			Close();
		}

		// The bubble shows only when no friends were added and the window set by Repopulate has
		// passed. SetActive is called only when the state actually changes.
		bool showInviteFriendBubble = appFriends.Count == 0 && Time.time > _showInviteBubble;
		if (showInviteFriendBubble != FriendInviteBubble.activeSelf)
			FriendInviteBubble.SetActive(showInviteFriendBubble);
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		// Any tap closes the bar and is reported as handled. Other gestures return false so they
		// pass on.
		if (gesture is SVTapEvent)
		{
			Close();
			return true;
		}
		return false;
	}
	
	public void Close()
	{
		Destroy(_content);
		if(null != _neighborBarButton)
		{
			_neighborBarButton.SetupSpeedSeedVisitBar(false);
		}
		_IsOpen = false;
	}
	
	public void Setup(GameObject contentObject, Transform parent, ButtonOpenNeighborBar neighborBarButton)
	{
		_content = contentObject;
		_neighborBarButton = neighborBarButton;
				
		Transform t = _content.transform;
		// Local position and scale are saved and restored around the reparenting. Assigning
		// Transform.parent keeps world values, which would otherwise change the local ones under
		// the new parent.
		Vector3 lp = t.localPosition;
		Vector3 size = t.localScale;
		
		// Without a given parent, the content goes under the camera that renders its layer.
		t.parent = (parent != null) ? parent : NGUITools.FindCameraForLayer(_content.layer).transform;
		
		t.localPosition = lp;
		t.localScale = size;
		
		Repopulate();
	}
	
	public static int SortFriends(Friend a, Friend b)
	{
		// Needed only for the out parameter and never read.
		bool wasShown = false;
		
		// Sort friends with badge above ones without.
		bool aHasBadge = SocialHelpManager.Instance.ShouldShowBadgingForPlayer(a, out wasShown);
		bool bHasBadge = SocialHelpManager.Instance.ShouldShowBadgingForPlayer(b, out wasShown);
		// Badged friends come first, and ties go by level descending. For example, a at level 10
		// and b at level 20 gives 10, which places b before a.
		if (aHasBadge && !bHasBadge)
			return -1;
		else if (bHasBadge && !aHasBadge)
			return 1;
		
		// If both do or don't have badges, sort by level.	
		return b.Level - a.Level;
	}
	
	public void Repopulate()
	{
		// Each child is unparented before it is destroyed so that childCount drops at once. Unity
		// defers destruction to the end of the frame, so without this the loop would never end.
		while (ItemGrid.transform.childCount > 0)
		{
			Transform child = ItemGrid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
		
		appFriends.Clear();

		SocialManager socialManager = SocialManager.Instance;

		// Friends are taken in dictionary order until the cap is reached and only then sorted. The
		// sort therefore orders the kept friends; it does not choose the best ones.
		int count = kMaxFriendsToDisplay;
		_friendIds = new List<string>(0);

		if(socialManager.IsInviteEnabled() && !SVGameManager.VisitMode)
		{
			AddFriendCell(null);
		}

		Dictionary<string,Friend> friends = socialManager.AppUserFriends;
		if (!StatManager.Instance.SkipSessionStartStats) //make sure we set it after the last neighbor_bar load, but before this one
		{	
			// Counts every app friend, including those filtered out below.
			StatManager.Instance.TrackCount("game_stats", "num_friends", "session_start", "neighbor_bar","", friends.Count); //need to do this before the results get filtered
		}
		
		foreach(KeyValuePair<string, Friend> entry in friends)
		{
			Friend f = entry.Value;
			
			if(f.Name == null || f.Name.Trim() == string.Empty)
			{
                //Skip null name
				continue;
			}
			
			if(f.Level == 0)
			{
                //Skip friends with level == 0
				continue;
			}
			
			appFriends.Add(f);
			_friendIds.Add(f.PlayerID);

			// add the max allowed
			if(appFriends.Count >= count)
			{
				// bail
				break;
			}
		}
		
		FriendInviteBubble.SetActive(false);
		
		appFriends.Sort(SortFriends);
		
		if (appFriends.Count > 0)
		{
			foreach (Friend friend in appFriends)
				AddFriendCell(friend);
		}
		else
		{
			// With no friends, seven loading cells spin until ten seconds from now. Then each
			// hides itself and Update can show the invite bubble.
			_showInviteBubble = Time.time + 10;
			//add 7 loading cells while there are no friends
			for (int i = 0; i < 7; i++)
				AddLoadingCell(_showInviteBubble);
			
			if (!_recalledLoadFriends)
			{
				WellezoMiSocial.LoadFriends(ZDKSNID.Facebook);
				_recalledLoadFriends = true;
			}
		}

		UIGrid grid = ItemGrid.GetComponent<UIGrid>();
		if (grid != null)
			grid.Reposition();

		// Marked open after every rebuild, including rebuilds triggered by data updates.
		_IsOpen = true;
	}
	
	private void AddFriendCell(Friend afriend)
	{		
		GameObject go = NGUITools.AddChild(ItemGrid, FriendCellPrefab);
    	NeighborCell cell = go.GetComponent<NeighborCell>();
		cell.Setup(afriend, this.GetComponentInChildren<UIDragScrollView>(), this);
	}
	
	private void AddLoadingCell(float hideTime)
	{
		GameObject go = NGUITools.AddChild(ItemGrid, FriendCellPrefab);
		NeighborCell cell = go.GetComponent<NeighborCell>();
		cell.SetupLoading(this.GetComponentInChildren<UIDragScrollView>(), hideTime);
	}
	
	private void OnFriendsDataUpdated(bool error)
	{
		if (error)
		{
			return;
		}
		Repopulate();
	}

	public static bool IsOpen()
	{
		return _IsOpen;
	}
}

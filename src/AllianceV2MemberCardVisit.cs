using System;
using UnityEngine;

/// <summary>
/// Script to control the on-hover pop-up that animates when the user wants to visit a farm from the member card panel
/// </summary>
public class AllianceV2MemberCardVisit : MonoBehaviour
{
	private Friend _friend;

	private BoxCollider _containerCollider;

	private Action<bool> _callback;

	/// <summary>
	/// The main image to click to visit the farm
	/// </summary>
	public SVButtonCallDelegate VisitButton;

	private void Awake()
	{
		VisitButton.Clicked += VisitButton_Clicked;
	}

	/// <summary>
	/// Set the visuals to display friend's data
	/// </summary>
	/// <param name="name">The name of the friend</param>
	/// <param name="playerID">The player ID of the friend</param>
	/// <param name="likes">How many likes the friend has</param>
	/// <param name="picUrl">The URL location of the picture</param>
	/// <param name="level">The level of the player</param>
	/// <param name="guildId">The guild ID of the player</param>
	public void Setup(string name, string playerID, long likes, string picUrl, long level, string guildId, Action<bool> callback)
	{
		_friend = new Friend(null);
		_friend.PlayerID = playerID;
		// Likes and level are narrowed to int for the Friend record.
		_friend.NumLikes = (int)likes;
		_friend.Picture = picUrl;
		_friend.Level = (int)level;
		_friend.FarmName = name;
		_friend.HasName = false;
		_friend.GuildId = guildId;
		_callback = callback;
		// A full-screen collider behind the pop-up catches clicks outside it; its z of -12 places
		// it relative to the card's other widgets.
		_containerCollider = SVPhysicsHelper.AddCollider<BoxCollider>(base.gameObject);
		_containerCollider.size = SVUIManager.Instance.FullScreenDimensions;
		_containerCollider.center = new Vector3(0f, 0f, -12f);
		UIButtonMessage buttonMessage = base.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = base.gameObject;
		// Any click on that catcher calls DismissMenu, closing the pop-up without visiting.
		buttonMessage.functionName = "DismissMenu";
	}

	private void OnDestroy()
	{
		_containerCollider = null;
	}

	private void DismissMenu()
	{
		if (_callback != null)
		{
			_callback(obj: false);
		}
	}

	private void VisitButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Closes the pop-up and the co-op dialog before the visit is queued.
		if (_callback != null)
		{
			_callback(obj: true);
		}
		NeighborVisitManager.Instance.DelayedVisit(_friend, "beach_club");
	}
}

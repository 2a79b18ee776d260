using UnityEngine;

/// <summary>
/// A player card of the alliance dialog: the player's id, name, picture, stars, helping hands
/// donated, likes, and whether the player is a friend, the leader, or asking to join. Setting
/// the player redraws the card.
/// </summary>
public abstract class AllianceV2CommonPlayerCard : MonoBehaviour
{
	public UILabel NameLabel;

	public MaskedProfilePicture ProfilePicture;

	public AllianceV2ManagerDialog Manager;

	/// <summary>
	/// The alliance the player is shown in.
	/// </summary>
	protected AllianceInfo _alliance;

	public string PlayerId { get; private set; }

	public string PlayerName { get; private set; }

	public string PlayerPictureUrl { get; private set; }

	public long Stars { get; private set; }

	public long KnightsDonated { get; private set; }

	public long PlayersThatLikeMe { get; private set; }

	public bool IsFriend { get; private set; }

	public bool IsLeader { get; private set; }

	public bool IsRequest { get; private set; }

	/// <summary>
	/// Shows the alliance member.
	/// </summary>
	public void SetPlayerInfo(AllianceMemberInfo member, AllianceInfo alliance)
	{
		_alliance = alliance;
		Friend friend = member.FriendInfo;
		SetPlayerInfo(member.Id,
			friend != null ? friend.FarmName : string.Empty,
			friend != null ? friend.Picture : null,
			member.Stars,
			friend != null ? friend.GuestsSent : 0,
			member.PlayersThatLikeMe,
			friend != null && friend.isFriend,
			alliance != null && alliance.IsLeader(member.Id),
			false);
	}

	public virtual void SetPlayerInfo(string playerId, string name, string pictureUrl, long stars, long knightsDonated, long likes, bool isFriend, bool isLeader, bool isRequest)
	{
		PlayerId = playerId;
		PlayerName = name;
		PlayerPictureUrl = pictureUrl;
		Stars = stars;
		KnightsDonated = knightsDonated;
		PlayersThatLikeMe = likes;
		IsFriend = isFriend;
		IsLeader = isLeader;
		IsRequest = isRequest;
		if (NameLabel != null)
		{
			NameLabel.text = name;
		}
		if (ProfilePicture != null)
		{
			ProfilePicture.CleanupLoadedPicture();
			ProfilePicture.ShowDefault(Friend.GetMappedDefaultPictureIcon(playerId));
			if (!string.IsNullOrEmpty(pictureUrl) && gameObject.activeInHierarchy)
			{
				ProfilePicture.StartLoadPicture(pictureUrl);
			}
		}
		Refresh();
	}

	/// <summary>
	/// Redraws the card from the player's data.
	/// </summary>
	protected abstract void Refresh();

	protected virtual void OnDestroy()
	{
		if (ProfilePicture != null)
		{
			ProfilePicture.CleanupLoadedPicture();
		}
	}
}

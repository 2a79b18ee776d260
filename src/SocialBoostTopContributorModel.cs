using System.Linq;

/// <summary>
/// A model for containing the number of times a user has clicked
/// during the participation period.  We'll use this to 
/// show a sorted list of users w/ their count above them in the dialog.
/// </summary>
public class SocialBoostTopContributorModel
{

	// PID OF USER
	public readonly string Pid;

	// COUNT OF CLICKS
	public int Count = 0;

	// ACTUAL FRIEND OBJECT
	private Friend _friend;
	private bool _fake = false;


	public SocialBoostTopContributorModel(string id)
	{
		Pid = id;
	}


	/// <summary>
	/// The friend object.  May receive it from server as SocialManager
	/// may not have the info by default.
	/// </summary>
	public Friend Friend
	{
		get
		{
			// A placeholder friend is retried on each access so that real data replaces it once
			// SocialManager knows the player.
			if (_friend == null || _fake)
			{
				Friend friend = SocialManager.Instance.GetFriendByPID(Pid, false);
				if (friend == null)
				{
					if (_friend == null)
					{
						// The placeholder carries only the PID, so the getter never returns null.
						_friend = new Friend(null);
						_friend.PlayerID = Pid;
						_fake = true;
					}
				}
				else
				{
					_friend = friend;
					_fake = false;
				}
			}
			return _friend;
		}
	}

}

/*
 * Backs one row of the co-op leaderboard for a single alliance member. Initialize takes
 * [AllianceMemberInfo, int row index] and reads the event context from the parent leaderboard tab.
 * It captures that context's current challenge at that moment. The getters then show the member's
 * profile fields and that member's score for the current challenge.
 */
using UnityEngine;


[Unbindable]
public class CoopEventV2_LeaderboardCellViewModel : ViewModelBase
{
	private int index;
	private AllianceMemberInfo _memberInfo; 
	private CoopEventV2Manager.EventContext _context;
	private CoopChallenge _currentChallenge;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Only the first model's type is checked; the second is cast to int directly.
		if (models.Length != 2 || !(models[0] is AllianceMemberInfo))
		{
			LogError("Wrong argument types");
			return;
		}
		index = (int)models[1];
		_memberInfo = models[0] as AllianceMemberInfo;
		// The parent is expected to be the leaderboard tab, which exposes the shared event
		// context.
		CoopEventV2_LeaderboardTabViewModel view = _parent as CoopEventV2_LeaderboardTabViewModel;
		_context = view.getEventContext as CoopEventV2Manager.EventContext;
		if (_context != null)
		{
			_currentChallenge = _context.CurrentChallenge;
		}
	}

	public string getMemberName
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return string.Empty;
			}
			if (_memberInfo.FriendInfo == null) 
			{
				return string.Empty;
			}
			return _memberInfo.FriendInfo.FarmName; 
		}
	}

	public int getChallengePoints
	{
		get 
		{ 
			if (_memberInfo == null || _currentChallenge == null) 
			{
				return 0;
			}
			// Scores are keyed by challenge id, and the id is read from the context's current
			// challenge at call time. A missing key yields 0 points.
			string id = _context.CurrentChallenge.id;
			if (string.IsNullOrEmpty(id))
			{
				return 0;
			}
			return _memberInfo.ChallengeScores.ContainsKey(id) ? _memberInfo.ChallengeScores[id] : 0; 
		}
	}

	public long getMemberLevel
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return 0;
			}
			return _memberInfo.Stars; 
		}
	}

	public long getMemberAchievements
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return 0;
			}
			return _memberInfo.Achievements; 
		}
	}

	public long getMemberLikes
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return 0;
			}
			return _memberInfo.PlayersThatLikeMe; 
		}
	}
	
	public string getCoopIcon
	{
		get
		{
			if (_currentChallenge == null)
			{
				return string.Empty;
			}
			return _currentChallenge.GetCurrentCoop().BannerIcon;
		}
	}
	
	public string getMemberPic
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return string.Empty;
			}
			if (_memberInfo.FriendInfo == null) 
			{
				return string.Empty;
			}
			return _memberInfo.FriendInfo.Picture; 
		}
	}
	
	public int getRowIndex
	{
		get { return ++index; }
	}
	
	public bool isLocalPlayer
	{
		get 
		{ 
			if (_memberInfo == null) 
			{
				return false;
			}
			// Identifies the local player's row by comparing alliance member ids.
			return AllianceManager.CurrentAlliance.LocalPlayer.Id == _memberInfo.Id; 
		}
	}
	
	public bool isFriend
	{
		get 
		{ 
			if (_memberInfo == null || _memberInfo.FriendInfo == null) 
			{
				return false;
			}
			return _memberInfo.FriendInfo.isFriend;
		}
	}
}

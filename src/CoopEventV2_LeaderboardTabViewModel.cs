/*
 * Backs the co-op leaderboard tab. Initialize stores the event context and its current challenge,
 * subscribes to co-op meta updates and requests an initial sorted member list. Each list arrives
 * through a callback that replaces the cached list without duplicates. The callback then notifies
 * the member list, count and player position. Row view models read getEventContext, and OnDestroy
 * removes the update subscription.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[Unbindable]
public class CoopEventV2_LeaderboardTabViewModel : ViewModelBase
{
	private CoopEventV2Manager.EventContext _eventContext;
	private CoopChallenge _currentChallenge;
	private List<AllianceMemberInfo> _memberInfo = new List<AllianceMemberInfo>(0);

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// The type check accepts any IEventTypeV2Context, but only a
		// CoopEventV2Manager.EventContext gets past the null check below.
		if (models.Length != 1 || !(models[0] is IEventTypeV2Context))
		{
			LogError("Wrong argument types");
			return;
		}
		_eventContext = models[0] as CoopEventV2Manager.EventContext;
		_memberInfo.Clear();
		if (_eventContext != null)
		{
			_currentChallenge = _eventContext.CurrentChallenge;
			if (_currentChallenge == null) 
			{
				// Without a current challenge no subscription is made and the list stays empty.
				return;
			}
			CoopChallengeManager.OnCoopMetaUpdated += UpdateLeaderboard;
			UpdateLeaderboard();
		}	
	}

	public void UpdateLeaderboard()
	{
		// The callback may run later. A null result leaves the previous list untouched.
		_currentChallenge.GetMemberListSortedByChallengePoints((cba) =>
		{
			if (cba == null)
			{
				return;
			}
			_memberInfo.Clear();
			foreach (AllianceMemberInfo memberInfo in cba)
			{
				// Skips entries already in the list, keeping the first occurrence and its sort
				// position.
				if (!_memberInfo.Contains(memberInfo))
				{
					_memberInfo.Add(memberInfo);
				}
			}

			// These names are passed as strings, so they must match the getters exactly.
			NotifyPropertyChanged("getAllianceMembersInfo");
			NotifyPropertyChanged("getMemberCount");
			NotifyPropertyChanged("getPlayerPosition");
		});
	}

	void OnDestroy()
	{
		CoopChallengeManager.OnCoopMetaUpdated -= UpdateLeaderboard;
		base.OnDestroy();
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return _eventContext;
		}
	}

	public AllianceMemberInfo[] getAllianceMembersInfo
	{
		get 
		{ 
			if (_currentChallenge == null || _memberInfo == null) 
			{
				return null;
			}
			return _memberInfo.ToArray(); 
		}
	}

	public int getMemberCount
	{
		get
		{
			return _memberInfo == null ? 0 : _memberInfo.Count;
		}
	}

	public int getPlayerPosition
	{
		get
		{
			if(_memberInfo == null)
			{
				return 0;
			}
			int position = 0;
			for(int i = 0; i < _memberInfo.Count; ++i)
			{
				// Position is 1-based: the local player at index 0 is position 1, and 0 means not
				// found in the list.
				if(string.Compare( _memberInfo[i].Id,_currentChallenge.GetLocalPlayerId()) == 0)
				{
					position = i + 1;
					break;
				}
			}
			return position;
		}
	}

	public string getCoopName
	{
		get 
		{ 
			if (AllianceManager.CurrentAlliance == null) 
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.Name; 
		}
	}

	public string getCoopIcon
	{
		get 
		{ 
			if (AllianceManager.CurrentAlliance == null) 
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.BannerIcon; 
		}
	}

	void CoopChatTabSelect()
	{
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null)
		{
			CommunityDialog.Instance.FarmClubTab.Select();
		}

		// Unsubscribing inside the handler limits the tab selection to once per button click.
		CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
	}

	public void OnCoopChatButtonClicked()
	{
		SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(this.gameObject).gameObject);
		CommunityDialog dlg = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
		if (dlg != null)
		{
			CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// Board of computer rivals around one player member. Each rival rises along an animation curve
/// toward a target score drawn from league tuning thresholds. Finished rounds are kept as snapshots
/// keyed by their start timestamp.
/// </summary>
public class FauxLeaderboard : PeriodicLeaderboard
{
	#region private variables

	/// <summary>
	/// SortedList keeps keys ascending, so on save the last indices are the most recent rounds.
	/// </summary>
	private SortedList<long, BaseLeaderboardMember[]> _periodicHistory = new SortedList<long, BaseLeaderboardMember[]>(); //map of each periodic round to the list of board members for that round

	private SortedList<long, string> _leagueHistory = new SortedList<long, string>(); //each round can be a different league

	private ProtoFauxPeriodicLeaderboard _fauxData;

	private List<BaseLeaderboardMember> _membersByTargetScore;

	/// <summary>
	/// Zero means no round has been set up yet; Initialize only rejoins when this is positive and
	/// older than the current start.
	/// </summary>
	private long _savedStartTime; //if the game freezes, this gets serialized so we can rejoin a leaderboard

	#endregion


	/// <summary>
	/// A snapshot holds the top members, with the last slot held back for the player if the player
	/// ranks below it.
	/// </summary>
	private const int SNAPSHOT_LENGTH = 4; //store a 4-score snapshot in the history file

	private const int SNAPSHOT_NUM_PERIODS_TO_KEEP = 5; //store history for up to this many periods


	#region serialization details

	private const string BLOBDATA_MEMBERLIST = "list";
	private const string BLOBDATA_HISTORY = "hist";
	private const string BLOBDATA_TIMESTAMP = "t";

	private const string MEMBER_DATA_TYPE = "mdt";
	private const string MEMBER_TYPE_PLAYER = "p";
	private const string MEMBER_TYPE_AI = "a";
	private const string MEMBER_TYPE_BASE = "b";

	private const string BLOBDATA_LEAGUE = "l";

	#endregion
	
	
	public FauxLeaderboard(ProtoFauxPeriodicLeaderboard leaderboardData)
		: base(leaderboardData)
	{
		_fauxData = leaderboardData;
	}

	//The leaderboard, with a conservative estimate on the final score. This list is quite useful for showing a nice bar graph that fits all the scores on screen
	public List<BaseLeaderboardMember> FinalLeaderboardEstimate
	{
		get
		{
			if (null == _membersByTargetScore && _members != null && _members.Count > 0)
			{
				_membersByTargetScore = new List<BaseLeaderboardMember>(_members);
			}

			if(_membersByTargetScore != null)
			{
				_membersByTargetScore.Sort(FauxLeaderboardMember.CompareByFinalScore);
			}
			return _membersByTargetScore;
		}
	}

	public override void Initialize(long lastSeenTimestamp)
	{
		base.Initialize(lastSeenTimestamp);

		//hack a check after game loads for whether the leaderboard is behind on some time (did the game freeze?)
		if (_savedStartTime > 0 && _savedStartTime < StartTimestamp)
		{
			SVDebugLog.SplunkLog("Turning over leaderboard for stuck player at: " + _savedStartTime + ", current start: " + StartTimestamp + ", end time: " + EndTimestamp);
			TurnoverLeaderboardData(_savedStartTime);
			if (IsActive)
			{
				SetupLeaderboard();
			}
		}
	}

	protected override void SetupLeaderboard()
	{
		base.SetupLeaderboard();

		CurrentLeague = SortPlayerIntoLeague();

		// Recorded before members are set up so a later restore can detect a round that was never
		// turned over.
		_savedStartTime = StartTimestamp;
		
		SetupMembers(CurrentLeague as ProtoFauxLeague);

		LeaderboardManager.RaiseLeaderboardStarted(this);
	}

	protected override void TurnoverLeaderboardData(long lastActiveStartTimestamp)
	{
		// The saved start wins over the passed one, so the history key matches the round that was
		// actually played.
		lastActiveStartTimestamp = _savedStartTime > 0 ? _savedStartTime : lastActiveStartTimestamp;

		//update scores one last time before recording data
		RefreshScores();

		if (_members == null || _members.Count == 0 || CurrentLeague == null)
		{
			//a new player only shows the end overlay without having finished anything
			//shouldn't record anything (and shouldn't get loot)
			return;
		}

		// Each round may be recorded only once; a second attempt still clears the board but
		// records and rewards nothing. SortedList.Add would throw on a duplicate key.
		if (_periodicHistory.ContainsKey(lastActiveStartTimestamp) || _leagueHistory.ContainsKey(lastActiveStartTimestamp))
		{
			//this is a definitive compare of long's, so we don't need to do any reference counting or delayed timestamp calcs
			//anyway. If you end up here because of a weird data issue in Splunk, possibly a bad heartbeatEndTime was recorded?
			SVDebugLog.SplunkLogSampled("Trying to duplicate history in periodic history dict! " + lastActiveStartTimestamp);
			ClearLeaderboardData();
			return;
		}

		//save snapshot data
		BaseLeaderboardMember[] newMemberArray = new BaseLeaderboardMember[SNAPSHOT_LENGTH];

		//Player has formerly been 'id = 0', and all other members were shifted to ensure that it was at the top member of the array.
		//This system worked pretty badly when the player's score was updated out of order, so instead we insert new scores based on player position.

		int membersIndex = 0;
		bool foundPlayer = false;
		int playerIdx = 0;
		for(int i = 0; i < _members.Count; i++)
		{
			BaseLeaderboardMember member = _members[i];
			if (member is PlayerLeaderboardMember)
			{
				foundPlayer = true;
				playerIdx = i;
			}
			else if	(!foundPlayer && membersIndex == (SNAPSHOT_LENGTH - 1))
			{
				continue;
			}

			newMemberArray[membersIndex] = new BaseLeaderboardMember(member);
			membersIndex++;
			if (membersIndex >= SNAPSHOT_LENGTH)
			{
				break;
			}
		}

		//hack until we figure out why nonplayers in history are incrimenting coins
		if(playerIdx > 0)
		{
			IncrementFirstPlaceLoot(CurrentLeague);
		}

		// Both histories take the same key, and lookups elsewhere pair them by period start.
		_periodicHistory.Add(lastActiveStartTimestamp, newMemberArray);
		_leagueHistory.Add(lastActiveStartTimestamp, CurrentLeague.id);

		// Clearing nulls CurrentLeague, so the next round needs SetupLeaderboard to sort the
		// player into a league again.
		ClearLeaderboardData();

		LeaderboardManager.RaiseLeaderboardEnded(this);
	}

	private void ClearLeaderboardData()
	{
		_members.Clear();
		CurrentLeague = null;
		_membersByTargetScore = null;
	}

	/// <summary>
	/// Returns early, leaving the board unchanged, if the league, data, participant ids, curve
	/// prefab or curves are missing. Otherwise it rebuilds the board as the player plus up to
	/// numParticipants - 1 rivals.
	/// </summary>
	public void SetupMembers(ProtoFauxLeague league)
	{
		if (league == null)
		{
			return;
		}

		if(_fauxData == null)
		{
			return;
		}

		//allow no ids to make it easier to turn off leaderboards
		if (_fauxData.potentialParticipantProtoIds.Length == 0)
		{
			return;
		}

		GameObject curveDataPrefab = SVAssetManager.Load<GameObject>(_fauxData.curvesPrefabName);
		if (null == curveDataPrefab)
		{
			return;
		}
		
		FauxLeaderboardMemberCurve curveContainer = curveDataPrefab.GetComponent<FauxLeaderboardMemberCurve>();
		if (null == curveContainer || curveContainer._curves.Length == 0)
		{ 
			return;
		}
		
		Dictionary<string, AnimationCurve> curveDict = new Dictionary<string, AnimationCurve>();
		foreach (FauxLeaderboardMemberCurve.CurveMapping mapping in curveContainer._curves)
		{
			// Dictionary.Add throws if two curve mappings share an id.
			curveDict.Add(mapping._id, mapping._curveData);
		}

		_members.Clear();
		// The player is always index 0 before sorting, and so is always on the board even if no
		// rival loads.
		_members.Add(new PlayerLeaderboardMember());
		
		List<string> potentialMemberIds = new List<string>(_fauxData.potentialParticipantProtoIds);

		Shuffle.InPlaceShuffle(potentialMemberIds);
		Shuffle.InPlaceShuffle(potentialMemberIds);
		Shuffle.InPlaceShuffle(potentialMemberIds);

		// One of the league's places is the player's; a pool smaller than that caps the rival
		// count.
		int numFauxMembers = Mathf.Min(league.numParticipants - 1, potentialMemberIds.Count);

		//pick the final scores of the competitors from the tuning thresholds
		int[] competitorScores = GetCompetitorScoresForWRRT(league.weeklychallengeTuningThreshholds, numFauxMembers);

		for (int memberIdx = 0; memberIdx < numFauxMembers; memberIdx++)
		{
			string memberId = potentialMemberIds[memberIdx];
			ProtoFauxLeaderboardMember memberData = PelneVexDatabase.GetDataByTypeAndId<ProtoFauxLeaderboardMember>(memberId);
			if (memberData == null)
			{
				continue;
			}
			FauxLeaderboardMember member = new FauxLeaderboardMember();

			// The indexer throws KeyNotFoundException when the curve id is absent, so the null
			// check below only catches a mapping whose curve is null.
			AnimationCurve animationCurve = curveDict[memberData.scoreUpdateCurveId];
			if (animationCurve == null)
			{
				continue;
			}

			int memberFinalScore = competitorScores[memberIdx];

			member.Setup(memberData, animationCurve, memberFinalScore);
			_members.Add(member);
		}

		//very important we refresh the scores!
		RefreshScores();
	}

	//mostly a hack after serializing leaders
	private void AssignCurvesToMembers()
	{
		GameObject curveDataPrefab = SVAssetManager.Load<GameObject>(_fauxData.curvesPrefabName);
		if (null == curveDataPrefab)
		{
			return;
		}

		FauxLeaderboardMemberCurve curveContainer = curveDataPrefab.GetComponent<FauxLeaderboardMemberCurve>();
		if (null == curveContainer || curveContainer._curves.Length == 0)
		{
			return;
		}

		Dictionary<string, AnimationCurve> curveDict = new Dictionary<string, AnimationCurve>();
		foreach (FauxLeaderboardMemberCurve.CurveMapping mapping in curveContainer._curves)
		{
			curveDict.Add(mapping._id, mapping._curveData);
		}

		foreach (BaseLeaderboardMember member in _members)
		{
			if (member is FauxLeaderboardMember && ((FauxLeaderboardMember)member).ProtoData != null)
			{
				((FauxLeaderboardMember)member).Setup(curveDict.GetOrDefault(((FauxLeaderboardMember)member).ProtoData.scoreUpdateCurveId));
			}
		}
	}

	private void IncrementFirstPlaceLoot(ProtoLeague league)
	{		
		string firstPlaceRewardSetId = GetRewardsForLeagueAndPlacement(league, 0);
		if (firstPlaceRewardSetId != null)
		{
			LootTableManager.Instance.RollDoobers(firstPlaceRewardSetId);
		}
	}

	/// <summary>
	/// Fraction of the period elapsed at the timestamp, 0 at the start and 1 after durationSeconds.
	/// For example, 43200 seconds into an 86400-second period gives 0.5.
	/// </summary>
	private float GetTValue(long timestamp)
	{
		// The result is not clamped here; GetScoreAtTime clamps it to 0..1.
		return (float)(timestamp - GetPeriodicStartTimeForTimestamp(timestamp)) / (float)_fauxData.durationSeconds;
	}

	public override void RefreshScores(Action<bool> callback = null, bool forceUpdate = false)
	{
		long currentTimestamp = SVTime.CurrentUnix();

		for (int i = 0; i < _members.Count; i++)
		{
			FauxLeaderboardMember member = _members[i] as FauxLeaderboardMember;
			if (member != null)
			{
				//sort the timestamp to the nearest scoreupdateint to make it all predictable
				long nearestIntervalSeconds = currentTimestamp - (currentTimestamp % member.ProtoData.scoreUpdateIntervalSeconds);
				int updatedScore = member.GetScoreAtTime(GetTValue(nearestIntervalSeconds));

				//ignore lost updates due to race conditions
				if (updatedScore > member.Score)
				{
					member.Score = updatedScore;
				}
			}
		}

		SortBoard(true);

		LeaderboardManager.RaiseLeaderboardUpdated(this);
		if (callback != null)
		{
			callback(true);
		}
	}

	//While active, get the closest approximation of when the next passing would occur. Returns 0 when no pass is expected.
	public long GetApproximateTimestampForNextPass()
	{
		int currentRank = GetCurrentRank(true);
		//do calculations to find out when the next pass will occur
		if (!IsActive || !IsInitialized || currentRank == _members.Count - 1)
		{
			return 0;
		}

		List<BaseLeaderboardMember> finalBoard = FinalLeaderboardEstimate;

		// A board estimate out of step with the live board gives no prediction.
		if (finalBoard == null || finalBoard.Count != _members.Count || finalBoard.Count <= currentRank)
		{
			return 0;
		}

		//if the player's already in the lead, or the one right above the player is a player-- then there's no logical next pass		
		if ((finalBoard[0] != null && finalBoard[0] is PlayerLeaderboardMember) || (finalBoard[currentRank] != null && finalBoard[currentRank] is PlayerLeaderboardMember))
		{
			return 0;
		}

		//find the next nonplayer member
		int nextMemberIdx = currentRank;
		// Walks down from the player's rank, so nextMemberIdx ends on the last non-player before
		// the next player member.
		for (int i = currentRank; i < finalBoard.Count; i++)
		{
			if (finalBoard[i] != null && finalBoard[i] is PlayerLeaderboardMember)
			{
				break;
			}
			else
			{
				nextMemberIdx = i;
			}
		}

		// The index comes from the final-score ordering but is read from the live members list, so
		// it refers to whichever member holds that slot on the live board.
		FauxLeaderboardMember nextMember = _members[nextMemberIdx] as FauxLeaderboardMember;
		int playerScore = GetPlayerScore(false);

		if (nextMember != null)
		{
			//this done conservatively- it just tries to take 50 samples of the curve then returns the first positive value.
			float sampleInterval = (float)(EndTimestamp - SVTime.CurrentUnix()) / (float)_fauxData.durationSeconds / kNumPassingSamples; //num passing samples

			float timeToSample = GetTValue(SVTime.CurrentUnix());

			for (int i = 0; i < kNumPassingSamples; ++i)
			{
				if (nextMember.GetScoreAtTime(timeToSample) > playerScore)
				{
					//finally convert back to time domain from 0..1
					return (long)(timeToSample * _fauxData.durationSeconds) + StartTimestamp;
				}
				timeToSample += sampleInterval;
			}
		}

		return 0;
	}

	/// <summary>
	/// A start time of zero returns the latest recorded round. Otherwise it returns the round whose
	/// period contains startTime. It returns null if there is no such round, no league entry, or no
	/// player in it.
	/// </summary>
	public override PeriodicLeaderboard.LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long startTime)
	{
		//directly after updating, all FauxMemberData players should be up to date with the lastTimestamp
		Update();

		BaseLeaderboardMember[] members = null;

		//if no timestamp, return the last known timestamp in the history dict
		if (startTime == 0)
		{
			foreach (KeyValuePair<long, BaseLeaderboardMember[]> periodicHistoryEntries in _periodicHistory)
			{
				long entryStartTime = GetPeriodicStartTimeForTimestamp(periodicHistoryEntries.Key);
				if (startTime < entryStartTime)
				{
					members = periodicHistoryEntries.Value;
					startTime = entryStartTime;
				}
			}
		}
		//find the corresponding timestamp in the dict
		else
		{
			startTime = GetPeriodicStartTimeForTimestamp(startTime);
			foreach (KeyValuePair<long, BaseLeaderboardMember[]> periodicHistoryEntries in _periodicHistory)
			{
				long entryStartTime = GetPeriodicStartTimeForTimestamp(periodicHistoryEntries.Key);
				if (startTime == entryStartTime)
				{
					members = periodicHistoryEntries.Value;
					break;
				}
			}
		}

		//if you can't find the right leaderboard, return null
		PeriodicLeaderboard.LeaderboardSnapshot snapshot = null;
		if (members != null)
		{
			//find the right league entry
			string leagueEntry = null;
			foreach (KeyValuePair<long, string> periodicHistoryEntries in _leagueHistory)
			{
				long entryStartTime = GetPeriodicStartTimeForTimestamp(periodicHistoryEntries.Key);
				if (startTime == entryStartTime)
				{
					leagueEntry = periodicHistoryEntries.Value;
					break;
				}
			}

			if (leagueEntry != null)
			{
				BaseLeaderboardMember playerMember = null;
				for (int i = 0; i < members.Length; ++i )
				{
					BaseLeaderboardMember member = members[i];
					// Snapshot members are matched as the player by the current player id or by
					// the literal "me".
					if (member.PlayerId == SVGameManager.PlayerID.ToString() || member.PlayerId == "me")
					{
						playerMember = member;
						break;
					}
				}

				if (playerMember != null)
				{
					ProtoLeague league = PelneVexDatabase.GetDataByTypeAndId<ProtoLeague>(leagueEntry);

					snapshot = new PeriodicLeaderboard.LeaderboardSnapshot();
					snapshot.StartTimestamp = startTime;
					snapshot.LeagueId = leagueEntry;
					snapshot.Members = members;
					snapshot.Player = playerMember;

					string rewardTableId = GetRewardsForLeagueAndPlacement(league, playerMember.Rank);

					if (rewardTableId != null)
					{
						snapshot.RewardLootTableId = rewardTableId;
					}
				}
			}
		}

		return snapshot;
	}
	
	
	#region WRRT

	/// <summary>
	/// Each of the first thresholds gives one score in order. If there are fewer thresholds than
	/// rivals, the last threshold sets a floor, and the remaining rivals get random scores between
	/// that floor and the score of the threshold before it.
	/// </summary>
	private int[] GetCompetitorScoresForWRRT(ProtoWeeklyChallengeEventV2Threshold[] threshholds, int numScores)
	{
		int[] scores = new int[numScores];

		// Despite the name, this is true when there are too few thresholds to give every rival its
		// own score.
		bool useThreshholdData = threshholds.Length < numScores;

		int numThreshholdScores = useThreshholdData ? threshholds.Length - 1 : scores.Length;
		for (int i = 0; i < numThreshholdScores; ++i)
		{
			scores[i] = GetFinalScoreForThreshholdData(threshholds[i]);
		}

		if (useThreshholdData && threshholds.Length > 0)
		{
			int minThreshManual = numThreshholdScores > 0 ? scores[numThreshholdScores - 1] : GetFinalScoreForThreshholdData(threshholds[0]);
			int minThreshCheckpoint = GetFinalScoreForThreshholdData(threshholds[numThreshholdScores]);

			//generate something below the end threshhold
			for (int i = numThreshholdScores; i < scores.Length; ++i)
			{
				// The int overload of Random.Range excludes its upper bound, and returns the lower
				// bound when the two are equal.
				scores[i] = UnityEngine.Random.Range(minThreshCheckpoint, minThreshManual);
			}
		}

		return scores;
	}

	/// <summary>
	/// Returns 0 when the event manager is missing or returns no values.
	/// </summary>
	private int GetFinalScoreForThreshholdData(ProtoWeeklyChallengeEventV2Threshold threshholdData)
	{
		WeeklyChallengeEventV2Manager manager = EventV2Manager.Instance.GetEventManager<WeeklyChallengeEventV2Manager>("WeeklyChallenge_1");
		if (manager != null)
		{
			int[] values = manager.CalculateArbitraryTierValues(threshholdData);
			if (values != null && values.Length > 0)
			{
				return values[0];
			}
		}

		return 0;
	}

	#endregion


	/// <summary>
	/// Ranks past the end of the reward list get the last entry, so every lower placement shares
	/// it. Negative ranks give null.
	/// </summary>
	public override string GetRewardsForLeagueAndPlacement(ProtoLeague ll, int rank)
	{		
		if (rank < 0)
		{
			return null;
		}

		//sanitize for simple testing with no league data
		ProtoFauxLeague league = ll as ProtoFauxLeague;
		if(league == null)
		{
			league = SortPlayerIntoLeague();
			if(league == null)
			{
				return null;
			}
		}

		//top it off at the max list entry - otherwise skip
		if(rank >= league.rankRewardLootIds.Length)
		{
			rank = league.rankRewardLootIds.Length - 1;
		}

		return league.rankRewardLootIds[rank];
	}

	/// <summary>
	/// Leagues are tried in data order, and the first whose entry requirements pass is chosen;
	/// requirements that cannot be evaluated count as passing.
	/// </summary>
	private ProtoFauxLeague SortPlayerIntoLeague()
	{
		for (int leagueIdx = 0; leagueIdx < _fauxData.leagueProtoIds.Length; leagueIdx++)
		{
			ProtoFauxLeague league = PelneVexDatabase.GetDataByTypeAndId<ProtoFauxLeague>(_fauxData.leagueProtoIds[leagueIdx]);
			// A league id missing from the database gives a null league, and reading it throws
			// here.
			if (league.entryRequirements.EvaluateOrDefault(true))
			{
				return league;
			}
		}

		return null;
	}

	
	#region serialization

	private BlobSaveDictionary GetMemberDict(BaseLeaderboardMember member)
	{
		BlobSaveDictionary memberData = member.GetBlobDataToSave();

		if (member is FauxLeaderboardMember)
		{
			memberData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_AI);
		} else if(member is PlayerLeaderboardMember)
		{
			memberData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_PLAYER);
		} else
		{
			memberData.Add(MEMBER_DATA_TYPE, MEMBER_TYPE_BASE);
		}

		return memberData;
	}

	/// <summary>
	/// An unknown or missing type tag returns null, so the caller drops that member.
	/// </summary>
	private BaseLeaderboardMember RestoreMember(Dictionary<string, object> memberData)
	{
		BaseLeaderboardMember member = null;
		string memberType = memberData.GetOrDefault(MEMBER_DATA_TYPE, string.Empty);
		if (string.Equals(memberType, MEMBER_TYPE_PLAYER))
		{
			member = new PlayerLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		} else if (string.Equals(memberType, MEMBER_TYPE_AI))
		{
			member = new FauxLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		} else if (string.Equals(memberType, MEMBER_TYPE_BASE))
		{
			member = new BaseLeaderboardMember();
			member.RestoreFromBlobData(memberData);
		}
		else
		{
			//if we don't have a recognized member, abort the loading, especially for our leaders dict
			return null;
		}

		return member;
	}

	private BlobSaveList GetMemberListSaveData(BaseLeaderboardMember[] members)
	{
		BlobSaveList members_list = new BlobSaveList();
		foreach (BaseLeaderboardMember member in members)
		{
			if (member == null)
			{
				continue;
			}

			BlobSaveDictionary memberData = GetMemberDict(member);

			if (memberData != null)
			{
				members_list.Add(memberData);
			}
		}
		return members_list;
	}

	private List<BaseLeaderboardMember> RestoreMemberList(List<Dictionary<string, object>> membersListData)
	{
		List<BaseLeaderboardMember> newMemberList = new List<BaseLeaderboardMember>();
		foreach (Dictionary<string, object> memberData in membersListData)
		{
			if (memberData == null)
			{
				continue;
			}

			//figure out what kind of data we're restoring
			BaseLeaderboardMember member = RestoreMember(memberData);

			//or return null if we don't have a recognized member
			if (member != null)
			{
				newMemberList.Add(member);
			}
		}

		return newMemberList;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dictionary = base.GetBlobDataToSave();

		// Saves the members in ranked order.
		SortBoard(true);
		BlobSaveList members_list = GetMemberListSaveData(_members.ToArray());
		dictionary.Add(BLOBDATA_MEMBERLIST, members_list);
		dictionary.Add(BLOBDATA_TIMESTAMP, _savedStartTime);

		BlobSaveDictionary history_dict = new BlobSaveDictionary();
		if (_periodicHistory.Count > 0)
		{
			// Walks from the newest round back and keeps at most SNAPSHOT_NUM_PERIODS_TO_KEEP
			// rounds, so older history is dropped on the next load.
			for (int i = _periodicHistory.Count - 1;
				i >= 0 && i >= _periodicHistory.Count - SNAPSHOT_NUM_PERIODS_TO_KEEP;
				i--)
			{
				long key = _periodicHistory.Keys[i];
				BaseLeaderboardMember[] historyData = _periodicHistory.Values[i];

				long actualStart = GetPeriodicStartTimeForTimestamp(key);

				//get the corresponding league info
				string leagueEntry = null;
				foreach (KeyValuePair<long, string> periodicHistoryEntries in _leagueHistory)
				{
					long entryStartTime = GetPeriodicStartTimeForTimestamp(periodicHistoryEntries.Key);
					if (actualStart == entryStartTime)
					{
						leagueEntry = periodicHistoryEntries.Value;
						break;
					}
				}

				// A round with no matching league entry is not saved.
				if (leagueEntry != null)
				{
					BlobSaveDictionary historyRun = new BlobSaveDictionary();
					historyRun.Add(BLOBDATA_MEMBERLIST, GetMemberListSaveData(historyData));
					historyRun.Add(BLOBDATA_LEAGUE, leagueEntry);

					history_dict.Add(key.ToString(), historyRun);
				}
			}
			dictionary.Add(BLOBDATA_HISTORY, history_dict);
		}

		return dictionary;
	}

	//performing the role of FromObject, but using a hashtable already assembled by the blob loader
	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);

		// Missing in old saves, in which case it defaults to zero and no rejoin check happens.
		_savedStartTime = membersAndValues.GetOrDefault(BLOBDATA_TIMESTAMP, 0);

		//rebuild the members list
		_members.Clear();
		List<Dictionary<string, object>> membersListData = membersAndValues.GetList<Dictionary<string, object>>(BLOBDATA_MEMBERLIST);
		if (membersListData != null)
		{
			//not sure why there should be no members, but let's be forgiving of that...
			_members = RestoreMemberList(membersListData);
		}

		//Restore the periodic history dict
		Dictionary<string, object> periodicHistory = membersAndValues.GetDictionary<string, object>(BLOBDATA_HISTORY);
		if (periodicHistory != null)
		{
			foreach (KeyValuePair<string, object> keys in periodicHistory)
			{
				long newTimestamp = 0;
				if (long.TryParse(keys.Key, out newTimestamp) && newTimestamp > 0)
				{
					Dictionary<string, object> entry = keys.Value as Dictionary<string, object>;
					if (entry != null)
					{
						List<Dictionary<string, object>> entry_list = entry.GetList<Dictionary<string, object>>(BLOBDATA_MEMBERLIST);

						if (entry_list != null)
						{
							List<BaseLeaderboardMember> members = RestoreMemberList(entry_list);
							if (members != null)
							{
								// Add throws if two saved keys parse to the same timestamp.
								_periodicHistory.Add(newTimestamp, members.ToArray());
								string league = entry.GetOrDefault(BLOBDATA_LEAGUE, string.Empty);
								_leagueHistory.Add(newTimestamp, league);
							}
						}
					}
				}
			}
		}

		// Must run before RefreshScores, which reads each rival's curve.
		AssignCurvesToMembers();

		//refresh so the restored members get sorted into the board
		RefreshScores();
	}

	#endregion 
	
	private const int kNumPassingSamples = 50; //when solving for the first passing time, how many samples should we take if not statistically convergent?
}

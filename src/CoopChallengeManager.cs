/*
 * Tracks co-op (alliance) challenges on the client, keeps each player's and the alliance's score
 * for them, and pushes and pulls those scores and shared challenge metadata through the guild
 * service. CoopChallenge holds one challenge's timing, goal and scores, and derives its state from
 * the clock and the goal. EventPointsComparer orders alliance members by their score in one
 * challenge. CoopChallengeManager is a singleton MonoBehaviour that keeps challenges keyed by
 * "group_protoId" and raises scores locally through AddScore. On each poll in Update it runs
 * completion detection, then the currency sync that uploads score deltas, then the metadata merge;
 * its challenge list is persisted through the user blob callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One challenge instance. challengeState and isCompleted are recomputed on every read from the
/// clock, goalScore and CurrentCoopScore, so no field stores the state itself.
/// </summary>
public class CoopChallenge : ICoopChallenge {
  public ProtoCoopChallenge protoData;
  public string challengeGroup;
  public long goalScore;
  public int maxOrders;
  public long startTime;
  /// <summary>
  /// Absolute Unix time at which the challenge ends: startTime plus the proto duration, both
  /// evaluated once when the challenge is constructed.
  /// </summary>
  public long expTime;
  /// <summary>
  /// Zero until set. CompleteChallenge stores the seconds elapsed since startTime here, not an
  /// absolute time, and SyncEventMetadata can replace it with a nonzero server value.
  /// </summary>
  public long finishTime;

  // used to store delta that was not stored on coop score (due to fail to update the coop score), so we can retry it later
  public int lastFailedDelta;

  /// <summary>
  /// Alliance captured when the object is built or restored; GetMemberListSortedByChallengePoints
  /// and RestoreFromBlobData re-read it from AllianceManager.
  /// </summary>
  private AllianceInfo _currentCoop;

  /// <summary>
  /// The default goalScore of -1 makes challengeState report NotStarted until a real goal is set.
  /// Missing startTime or duration expressions fall back to 0 for the times.
  /// </summary>
  public CoopChallenge(ProtoCoopChallenge protoData, string challengeGroup, long goalScore = -1) {
    this.protoData = protoData;
    this.challengeGroup = challengeGroup;
    this.goalScore = goalScore;

    this.startTime = (protoData != null && protoData.startTime != null) ? protoData.startTime.EvaluateOrDefault(0) : 0;
    this.expTime = this.startTime + ((protoData != null && protoData.duration != null) ? protoData.duration.EvaluateOrDefault(0) : 0);
    finishTime = 0;

    this.maxOrders = protoData.maxNumOfOrders;
    _currentCoop = AllianceManager.CurrentAlliance;
  }

  /// <summary>
  /// Used by RestoreFromBlobData, which fills in the fields afterwards.
  /// </summary>
  public CoopChallenge() {
    lastFailedDelta = 0;
    _currentCoop = AllianceManager.CurrentAlliance;
  }

  /// <summary>
  /// Composite key used by the manager's dictionaries and by the guild metadata. It is null when no
  /// proto is attached, and RestoreFromBlobData uses that to drop entries it cannot resolve.
  /// </summary>
  public string id {
    get {
      return (this.protoData != null) ? GetChallengeId(challengeGroup, this.protoData.challengeId) : null;
    }
  }

  /// <summary>
  /// Joins group and proto ids with an underscore, so group "A" and proto "B" give "A_B".
  /// </summary>
  public static string GetChallengeId(string groupId, string protoId) {
    return string.Format("{0}_{1}", groupId, protoId);
  }

  public int CurrentPlayerScore { get; set; }
  public int CurrentCoopScore { get; set; }
  public AllianceInfo CurrentCoop {
    get {
      return _currentCoop;
    }
  }

  public enum State {
    NotStarted,
    InProgress,
    Ended
  }
  
  /// <summary>
  /// Ended takes precedence: the time is past expTime, or the coop score is strictly above a
  /// positive goal. With goal 1000, a coop score of 1000 is still InProgress and 1001 is Ended. Any
  /// negative goal, such as the constructor default -1, is NotStarted, while a goal of 0 stays
  /// InProgress until expTime.
  /// </summary>
  public State challengeState {
    get {
      if (SVTime.CurrentUnix() > expTime || (this.goalScore > 0 && CurrentCoopScore > goalScore)) {
        return State.Ended;
      } else if (goalScore < 0) {
        return State.NotStarted;
      }

      return State.InProgress;
    }
  }

  /// <summary>
  /// Uses &gt;= unlike challengeState, so a coop score equal to the goal already counts, but only
  /// for a player whose own score is nonzero.
  /// </summary>
  public bool isCompleted() {
    return goalScore > 0 && CurrentCoopScore >= goalScore && CurrentPlayerScore != 0;
  }

  /// <summary>
  /// Reads the guild currency named "Guild" plus the proto's currency name and only ever raises
  /// CurrentCoopScore. Points added locally by AddScore are therefore not lost to a server total
  /// that has not caught up yet. The update lands later, in the callback.
  /// </summary>
  public void SyncCoopScore() {
    string currName = "Guild" + this.protoData.guildCurrencyName;
    AllianceManager.GetCoopEventPoints(currName, delegate (int result) {
      if (CurrentCoopScore < result) {
        CurrentCoopScore = result;
      }
    });
  }

  /// <summary>
  /// Refreshes every member's score for this challenge from the guild metadata first, then copies
  /// and sorts the member list inside that callback. The callback receives an empty list when there
  /// is no alliance.
  /// </summary>
  public void GetMemberListSortedByChallengePoints(System.Action<List<AllianceMemberInfo>> callback) {
    CoopChallengeManager.SetEventPointsForCoopMember(this.id, delegate () {
      List<AllianceMemberInfo> memberList = null;

      // Re-read because the alliance may have changed while the request was outstanding.
      _currentCoop = AllianceManager.CurrentAlliance;
      memberList = (null != _currentCoop) ? new List<AllianceMemberInfo>(_currentCoop.Members) : new List<AllianceMemberInfo>();

      EventPointsComparer comparer = new EventPointsComparer(this.id);
      memberList.Sort(comparer);

      if (null != callback) {
        callback(memberList);
      }
    });
  }

  public string GetLocalPlayerId() {
    return _currentCoop.LocalPlayer.Id;
  }

  public AllianceInfo GetCurrentCoop() {
    return _currentCoop;
  }

  /// <summary>
  /// Keys here must match those read in RestoreFromBlobData; "endtime" carries expTime.
  /// </summary>
  public BlobSaveDictionary GetBlobDataToSave() {
    BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
    blobSaveDictionary.Add("protoId", protoData.challengeId);
    blobSaveDictionary.Add("playerscore", CurrentPlayerScore);
    blobSaveDictionary.Add("coopscore", CurrentCoopScore);
    blobSaveDictionary.Add("goal", goalScore);
    blobSaveDictionary.Add("starttime", startTime);
    blobSaveDictionary.Add("endtime", expTime);
    blobSaveDictionary.Add("finishtime", finishTime);
    blobSaveDictionary.Add("group", challengeGroup);

    return blobSaveDictionary;
  }

  /// <summary>
  /// Missing keys fall back to zero or empty strings. challengeGroup has to be restored before the
  /// proto lookup at the end, which goes through the manager singleton. If that lookup finds
  /// nothing, protoData and therefore id become null.
  /// </summary>
  public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
    string protoId = membersAndValues.GetOrDefault("protoId", String.Empty);
    CurrentPlayerScore = membersAndValues.GetOrDefault("playerscore", 0);
    CurrentCoopScore = membersAndValues.GetOrDefault("coopscore", 0);
    goalScore = membersAndValues.GetOrDefault("goal", (long)0);
    startTime = membersAndValues.GetOrDefault("starttime", 0);
    expTime = membersAndValues.GetOrDefault("endtime", 0);
    finishTime = membersAndValues.GetOrDefault("finishtime", 0);
    challengeGroup = membersAndValues.GetOrDefault("group", String.Empty);
    _currentCoop = AllianceManager.CurrentAlliance;

    protoData = CoopChallengeManager.Instance.getProtoChallengeByGroupAndId(challengeGroup, protoId);
  }
}

// Takes a challenge id and sorts members by their score in that challenge, highest first.
public class EventPointsComparer : IComparer<AllianceMemberInfo> {
  private string _challengeId;

  public EventPointsComparer(string challengeId) {
    this._challengeId = challengeId;
  }

  /// <summary>
  /// Returns 1 when member1 has the lower score, so higher scores sort first. For example, 50
  /// against 80 gives 1 and 80 against 50 gives -1.
  /// </summary>
  public int Compare(AllianceMemberInfo member1, AllianceMemberInfo member2) {
    // The given challenge doesn't exist on one or both members?
    if (!member1.ChallengeScores.ContainsKey(this._challengeId) || !member2.ChallengeScores.ContainsKey(this._challengeId)) {
      return 0;
    }

    int player1Score = member1.ChallengeScores[this._challengeId];
    int player2Score = member2.ChallengeScores[this._challengeId];

    // Same score
    if (player1Score == player2Score) {
      return 0;
    }

    // Diff scores, back of the bus for LOSER!
    if (player1Score < player2Score) {
      return 1;
    } else {
      return -1;
    }
  }
}

// Coop Challenge (Event Coop) stuff!
public class CoopChallengeManager : MonoBehaviour, IUserBlobCallbacks2 {
  /// <summary>
  /// Set only by the constructor of this exact type and cleared in OnDestroy. The static expression
  /// functions and CoopChallenge.RestoreFromBlobData reach the manager through it.
  /// </summary>
  public static CoopChallengeManager Instance;
  public delegate void CoopChallengeHandler(CoopChallenge challenge);
  /// <summary>
  /// Raised from CompleteChallenge when a challenge's recorded state changes to Ended.
  /// </summary>
  public static event CoopChallengeHandler OnCoopChallengeCompleted;
  public delegate void CoopMetaUpdateHandler();
  public static event CoopMetaUpdateHandler OnCoopMetaUpdated;

  /// <summary>
  /// Fractions, not percents. Both are overwritten from runtime lists each time
  /// getChallengeBoostScore runs.
  /// </summary>
  public double FirstGoalAdjustment = 0f;
  public double GoalAdjustment = 0f;

  /// <summary>
  /// Challenges keyed by CoopChallenge.id.
  /// </summary>
  SODictionary<CoopChallenge> _challenges = new SODictionary<CoopChallenge>();
  /// <summary>
  /// Last seen State of each challenge stored as an int (NotStarted 0, InProgress 1, Ended 2).
  /// CompleteChallenge uses it to fire the completion event on the change into Ended rather than on
  /// every poll.
  /// </summary>
  Dictionary<string, int> _challengePreviousStates = new Dictionary<string, int>();

  /// <summary>
  /// Prefixes joined with a proto's guildCurrencyName to build the personal and alliance currency
  /// names used on the guild service.
  /// </summary>
  public const string kPlayerEventCurrency = "User";
  public const string kCoopEventCurrency = "Guild";
  private const string RUNTIME_GOAL_ADJ = "Runtime_GoalAdj";
  private const string FIRST_GOAL_ADJ = "Runtime_1stGoalAdj";
  private const string RUNTIME_POLL_INTERVAL = "Guild_Poll_Interval";
  /// <summary>
  /// Keeps SyncEventMetadata to one metadata round trip at a time; each of its callback paths
  /// clears it.
  /// </summary>
  private bool metadataSyncInprogress = false;
  /// <summary>
  /// Set while RefreshEventScore's chain of currency requests is running; Update skips polling
  /// entirely until it is cleared.
  /// </summary>
  private bool busy = false;
  /// <summary>
  /// Time of the next poll. SyncNow pulls it to the present so the next Update runs the sync.
  /// </summary>
  private DateTime nextPoll;


  public CoopChallengeManager() {
    // Allow derived classes, i.e. for QA commands and such.
    if (this.GetType() == typeof(CoopChallengeManager)) {
      Instance = this;
    }
  }

  /// <summary>
  /// Schedules the first poll one interval from now (60 seconds when the runtime value is absent)
  /// and registers the expression functions.
  /// </summary>
  public void Awake() {
    // register this manager for user blob save/load callbacks
    SVGameManager.Instance.RegisterComponentForUserBlob(this);

    nextPoll = DateTime.Now.AddSeconds(SVZRuntime.GetOrDefault(RUNTIME_POLL_INTERVAL, 60));
    ProtoExpressionInit();
  }

  /// <summary>
  /// Polls at most once per interval and not while a score refresh is in flight. CompleteChallenge
  /// runs first so that a challenge that has just ended already has its finishTime stamped when
  /// SyncEventMetadata reads it.
  /// </summary>
  public void Update() {
    if (busy) {
      return;
    }

    if (SVDateTime.Now < nextPoll) {
      return;
    }
    if (SVDateTime.Now >= nextPoll) {
      nextPoll = SVDateTime.Now.AddSeconds(SVZRuntime.GetOrDefault(RUNTIME_POLL_INTERVAL, 60));
    }

    CompleteChallenge();
    RefreshEventScore();
    SyncEventMetadata();
  }

  void OnDestroy() {
    Instance = null;
  }

  [ProtoExpressionMethodTableSetup]
  static void ProtoExpressionInit() {
    ProtoExpression.RegisterFunction("GetElapsedChallengePercent", "'Event000','Coop_Challenge_'", GetElapsedChallengePercent);
    ProtoExpression.RegisterFunction("GetChallengeScorePercent", "'Event000','Coop_Challenge_'", GetChallengeScorePercent);
    ProtoExpression.RegisterFunction("getNumberOfCoopChallengesWon", "'Event000'", getNumberOfCoopChallengesWon);
  }

  /// <summary>
  /// Expression function that returns the alliance's progress toward the goal as a float clamped to
  /// 0..1. For example, 250 of 1000 gives 0.25, and 1200 of 1000 gives 1. It returns 0 for empty
  /// arguments, an unknown challenge, or a goal of zero or less, which also avoids dividing by
  /// zero.
  /// </summary>
  public static object GetChallengeScorePercent(ProtoExpressionEvalContext evalContext, object[] args) {
    ProtoExpression.CheckArgCount("GetChallengeScorePercent", args, new string[] { "eventId", "challengeId" });

    string eventId = args[0] as string;
    string challengeId = args[1] as string;
    if (string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(challengeId)) {
      return 0.0f;
    }

    CoopChallenge challenge = CoopChallengeManager.Instance.getChallengeByGroupAndId(eventId, challengeId);
    if (null == challenge) {
      return 0.0f;
    }

    if (challenge.goalScore <= 0) {
      return 0.0f;
    }

    return Mathf.Max(0.0f, Mathf.Min(1.0f, ((float)challenge.CurrentCoopScore / (float)challenge.goalScore)));
  }

  /// <summary>
  /// When several challenges are InProgress, the one enumerated last is returned; the result is
  /// null when none is.
  /// </summary>
  public CoopChallenge FindActiveChallenge() {
    CoopChallenge activeEvent = null;
    foreach (var kvpair in _challenges) {
      if ((kvpair.Value as CoopChallenge).challengeState == CoopChallenge.State.InProgress) {
        activeEvent = kvpair.Value as CoopChallenge;

      }
    }
    return activeEvent;
  }

  /// <summary>
  /// Fraction of the challenge's time that has passed, clamped to 0..1. With startTime 1000,
  /// expTime 2000 and now 1500 it returns 0.5; before the start it returns 0, and after expTime it
  /// returns 1. A zero or negative duration returns 0.
  /// </summary>
  static public object GetElapsedChallengePercent(ProtoExpressionEvalContext evalContext, object[] args) {
    ProtoExpression.CheckArgCount("GetElapsedChallengePercent", args, new string[] { "eventId", "challengeId" });

    string eventId = args[0] as string;
    string challengeId = args[1] as string;
    if (string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(challengeId)) {
      return 0.0f;
    }

    CoopChallenge challenge = CoopChallengeManager.Instance.getChallengeByGroupAndId(eventId, challengeId);
    if (null == challenge) {
      return 0.0f;
    }

    float maxDur = challenge.expTime - challenge.startTime;
    if (maxDur <= 0) {
      return 0.0f;
    }

    return Mathf.Max(0.0f, Mathf.Min(1.0f, (SVTime.CurrentUnix() - challenge.startTime) / maxDur));
  }

  /// <summary>
  /// Expression wrapper that returns a boxed int; an empty or non-string first argument yields 0.
  /// </summary>
  public static object getNumberOfCoopChallengesWon(ProtoExpressionEvalContext evalContext, object[] args) {
    string eventId = args[0] as string;
    if (string.IsNullOrEmpty(eventId)) {
      return 0;
    }

    return GetNumberOfCoopChallengesWon(eventId);
  }

  /// <summary>
  /// Counts the event's proto challenges whose local instance has a coop score strictly above a
  /// positive goal, the same test that ends a challenge by score. Challenges never created locally
  /// are skipped.
  /// </summary>
  public static int GetNumberOfCoopChallengesWon(string eventId) {
    ProtoCoopEventV2 protoCoopEvent = PelneVexDatabase.GetDataByTypeAndId<ProtoCoopEventV2>(eventId);
    if (null == protoCoopEvent) {
      return 0;
    }

    int numChallengesWon = 0;
    foreach (ProtoCoopChallenge protoCoopChallenge in protoCoopEvent.challenges) {
      CoopChallenge challenge = Instance.getChallengeByGroupAndId(eventId, protoCoopChallenge.challengeId);
      if (null == challenge) {
        continue;
      }

      if (challenge.goalScore > 0 && challenge.CurrentCoopScore > challenge.goalScore) {
        ++numChallengesWon;
      }
    }

    return numChallengesWon;
  }

  /// <summary>
  /// The goal is computed once here from the last ended challenge and stored on the new challenge.
  /// The previous state is recorded only if none exists yet. Then the coop score is fetched, and
  /// the metadata sync pushes the new challenge to the guild.
  /// </summary>
  public CoopChallenge CreateNewChallenge(string groupId, string protoId) {
    // Capture 'current' values in a non-changing way. We don't want the values ZRT-ified to change over the life of the event.
    long goalScore = getChallengeBoostScore();

    ProtoCoopChallenge protoData = this.getProtoChallengeByGroupAndId(groupId, protoId);
    CoopChallenge challenge = new CoopChallenge(protoData, groupId, goalScore);

    _challenges.Add(challenge.id, challenge);

    if (!_challengePreviousStates.ContainsKey(challenge.id)) {
      _challengePreviousStates.Add(challenge.id, (int)challenge.challengeState);
    }

    challenge.SyncCoopScore();

    SyncEventMetadata();

    return challenge;
  }

  /// <summary>
  /// Looks up by the composite id; returns null when the challenge was never created or restored.
  /// </summary>
  public CoopChallenge getChallengeByGroupAndId(string groupId, string protoId) {
    string challengeId = CoopChallenge.GetChallengeId(groupId, protoId);
    if (_challenges.ContainsKey(challengeId)) {
      return _challenges[challengeId];
    }

    return null;
  }

  /// <summary>
  /// Linear scan of the group's proto challenges; returns null when the group or the challenge id
  /// is not in the database.
  /// </summary>
  public ProtoCoopChallenge getProtoChallengeByGroupAndId(string groupId, string protoId) {
    IProtoCoopChallengeGroup challengeGroup = PelneVexDatabase.GetDataByTypeAndId<IProtoCoopChallengeGroup>(groupId);
    if (null != challengeGroup) {
      foreach (ProtoCoopChallenge pch in challengeGroup.challenges) {
        if (pch.challengeId == protoId) {
          return pch;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// challengeId is the composite id. Points count only while the challenge is InProgress, and they
  /// go to both the player and coop totals locally. The upload happens on the next poll, which
  /// SyncNow brings forward, and a save is requested even if no challenge matched.
  /// </summary>
  public void AddScore(string challengeId, int delta) {
    if (null == AllianceManager.CurrentAlliance) {
      return;
    }

    if (_challenges.ContainsKey(challengeId)) {
      CoopChallenge challenge = _challenges[challengeId];
      if (challenge.challengeState == CoopChallenge.State.InProgress) {
        challenge.CurrentPlayerScore += delta;
        challenge.CurrentCoopScore += delta;
      }
    }

    SyncNow();
    SVGameManager.RequestSaveUserBlob();
  }

  public void SyncNow() {
    nextPoll = SVDateTime.Now;
  }

  /// <summary>
  /// Leaves _challengePreviousStates as it is, so a later challenge with the same id keeps the
  /// state recorded earlier.
  /// </summary>
  public void ClearAllChallenges() {
    _challenges.Clear();
  }

  /// <summary>
  /// Keys are collected first so the dictionary is not changed while it is being enumerated. The
  /// recorded previous states of the removed challenges are removed too.
  /// </summary>
  public void ClearChallengesByGroupId(string groupId) {
    List<string> keysToRemove = new List<string>();

    foreach (var pair in this._challenges) {
      if (pair.Value is CoopChallenge && ((pair.Value as CoopChallenge).challengeGroup == groupId)) {
        keysToRemove.Add(pair.Key);
      }
    }

    foreach (var key in keysToRemove) {
      this._challenges.Remove(key);
      _challengePreviousStates.Remove(key);
    }
  }

  /// <summary>
  /// Merges server metadata with the local challenges and writes the result back. For each
  /// challenge that has started, a server goal replaces the local one, and a nonzero server finish
  /// time replaces the local one. The outgoing member scores carry the local player's own score,
  /// while other members' server scores are copied into the local member info.
  /// </summary>
  private void SyncEventMetadata() {
    if (null == AllianceManager.CurrentAlliance) {
      return;
    }

    if (metadataSyncInprogress) {
      return;
    }

    metadataSyncInprogress = true;

    // first step is to collect challenges we need to update
    Dictionary<string, object> updateChallengeDict = new Dictionary<string, object>();

    // get latest meta data
    AllianceManager.GetEventMetaData(result => {
      if (null == AllianceManager.CurrentAlliance) {
        metadataSyncInprogress = false;
        return;
      }

      if (null != result) {
        var resultChallengesDict = result.GetDictionary("challenges");

        foreach (var kvpair in _challenges) {
          CoopChallenge challenge = kvpair.Value as CoopChallenge;

          // if local challenge is not active, skip
          if (challenge.challengeState == CoopChallenge.State.NotStarted)
            continue;

          // push challenge meta to guild
          Dictionary<string, object> thisChallengeDict = new Dictionary<string, object>();
          // The server already knows this challenge, so its values are merged into the local copy
          // before the copy is written back.
          if (null != resultChallengesDict && resultChallengesDict.ContainsKey(challenge.id)) {
            var resultChallengeDict = resultChallengesDict[challenge.id] as Dictionary<string, object>;

            // get latest goal score
            if (resultChallengeDict.ContainsKey("goalscore")) {
              int goalScoreResult = Convert.ToInt32(resultChallengeDict["goalscore"]);
              if (challenge.goalScore != goalScoreResult) {
                challenge.goalScore = goalScoreResult;
              }
            }
            thisChallengeDict.Add("goalscore", challenge.goalScore);

            // get latest finish time
            if (resultChallengeDict.ContainsKey("finishtime")) {
              long finishTimeResult = Convert.ToInt64(resultChallengeDict["finishtime"]);
              if (challenge.finishTime != finishTimeResult && finishTimeResult != 0) {
                challenge.finishTime = finishTimeResult;
              }
            }
            thisChallengeDict.Add("finishtime", challenge.finishTime);

            // add local currency names
            thisChallengeDict.Add("playerCurrency", kPlayerEventCurrency + challenge.protoData.guildCurrencyName);
            thisChallengeDict.Add("coopCurrency", kCoopEventCurrency + challenge.protoData.guildCurrencyName);

            // member score
            var resultMemberScoreDict = resultChallengeDict.GetDictionary("memberscores");
            if (null != resultMemberScoreDict) {
              // update local player's score
              resultMemberScoreDict[AllianceManager.CurrentAlliance.LocalPlayer.Id] = challenge.CurrentPlayerScore;
              AllianceManager.CurrentAlliance.LocalPlayer.ChallengeScores[challenge.id] = challenge.CurrentPlayerScore;

              // update local members' scores
              foreach (AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members) {
                if (AllianceManager.CurrentAlliance.LocalPlayer.Id == member.Id)
                  continue;

                if (resultMemberScoreDict.ContainsKey(member.Id)) {
                  member.ChallengeScores[challenge.id] = Convert.ToInt32(resultMemberScoreDict[member.Id]);
                } else {
                  // Members missing on the server are written with 0 so the payload lists the
                  // whole alliance.
                  resultMemberScoreDict[member.Id] = 0;
                }
              }
            }else {
              // The server had no member scores, so only the local player's score is sent.
              resultMemberScoreDict = new Dictionary<string, object>(0);
              resultMemberScoreDict[AllianceManager.CurrentAlliance.LocalPlayer.Id] = challenge.CurrentPlayerScore;
            }
            thisChallengeDict["memberscores"] = resultMemberScoreDict;
          }else {
            // this is new event, write local values
            thisChallengeDict.Add("goalscore", challenge.goalScore);
            thisChallengeDict.Add("finishtime", challenge.finishTime);

            // add local currency names
            thisChallengeDict.Add("playerCurrency", kPlayerEventCurrency + challenge.protoData.guildCurrencyName);
            thisChallengeDict.Add("coopCurrency", kCoopEventCurrency + challenge.protoData.guildCurrencyName);

            // new local member scores for local player
            Dictionary<string, object> resultMemberScores = new Dictionary<string, object>(0);
            resultMemberScores[AllianceManager.CurrentAlliance.LocalPlayer.Id] = challenge.CurrentPlayerScore;
            thisChallengeDict["memberscores"] = resultMemberScores;
          }

          updateChallengeDict.Add(challenge.id, thisChallengeDict);
        }
      } else {
        metadataSyncInprogress = false;
        return;
      }

      // update meta data
      if (updateChallengeDict.Count > 0) {
        AllianceManager.UpdateEventMetaData(updateChallengeDict, (args2) => {
          // OnCoopMetaUpdated is raised only after a successful write; the in-progress flag is
          // cleared either way.
          if (Legacy.Wellezo.Dravalin.GuildsV2.Result.OKAY == args2.Result) {
            updateChallengeDict.Clear();
            if (null != OnCoopMetaUpdated) {
              OnCoopMetaUpdated();
            }
          }
          metadataSyncInprogress = false;
        });
      } else {
        metadataSyncInprogress = false;
      }
    });
  }

  /// <summary>
  /// Runs for every Ended challenge on every poll. The stored previous state makes the completion
  /// event fire only when the recorded state differs from Ended, after which Ended is recorded.
  /// </summary>
  private void CompleteChallenge() {

    foreach (var kvpair in _challenges) {
      CoopChallenge challenge = kvpair.Value as CoopChallenge;
      if (challenge.challengeState == CoopChallenge.State.Ended) {
        if (challenge.finishTime == 0) {
          // Elapsed seconds: for example, startTime 1000 and now 4600 store 3600.
          // getChallengeBoostScore later compares this with the proto duration.
          challenge.finishTime = SVTime.CurrentUnix() - challenge.startTime;
        }

        int prevStateValue = -1;
        _challengePreviousStates.TryGetValue(challenge.id, out prevStateValue);
        if ((null != OnCoopChallengeCompleted) && (prevStateValue != -1) && (prevStateValue != (int)challenge.challengeState)) {
          OnCoopChallengeCompleted(challenge);
        }
        _challengePreviousStates[challenge.id] = (int)CoopChallenge.State.Ended;
      }
    }
  }

  /// <summary>
  /// Uploads points earned locally. The server's personal currency is taken as the amount already
  /// uploaded, so the gap to CurrentPlayerScore is added to both the personal and the alliance
  /// currency. The alliance call runs only after the personal call succeeds, and busy stays set
  /// until the last callback on every path.
  /// </summary>
  private void RefreshEventScore() {
    if (null == AllianceManager.CurrentAlliance) {
      return;
    }

    if (busy) {
      return;
    }

    busy = true;

    // first, update all the coop scores
    List<Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters> playerCurrencyToUpdate = new List<Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters>();
    List<Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters> coopCurrencyToUpdate = new List<Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters>();

    // update scores
    foreach (var kvpair in _challenges) {
      CoopChallenge challenge = kvpair.Value as CoopChallenge;
      // These fetches complete on their own and only raise coop scores.
      challenge.SyncCoopScore();
    }

    // get personal event currency from Guild-currency endpoint because coop currency (guild currency) will be only incremented
    // we included personal points, because if action failed to inc both currencies, 'lastFailedDelta' will allow it to sync.
    var challengeCurreny = new Dictionary<string, object>(0);
    Legacy.Wellezo.Dravalin.GuildsV2.Player.Currencies.Get(null, AllianceManager.CurrentAlliance.Id, delegate (Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs<Legacy.Wellezo.Dravalin.GuildsModelV2.GenericDataModel> cba) {
      if ((Legacy.Wellezo.Dravalin.GuildsV2.Result.OKAY == cba.Result) && (cba.ResponseContainer.SingleItem.Data != null) && (null != AllianceManager.CurrentAlliance)) {
        challengeCurreny = cba.ResponseContainer.SingleItem.Data;

        // get latest delta yet to be updated into the coop score
        foreach (var kvpair in _challenges) {
          CoopChallenge challenge = kvpair.Value as CoopChallenge;

          // build key for gem/premix/coins
          string personalCurrencyName = kPlayerEventCurrency + challenge.protoData.guildCurrencyName;
          string coopCurrencyName = kCoopEventCurrency + challenge.protoData.guildCurrencyName;

          // get current delta of personal score (we use personal score because when the webservice call ended, user can reach another milestone.)
          object scoreObject = 0;
          challengeCurreny.TryGetValue(personalCurrencyName, out scoreObject);
          // For example, a local score of 120 and a server value of 100 give a delta of 20.
          int deltaToUpdate = challenge.CurrentPlayerScore - Convert.ToInt32(scoreObject);

          // update both Player scores and Coop scores
          if (deltaToUpdate > 0) {
            playerCurrencyToUpdate.Add(new Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters(personalCurrencyName, deltaToUpdate, "Update"));
            // The alliance amount includes lastFailedDelta. With a delta of 20 and nothing
            // carried, 20 is sent and lastFailedDelta becomes 20. If the alliance call then fails
            // and 5 more points come later, the next poll sends 5 + 20 = 25. The carried amount is
            // sent only alongside a new positive delta.
            coopCurrencyToUpdate.Add(new Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters(coopCurrencyName, deltaToUpdate + challenge.lastFailedDelta, "Update"));

            // add flat delta
            challenge.lastFailedDelta += deltaToUpdate;
          } else {
            // always sync in case gem drops
            challenge.CurrentPlayerScore = Convert.ToInt32(scoreObject);
          }
        }

        // currency transaction
        if (playerCurrencyToUpdate.Count > 0) {
          AllianceManager.PerformPlayerCurrencyTransaction(playerCurrencyToUpdate, result => {
            if (Legacy.Wellezo.Dravalin.GuildsV2.Result.OKAY == result.Result) {
              AllianceManager.PerformGuildCurrencyTransactions(coopCurrencyToUpdate, result2 => {
                if (Legacy.Wellezo.Dravalin.GuildsV2.Result.OKAY == result2.Result) {
                  foreach (var kvpair in _challenges) {
                    CoopChallenge challenge = kvpair.Value as CoopChallenge;
                    // Both uploads succeeded, so nothing is carried over.
                    challenge.lastFailedDelta = 0;
                  }
                }
                // busy is cleared once the guild transaction answers.
                busy = false;
              });
            } else {
              // When the personal upload fails, the carried amounts are reset as well. The
              // personal delta is recomputed from the unchanged server value on the next poll.
              foreach (var kvpair in _challenges) {
                CoopChallenge challenge = kvpair.Value as CoopChallenge;
                challenge.lastFailedDelta = 0;
              }
              busy = false;
            }
          });
        } else {
          busy = false;
        }
      } else {
        busy = false;
      }
    });
  }

  /// <summary>
  /// Copies each member's score for the challenge from the guild metadata into
  /// member.ChallengeScores, using 0 for members not listed. The callback runs in every case: at
  /// once when there is no alliance, otherwise after the response, whether or not the request
  /// succeeded.
  /// </summary>
  public static void SetEventPointsForCoopMember(string challengeId, System.Action callback) {
    if (null == AllianceManager.CurrentAlliance) {
      if (null != callback) {
        callback();
      }

      return;
    }
    Legacy.Wellezo.Dravalin.GuildsV2.Guild.Meta.GetSubset(AllianceManager.CurrentAlliance.Id, "challenges", delegate (Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs<Legacy.Wellezo.Dravalin.GuildsModelV2.GenericDataModel> cba) {
      if ((Legacy.Wellezo.Dravalin.GuildsV2.Result.OKAY == cba.Result) && (cba.ResponseContainer.SingleItem.Data != null) && (null != AllianceManager.CurrentAlliance)) {
        Dictionary<string, object> challengesDict = cba.ResponseContainer.SingleItem.Data.GetDictionary("challenges");
        if (null != challengesDict) {
          Dictionary<string, object> challengeDict = challengesDict.GetDictionary(challengeId);
          if (null != challengeDict) {
            var memberScore = challengeDict.GetDictionary("memberscores");
            if (null != memberScore) {
              foreach (var member in AllianceManager.CurrentAlliance.Members) {
                member.ChallengeScores[challengeId] = memberScore.GetOrDefault(member.Id, 0);
              }
            }
          }
        }
      }

      if (null != callback) {
        callback();
      }
    });

  }

  /// <summary>
  /// Nests each challenge's own save data under its id inside a "challenges" entry, the shape
  /// RestoreFromBlobData reads back.
  /// </summary>
  public BlobSaveDictionary GetBlobDataToSave() {
    BlobSaveDictionary saveDictionary = new BlobSaveDictionary();
    BlobSaveDictionary challengesDictionary = new BlobSaveDictionary();
    saveDictionary.Add("challenges", challengesDictionary);

    foreach (var item in _challenges) {
      var keyValue = item.Key;
      var challenge = (item.Value as CoopChallenge).GetBlobDataToSave();
      challengesDictionary.Add(keyValue, challenge);
    }

    return saveDictionary;
  }

  /// <summary>
  /// Rebuilds the list from saved data; entries whose proto can no longer be found get a null id
  /// and are dropped. A restored ended challenge with no recorded state is recorded as Ended, so it
  /// does not raise the completion event.
  /// </summary>
  public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
    _challenges.Clear();
    var challengesDictionary = membersAndValues.GetDictionary("challenges");

    if (null != challengesDictionary) {
      foreach (var item in challengesDictionary) {
        var dictionary = item.Value as Dictionary<string, object>;
        var newChallenge = new CoopChallenge();
        newChallenge.RestoreFromBlobData(dictionary);

        if (!string.IsNullOrEmpty(newChallenge.id)) {
          _challenges.Add(newChallenge.id, newChallenge);

          if (!_challengePreviousStates.ContainsKey(newChallenge.id)) {
            _challengePreviousStates.Add(newChallenge.id, (int)newChallenge.challengeState);
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns null for anything that is not a CoopChallenge.
  /// </summary>
  public static CoopChallenge ObjectToCoopChallenge(object o) {
    return o as CoopChallenge;
  }


  /// <summary>
  /// Picks the ended challenge with the latest expTime among those with a nonzero coop score;
  /// returns null if there is none.
  /// </summary>
  public CoopChallenge FindLastExpiredChallenge() {
    if (null == _challenges) {
      return null;
    }

    CoopChallenge lastChallenge = null;

    foreach (var kvp in _challenges) {
      CoopChallenge challenge = kvp.Value as CoopChallenge;
      if (null != challenge && challenge.challengeState == CoopChallenge.State.Ended && challenge.CurrentCoopScore != 0) {
        if (null == lastChallenge || challenge.expTime > lastChallenge.expTime) {
          lastChallenge = challenge;
        }
      }
    }

    return lastChallenge;
  }

  /// <summary>
  /// ZRT number should be set to output from 0 to 100 so the bonus can be between 0% to 100%.
  /// </summary>
  /// <param name="expression"></param>
  /// <returns></returns>
  private static double getZRuntimeValue(string expression) {
    // get list
    List<string> list = SVZRuntime.GetList(expression);
    if (null == list) {
      return 0;
    }

    // determine the value based on alliance ID
    if (null == AllianceManager.CurrentAlliance) {
      return 0;
    }

    int listCount = list.Count;
    int subIndex = (int.Parse(AllianceManager.CurrentAlliance.Id) % listCount);
    if (null == list[subIndex]) {
      return 0;
    }

    return double.Parse(list[subIndex]) / 100d;
  }

  /// <summary>
  /// Computes the goal for a new challenge from how the last ended challenge went, and also
  /// refreshes both adjustment fields. With no such challenge, the base is days times points per
  /// day times member count, scaled by the first-goal adjustment: for example, 3 × 100 × 20 × (1 +
  /// 0.1) = 6600.
  /// </summary>
  public long getChallengeBoostScore() {
    CoopChallenge event1 = null;
    event1 = FindLastExpiredChallenge();

    long eventCurrScore;
    int numDays = (int)PelneVexDatabase.GetSetting("NumDays");
    int pointsPerDay = (int)PelneVexDatabase.GetSetting("PointsPerDay");
    long numMembers = 0;
    if (null != AllianceManager.CurrentAlliance) {
      numMembers = AllianceManager.CurrentAlliance.MemberCount;
    }

    GoalAdjustment = getZRuntimeValue(RUNTIME_GOAL_ADJ);
    FirstGoalAdjustment = getZRuntimeValue(FIRST_GOAL_ADJ);

    if (null == event1) {
      eventCurrScore = 0;
    } else {
      eventCurrScore = (long)event1.CurrentCoopScore;
    }

    if (null == event1 || eventCurrScore == 0) {
      return (long)(numDays * pointsPerDay * numMembers * (1 + FirstGoalAdjustment));
    }

    if (eventCurrScore < 0) {
      return 0;
    } else if (eventCurrScore > 0 && eventCurrScore < 0.5 * event1.goalScore) {
      return (long)(System.Math.Max(300, event1.goalScore * 0.5 * (1 + GoalAdjustment)));
    } else if (eventCurrScore >= 0.5 * event1.goalScore && eventCurrScore < event1.goalScore) {
      return (long)(event1.CurrentCoopScore * (1 + GoalAdjustment));
    } else {
      return (long)((event1.goalScore / ((double)event1.finishTime / (double)(event1.protoData.duration.EvaluateOrDefault(3 * SVTime.SECONDS_PER_DAY)))) * (1 + GoalAdjustment));
    }
  }

  public void ResetRemoteCurrenciesByGroup(string groupId) {
  }
}

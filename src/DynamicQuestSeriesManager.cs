/*
 * Keeps one dynamic quest series for each series record in the data tables and feeds the quests
 * those series create into the quest manager. Awake registers the component for the user blob,
 * queues start-up initialization and subscribes to RUXManager. Once the feature is on, Update runs
 * a pass about every ten seconds: each series updates, pending quests are added, and fully
 * complete ones are removed. Quest completion and expiry events retire quests from their series,
 * and a series may create its next quest at once. Live quests, their still-active flags and each
 * series' state are saved to and restored from the user blob under short keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicQuestSeriesManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
  public const string DEBUG_FILTER_NAME = "DynamicQuest";
  /// <summary>
  /// Unix time before which Update does nothing; setting it to zero forces the next Update to run a
  /// pass.
  /// </summary>
  private long _nextQuestsCheckTimestamp;
  /// <summary>
  /// Set by InitializeFeature and cleared by DisableFeature; Update compares it with the setting to
  /// switch the feature on or off, and it keeps the series from being built twice.
  /// </summary>
  private bool _initalized;
  private static DynamicQuestSeriesManager _instance;
  /// <summary>
  /// Blob keys: "dq" holds the list of live quests, "ser" maps series id to series state, and "a"
  /// is the still-active flag stored in each quest entry.
  /// </summary>
  private const string CURRENT_QUESTS_BLOB_KEY = "dq";
  private const string SERIES_BLOB_KEY = "ser";
  private const string ACTIVE_QUEST_KEY = "a";
  private SODictionary<DynamicQuestSeries> _series = new SODictionary<DynamicQuestSeries>();
  /// <summary>
  /// Quests this component has handed to the quest manager, keyed by quest id.
  /// </summary>
  private SODictionary<ProtoQuest> _currentDynamicQuests = new SODictionary<ProtoQuest>();
  /// <summary>
  /// Ids of live quests whose completion has not yet been logged with their series; the completion
  /// handler ignores ids missing from this set, so each completion is logged once.
  /// </summary>
  private HashSet<string> _questsStillActive = new HashSet<string>();

  private bool EverythingLoaded
  {
    get
    {
      return SVEntityChunkManager.AllEntitiesLoaded;
    }
  }

  private bool ReadyToUpdateQuests
  {
    get
    {
      return RUXManager.IsInitialized;
    }
  }

  public static DynamicQuestSeriesManager Instance
  {
    get
    {
      return DynamicQuestSeriesManager._instance;
    }
  }

  public static bool IsFeatureEnabled
  {
    get
    {
      // With no setting or no expression the feature counts as on; otherwise the expression
      // decides, with true as its default.
      ProtoSetting setting = PelneVexDatabase.GetSetting("DQIsFeatureEnabled");
      if (setting != null && setting.expressionValue != null)
        return setting.expressionValue.EvaluateOrDefault(true);
      return true;
    }
  }

  public void Awake()
  {
    SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
    SVStartupManager.AddInitializer(new SVInitializerCoroutine(this.StartupInitializer), new object[2]
    {
      typeof (EosManager),
      typeof (ExperimentManager)
    });
    // Only an exact DynamicQuestSeriesManager, not a subclass, and only the first one to wake
    // becomes Instance.
    if (this.GetType() == typeof (DynamicQuestSeriesManager) && DynamicQuestSeriesManager._instance == null)
      DynamicQuestSeriesManager._instance = this;
    // This subscription lasts for the component's life and is removed in OnDestroy, not in
    // DisableFeature.
    RUXManager.RUXInitialized += new Action(this.RUXManager_RUXInitialized);
  }

  private System.Collections.IEnumerator StartupInitializer()
  {
    this.InitializeFeature();
    yield break;
  }

  private void InitializeFeature()
  {
    // When the setting is off nothing is built and _initalized stays false, so Update tries again
    // on a later pass.
    if (DynamicQuestSeriesManager.IsFeatureEnabled)
    {
      SODictionary<ProtoDynamicQuestSeries> byType = PelneVexDatabase.GetSODictionaryByType<ProtoDynamicQuestSeries>(true);
      foreach (ProtoDynamicQuestSeries current in byType.Values)
      {
        this._series.Add(current.id, new DynamicQuestSeries(current, 604800));
      }
      TormeVexNotifications.QuestEvent += new TormeVexNotifications.QuestEventHandler(this.TormeVexNotifications_QuestEvent);
      TormeVexNotifications.QuestCompleteEvent += new TormeVexNotifications.QuestCompleteEventHandler(this.TormeVexNotifications_QuestCompleteEvent);
      TormeVexNotifications.QuestsLoaded += new Action(this.TormeVexNotifications_QuestsLoaded);
      this._initalized = true;
    }
  }

  /// <summary>
  /// Once quests are loaded, each series gets a chance to schedule its notification.
  /// </summary>
  private void TormeVexNotifications_QuestsLoaded()
  {
    foreach (DynamicQuestSeries series in this._series.Values)
      series.TryScheduleNotif();
  }

  private void DisableFeature()
  {
    if (this._currentDynamicQuests != null && this._currentDynamicQuests.Count > 0)
    {
      // The quests are copied to a list first, so the loop does not walk _currentDynamicQuests
      // while RemoveQuest takes entries out of it.
      List<ProtoQuest> questList = new List<ProtoQuest>();
      foreach (ProtoQuest quest in this._currentDynamicQuests.Values)
        questList.Add(quest);
      for (int index = 0; index < questList.Count; ++index)
      {
        // RemoveQuest drops the quest from this component and retires it in its series; the quest
        // manager copy is removed on the next line.
        this.RemoveQuest(questList[index], null);
        SVQuestManager.Instance.RemoveDynamicQuest(questList[index]);
      }
    }
    // Clearing the series lets a later InitializeFeature rebuild them from the data tables.
    this._series.Clear();
    TormeVexNotifications.QuestEvent -= new TormeVexNotifications.QuestEventHandler(this.TormeVexNotifications_QuestEvent);
    TormeVexNotifications.QuestCompleteEvent -= new TormeVexNotifications.QuestCompleteEventHandler(this.TormeVexNotifications_QuestCompleteEvent);
    TormeVexNotifications.QuestsLoaded -= new Action(this.TormeVexNotifications_QuestsLoaded);
    this._initalized = false;
  }

  private void Update()
  {
    // Example: if the last pass set the timestamp to T+10, calls at T+5 or T+10 return early and
    // the first call after T+10 runs.
    if (!this.EverythingLoaded || this._nextQuestsCheckTimestamp >= SVTime.CurrentUnix())
      return;
    if (DynamicQuestSeriesManager.IsFeatureEnabled)
    {
      if (!this._initalized)
        this.InitializeFeature();
      if (this.ReadyToUpdateQuests)
      {
        // Series update first so their pending state is current, then new quests are added, then
        // fully complete ones are removed.
        this.RunUpdates();
        this.TryAddQuests();
        this.TryRemoveQuests();
      }
    }
    else
    {
      if (this._initalized)
        this.DisableFeature();
    }
    // The next check is ten seconds out whatever happened, so a pass that waited on
    // ReadyToUpdateQuests is retried then.
    this._nextQuestsCheckTimestamp = SVTime.CurrentUnix() + 10L;
  }

  private void OnDestroy()
  {
    TormeVexNotifications.QuestEvent -= new TormeVexNotifications.QuestEventHandler(this.TormeVexNotifications_QuestEvent);
    TormeVexNotifications.QuestCompleteEvent -= new TormeVexNotifications.QuestCompleteEventHandler(this.TormeVexNotifications_QuestCompleteEvent);
    TormeVexNotifications.QuestsLoaded -= new Action(this.TormeVexNotifications_QuestsLoaded);
    RUXManager.RUXInitialized -= new Action(this.RUXManager_RUXInitialized);
  }

  private void TormeVexNotifications_QuestCompleteEvent(string questId)
  {
    ProtoQuest quest;
    // Only live quests whose completion hasn't been logged yet go on.
    if (!this.EverythingLoaded || !this._questsStillActive.Contains(questId) || !this._currentDynamicQuests.TryGetValueOfType<ProtoQuest>(questId, out quest))
      return;
    this._questsStillActive.Remove(questId);
    DynamicQuestSeries series;
    if (this._series.TryGetValue(quest.questLine, out series))
      series.LogQuestComplete(quest);
    // A quest that must be tracked after completion stays live until TryRemoveQuests finds it
    // fully complete.
    if (quest.ShouldTrackAfterComplete())
      return;
    this.RemoveQuest(quest, series);
  }

  private void TormeVexNotifications_QuestEvent(string questId, SVQuestEventType eventType)
  {
    ProtoQuest quest;
    // Only expiry matters here; RemoveQuest then tells the series whether the quest had expired.
    if (!this.EverythingLoaded || eventType != SVQuestEventType.EXPIRED || !this._currentDynamicQuests.TryGetValueOfType<ProtoQuest>(questId, out quest))
      return;
    this.RemoveQuest(quest, null);
  }

  private void RUXManager_RUXInitialized()
  {
    if (!this._initalized)
      return;
    // Clearing the throttle makes this Update run a pass at once instead of up to ten seconds
    // later; it still waits for all entities to load.
    this._nextQuestsCheckTimestamp = 0L;
    this.Update();
  }

  public ProtoQuest GetQuestWithId(string id)
  {
    ProtoQuest protoQuest = null;
    this._currentDynamicQuests.TryGetValue(id, out protoQuest);
    return protoQuest;
  }

  public DynamicQuestSeries GetQuestSeriesWithId(string id)
  {
    DynamicQuestSeries series = null;
    this._series.TryGetValue(id, out series);
    return series;
  }

  private void RunUpdates()
  {
    foreach (DynamicQuestSeries series in this._series.Values)
      series.Update();
  }

  private void TryRemoveQuests()
  {
    if (!this.EverythingLoaded)
      return;
    // Quests are collected before any removal, so _currentDynamicQuests does not change during the
    // loop.
    List<ProtoQuest> questList = new List<ProtoQuest>();
    foreach (ProtoQuest quest in this._currentDynamicQuests.Values)
    {
      if (quest.IsFullyComplete())
        questList.Add(quest);
    }
    while (questList.Count > 0)
    {
      // A removal may add a follow-up quest for its series; that quest is not in this list and
      // stays.
      this.RemoveQuest(questList[0], null);
      questList.Remove(questList[0]);
    }
  }

  private void TryAddQuests()
  {
    if (!this.EverythingLoaded)
      return;
    foreach (DynamicQuestSeries series in this._series.Values)
      this.TryAddQuestsForSeries(series);
  }

  private void TryAddQuestsForSeries(DynamicQuestSeries series)
  {
    // IsFeatureEnabled is checked again because RemoveQuest reaches this method too, including
    // from event handlers.
    if (!this.ShouldActivateNewQuest(series) || !DynamicQuestSeriesManager.IsFeatureEnabled)
      return;
    this.ActivateNewQuestForSeries(series);
  }

  private void ActivateNewQuestForSeries(DynamicQuestSeries series)
  {
    // A candidate is added only if it has an id and the quest manager holds no quest with that id,
    // or only a complete one; a rejected candidate is dropped without ConfirmQuest being called.
    ProtoQuest quest = series.CreateQuest();
    if (this.CanAddQuest(quest))
    {
      this.AddQuest(quest, series, false);
      // A save is requested after each quest added here.
      SVGameManager.RequestSaveUserBlob();
    }
  }

  private bool CanAddQuest(ProtoQuest quest)
  {
    if (quest == null || string.IsNullOrEmpty(quest.id))
      return false;
    ProtoQuest quest1 = SVQuestManager.Instance.GetQuest(quest.id);
    return quest1 == null || quest1.runtimeState == ProtoQuestState.Complete;
  }

  private bool ShouldActivateNewQuest(DynamicQuestSeries series)
  {
    return series.IsNewQuestPending();
  }

  private void AddQuest(ProtoQuest quest, DynamicQuestSeries series = null, bool fromBlob = false)
  {
    SVQuestManager.Instance.AddDynamicQuest(quest);
    this._currentDynamicQuests.Add(quest.id, quest);
    // Restored quests get their still-active flag from the saved "a" value in RestoreFromBlobData,
    // not here.
    if (!fromBlob)
      this._questsStillActive.Add(quest.id);
    // Without a given series, the quest's questLine is looked up; a quest with no known series
    // stays live but is never confirmed.
    if (series == null && !this._series.TryGetValue(quest.questLine, out series))
      return;
    series.ConfirmQuest(quest, !fromBlob);
  }

  private void RemoveQuest(ProtoQuest quest, DynamicQuestSeries series = null)
  {
    // The quest leaves this component only; the quest manager copy is untouched here, and
    // DisableFeature removes it separately.
    this._currentDynamicQuests.Remove(quest.id);
    this._questsStillActive.Remove(quest.id);
    if (series == null && !this._series.TryGetValue(quest.questLine, out series))
      return;
    // The quest counts as expired only if it had started (runtimeStartTime above zero) and
    // expired() holds; the series then gets a chance to add its next quest at once.
    series.RetireQuest(quest, quest.runtimeStartTime > 0L && quest.expired(), true);
    this.TryAddQuestsForSeries(series);
  }

  public bool HasQuestBeenSeenRecently(string seriesId, string questId)
  {
    DynamicQuestSeries series = null;
    if (this._series.TryGetValue(seriesId, out series))
      return series.HasQuestBeenSeenRecently(questId);
    return false;
  }

  public BlobSaveDictionary GetBlobDataToSave()
  {
    BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
    // Empty collections are left out, so with nothing live and no series the result is an empty
    // dictionary.
    if (this._currentDynamicQuests.Count > 0)
    {
      BlobSaveList blobSaveList = new BlobSaveList();
      foreach (ProtoQuest current in this._currentDynamicQuests.Values)
      {
        BlobSaveDictionary questBlobData = current.GetQuestBlobData();
        // Each quest's own blob data is extended with its still-active flag.
        questBlobData.Add("a", this._questsStillActive.Contains(current.id));
        blobSaveList.Add(questBlobData);
      }
      blobSaveDictionary.Add("dq", blobSaveList);
    }
    if (this._series.Count > 0)
    {
      BlobSaveDictionary blobSaveDictionary1 = new BlobSaveDictionary();
      foreach (DynamicQuestSeries current in this._series.Values)
      {
        blobSaveDictionary1.Add(current.Id, current.GetBlobDataToSave());
      }
      blobSaveDictionary.Add("ser", blobSaveDictionary1);
    }
    return blobSaveDictionary;
  }

  public void RestoreFromBlobData(Dictionary<string, object> ht)
  {
    // Quests are added only when their questLine names a series that already exists, so
    // InitializeFeature must have run first or restored quests are skipped.
    List<Dictionary<string, object>> list = ht.GetList<Dictionary<string, object>>("dq");
    if (list != null && list.Count > 0)
    {
      for (int index = 0; index < list.Count; ++index)
      {
        ProtoQuest quest = new ProtoQuest();
        Dictionary<string, object> blobData = list[index];
        quest.RestoreQuestFromBlob(blobData);
        // The quest manager restored the quest with its state and progress: the series goes on with that copy.
        quest = SVQuestManager.Instance.GetQuest(quest.id) ?? quest;
        // A saved entry with no "a" flag counts as still active.
        if (blobData.GetOrDefault("a", true))
          this._questsStillActive.Add(quest.id);
        DynamicQuestHelpers.ValidateAndFix(quest);
        DynamicQuestSeries series;
        if (!string.IsNullOrEmpty(quest.id) && this._series.TryGetValue(quest.questLine, out series))
          this.AddQuest(quest, series, true);
      }
    }
    Dictionary<string, object> dictionary = ht.GetDictionary<string, object>("ser");
    // A series with no saved entry keeps its fresh state.
    foreach (DynamicQuestSeries current in this._series.Values)
    {
      Dictionary<string, object> ht1 = dictionary.GetDictionary<string, object>(current.Id);
      if (ht1 != null)
        current.RestoreFromBlobData(ht1);
    }
  }
}

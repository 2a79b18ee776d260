/*
 * A construction stage that completes after a fixed build time, or at once when the player pays to
 * rush it. Setup stores the building's proto data and configures the `FastFinish` component with
 * the premium currency and the acceleration cost. `OnActivated` records the start time unless a
 * loaded one exists, wires the `FastFinish` callbacks and schedules a "building ready" local
 * notification. `ActiveUpdate` ticks `FastFinish` and completes the stage once `EndTime` has
 * passed. A rush raises the static `OnFastFinish`, marks later stages to be skipped, cancels the
 * notification and completes the stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeConstructionStage : ConstructionStage
{
    [SerializeField]
    public FastFinish _fastFinish;

    public FastFinish FastFinish
    {
        get { return _fastFinish; }
        set { _fastFinish = value; }
    }

    public delegate void FastFinishHandler(string currency, int amount, string itemId, int remainingSeconds);
    /// <summary>
    /// The event is static, so its subscribers hear about rushes from every construction stage;
    /// `RaiseFastFinish` skips the call when nobody is subscribed.
    /// </summary>
    public static event FastFinishHandler OnFastFinish;
    private static void RaiseFastFinish(string currency, int amount, string itemId, int remainingSeconds)
    {
        if (OnFastFinish != null)
        {
            OnFastFinish(currency, amount, itemId, remainingSeconds);
        }
    }

    public long EndTime
    {
        // Example: a start time of 1000 and a `constructionTimeSeconds` of 300 give 1300. Before
        // Setup has stored the proto data, `EndTime` is 0.
        get { return (_protoData != null) ? startTime + _protoData.constructionTimeSeconds : 0; }
    }

    private IProtoMultiStageBuilding _protoData;
    private string _buildingId;
    private long startTime = 0;

    public override void Setup(IProtoMultiStageBuilding protoData)
    {
        _protoData = protoData;
        // The proto data must also be a `ProtoData`, because its id, name token and name are read
        // through that cast.
        _buildingId = (protoData as ProtoData).id;
        Dictionary<string, object> tokens = new Dictionary<string, object>();
        tokens["itemName"] = (protoData as ProtoData).GetItemNameToken();

        string itemName = (protoData as ProtoData).GetItemName();

        _fastFinish.Setup("FastFinish_Constructing", (string)PelneVexDatabase.GetSetting("HardCostCurrency"),
            protoData.constructionAccelerationCashCost, tokens, null, itemName, false);

    }

    public override void OnInteract()
    {
        ShowPayToRushDialog();
    }

    protected override string saveName
    {
        get { return "time"; }
    }

    public override void Save(Dictionary<string, object> data)
    {
        base.Save(data);

        // Save and Load both work on the dictionary returned by `GetData`, not on the one passed
        // in, so `startTime` sits under this stage's own entry.
        data = GetData(data);

        data["startTime"] = startTime;
    }
    
    

    public override void Load(Dictionary<string, object> data)
    {
        base.Load(data);

        data = GetData(data);

        // A save without "startTime" keeps the current value, which is 0 on a fresh stage, so
        // `OnActivated` then stamps the current time.
        startTime = data.GetOrDefault("startTime", startTime);
    }

    protected override void ActiveUpdate()
    {
        _fastFinish.CustomUpdate();

        // Once the end time is reached or passed, the stage completes on the next active update.
        if (SVTime.SecondsUntil(EndTime) <= 0)
        {
            CompleteStage();
        }
    }

    protected override void OnActivated()
    {
        // A start time of 0 or less means the build has not started. A loaded start time is kept,
        // so the build time keeps counting across sessions.
        if (startTime <= 0)
        {
            startTime = SVTime.CurrentUnix();
        }

        FastFinish fastFinish = _fastFinish;
        // The rush pays for this stage however its prompt opens (the pick, a tap on the site, a
        // tutorial's forced fast finish).
        fastFinish.OnFastFinish = OnPayToRush;
        fastFinish.SetupPick(transform, "currency_quicksand.psd", ShowPayToRushDialog, null, FastFinish.FastFinishType.CONSTRUCTION);
        // The fast finish treats the stage as idle whenever it is not active.
        fastFinish.IsIdle = delegate (out bool isIdle) {
            isIdle = !IsActive;
        };
        // Gives the fast finish the same end time as `EndTime`: the start time plus the build
        // duration.
        fastFinish.GetTime = delegate (out int duration, out long endTime) {
            duration = _protoData.constructionTimeSeconds;
            endTime = startTime + duration;
        };

        SetLocalNotif();
    }

    private void ShowPayToRushDialog()
    {
        // The rush callback is set again right before the prompt opens, so confirming always
        // completes this stage.
        _fastFinish.OnFastFinish = OnPayToRush;
        _fastFinish.SetupFastFinishType(FastFinish.FastFinishType.CONSTRUCTION);
        _fastFinish.ShowFastFinishPrompt("UIPrefabFolder/PickWindowFastFinish");
    }

    private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
    {
        RaiseFastFinish((string)PelneVexDatabase.GetSetting("HardCostCurrency"), finishCost, _buildingId, remainingSeconds);
        // Paying to rush also marks the remaining stages to be skipped.
        _skipSubsequentStages = true;
        CancelLocalNotif();
        CompleteStage();
    }

    private void SetLocalNotif()
    {
        // Any earlier notification is cancelled first, so rescheduling never queues it twice; both
        // methods build the same key from the proto id.
        CancelLocalNotif();

        // A build time of zero schedules no notification.
        if (_protoData.constructionTimeSeconds > 0)
        {
            string protoDataId = ((ProtoData)_protoData).id;
            string notifKey = "building_ready_" + protoDataId;
            LocalNotificationManager.Instance.AddBatchedNotification(LocalNotifBatch.NotifBatchId.building_ready, 0, notifKey, protoDataId, EndTime);
        }
    }

    private void CancelLocalNotif()
    {
        string protoDataId = ((ProtoData)_protoData).id;
        string notifKey = "building_ready_" + protoDataId;
        LocalNotificationManager.Instance.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.building_ready, 0, notifKey);
    }
}

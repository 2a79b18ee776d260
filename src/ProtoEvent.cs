/// <summary>
/// Defines a timed event record for protobuf-net, with phases, start, end and last-chance buy time
/// expressions, and an expression for the leaderboard tier. It also holds prefab and dialog
/// resource names, bonus quest ids, gem tabs, a points item id and a parent event id. The
/// class-level ProtoEventValidator attribute sits beside the contract attribute, and several string
/// members carry their own resource path validators.
/// </summary>
[ProtoEventValidator, ProtoBuf.ProtoContract]
public class ProtoEvent : ProtoData
{
    /// <summary>
    /// Each value is identified in the bytes by its tag number, not its name, so renaming a member
    /// keeps old data readable but renumbering it does not. Tags here skip 3, 10 to 12, 17 and 22.
    /// </summary>
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoPhase[] phases;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    [ResourcePathValidator]
    public string buildingPrefabName;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public ProtoExpression startTime;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public ProtoExpression endTime;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    [ResourcePathValidator]
    public string managerDialogName;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    [ResourcePathValidator]
    public string rewardDialogName;
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    [ResourcePathValidator]
    public string hudPrefab;
    [ProtoBuf.ProtoMember(13, IsRequired = false)]
    public int levelUnlock;
    [ProtoBuf.ProtoMember(14, IsRequired = false)]
    [ResourcePathArrayValidator]
    public string eventBuildingsPrefabNames;
    [ProtoBuf.ProtoMember(15, IsRequired = false)]
    public string statsId;
    [ProtoBuf.ProtoMember(16, IsRequired = false)]
    [ResourcePathValidator]
    public string lockContentPrefab;
    [ProtoBuf.ProtoMember(18, IsRequired = false)]
    public ProtoEventGemTab[] gemTabs;
    [ProtoBuf.ProtoMember(19, IsRequired = false)]
    public string leaderboardKey;
    [ProtoBuf.ProtoMember(20, IsRequired = false)]
    public string eventClassType;
    [ProtoBuf.ProtoMember(21, IsRequired = false)]
    public ProtoExpression leaderboardTierSelector;
    /// <summary>
    /// The plain string arrays, such as these quest ids, have no reference validator here, unlike
    /// the id members in ProtoAchievement.
    /// </summary>
    [ProtoBuf.ProtoMember(23, IsRequired = false)]
    public string[] bonusQuestIds;
    [ProtoBuf.ProtoMember(24, IsRequired = false)]
    public string cleanupDialogName;
    [ProtoBuf.ProtoMember(25, IsRequired = false)]
    public string boostPurchaseDialogName;
    [ProtoBuf.ProtoMember(26, IsRequired = false)]
    public string bonusQuestRewardDialogName;
    [ProtoBuf.ProtoMember(27, IsRequired = false)]
    public ProtoExpression lastChanceBuyTime;
    [ProtoBuf.ProtoMember(28, IsRequired = false)]
    public bool showHUDAndGEMWhenComplete;
    [ProtoBuf.ProtoMember(29, IsRequired = false)]
    public string eventPointsItemId;
    [ProtoBuf.ProtoMember(30, IsRequired = false)]
    public string parentEventId;
    [ProtoBuf.ProtoMember(31, IsRequired = false)]
    [ResourcePathValidator]
    public string offerCardPrefab;
    [ProtoBuf.ProtoMember(32, IsRequired = false)]
    public bool isDeprecated;

    public ProtoEvent()
    {
    }
}

/// <summary>
/// Shows the reward of a bonus quest in a dialog. Initialize keeps the first model only when it is
/// a ProtoEventV2BonusQuest. Each getter then looks up that quest's loot table by lootTableId on
/// every read and returns its icon, name or description.
/// </summary>
[Unbindable]
public class EventV2_BonusQuestRewarDialogViewModel : EventV2_ContextViewModel
{
    private ProtoEventV2BonusQuest _bonusQuest = null;

    public EventV2_BonusQuestRewarDialogViewModel() : base() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        
        // Any other model list returns early and leaves _bonusQuest null, so each getter returns
        // string.Empty.
        if (models.Length < 1 || !(models[0] is ProtoEventV2BonusQuest))
        {
            return;
        }

        _bonusQuest = models[0] as ProtoEventV2BonusQuest;
    }

    public string getRewardIcon
    {
        get
        {
            string qIcon = string.Empty;
            // A lookup runs only when a quest was set and its lootTableId is not null or empty;
            // otherwise the icon stays string.Empty. The name and description getters use the same
            // check.
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable qLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                qIcon = qLootTable.GetLootTableIcon();
            }
            return qIcon;
        }
    }

    public string getRewardName
    {
        get
        {
            string qName = string.Empty;
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable qLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                qName = qLootTable.GetItemName();
            }
            return qName;
        }
    }

    public string getRewardDescription
    {
        get
        {
            string qDescription = string.Empty;
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable qLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                qDescription = qLootTable.GetItemDescription(null);
            }
            return qDescription;
        }
    }
}

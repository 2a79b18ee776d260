using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// Either item with amount, or lootTable, describes what is granted. Rewards that share a groupId
/// compete, and only one of them is awarded.
/// </summary>
[ProtoContract]
public class ProtoQuestReward
{
    [ProtoMember(1, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, typeof(IProtoMarketItem))]
    public string item;

    [ProtoMember(2, IsRequired = false)]
    public int amount;

    [ProtoMember(4, IsRequired = false)]
    public string groupId; //only one reward from each group will be awarded(random based on share)

    [ProtoMember(5, IsRequired = false)]
    public string lootTable;//the loot table id can be used instead of a string if the reward is actually a loot table. We will use this loot table to generate the quest reward.

    [ProtoMember(6, IsRequired = false)]
    public bool ignoreStorageLimit; // force grant the reward even if it exceeds the current storage limit.
    
    /// <summary>
    /// This parameterless constructor is used when deserializing.
    /// </summary>
    public ProtoQuestReward() { }

    public ProtoQuestReward(string item, int amount)
    {
        this.item = item;
        this.amount = amount;
    }
}

/// <summary>
/// Matched to rewards through ProtoQuestReward.groupId and looked up by id or shortKey on
/// ProtoQuest.
/// </summary>
[ProtoContract]
public class ProtoQuestGroup
{
    [ProtoMember(1, IsRequired = false)]
    public string id;//identifier for the chance group

    [ProtoMember(2, IsRequired = false)]
    public ProtoExpression requirements; // if this is specified then this is the only group that will generate a die for the whole group.

    [ProtoMember(3, IsRequired = false)]
    [IconReferenceValidator]
    public string icon; // loot table icon art

    [StringReferenceValidator("Dialogs", 0, true)]
    [ProtoMember(4, IsRequired = false)]
    public string locKey; //Loot table title

    [ProtoMember(5, IsRequired = false)]
    public string shortKey; // Loot table markdown key if surrounded in braces. ie {sheepReward} is the shortKey in most quests

    [ProtoMember(6, IsRequired = false)]
    public ProtoExpression visibleExpression; // if this expression evaluates to true AND requirements are satisfied renk this reward.
}

[ProtoContract]
[ProtoQuestValidator]
public class ProtoQuest : ProtoData
{ //ASSETS:: any references to assets need an  // [ReferenceValidator(typeof(AssetRegistry)] 

    //True if the quest should be visible
	[ProtoMember(2, IsRequired = false)]
	public bool visible;

    //Expression that determines if a qwuest is valid for starting
    [ProtoMember(3, IsRequired = false)]
	public ProtoExpression requirements;

    //Reference to a parent quest
    [ProtoMember(4, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoQuest))]
    public string spawnsFrom;

    //Quest line this quest belongs to, used to fetch the next quest in the line
    [ProtoMember(5, IsRequired = false)]
	public string questLine;

    // how long the user has to complete the quest before it goes away.
    [ProtoMember(8, IsRequired = false)]
	public int durationSeconds;

    //Expression to refine if the quest can start in relation to other quests
    [ProtoMember(9, IsRequired = false)]
    public ProtoExpression startAfter;

    //Expression for the maximum time before the quest must be seen and interacted with, will be ignored if it evaluates false or null
    [ProtoMember(10, IsRequired = false)]
    public ProtoExpression startBy;

    //Expression for the maximum time for the quest to be complete, will be ignored if it evaluates false or null
    [ProtoMember(11, IsRequired = false)]
    public ProtoExpression finishBy; 

    // the list of subtasks in the quest. Will all be completed when the quest is complete.
    [ProtoMember(12, IsRequired = false)]
	public ProtoQuestTask[] tasks;

    //Determine it a intro dialog exists for the quest or not
    [ProtoMember(14, IsRequired=false)]
	public bool showIntroDialog;

    //The contenct for the intro dialog of this quest
	[ProtoMember(15, IsRequired = false)]
    [ResourcePathValidator]
    public string introDialog;

    //The content for a progress dialog for this quest
	[ProtoMember(16, IsRequired = false)]
    [ResourcePathValidator]
    public string progressDialog;

    //The content for when the quest is complete
	[ProtoMember(17, IsRequired = false)]
    [ResourcePathValidator]
    public string completeDialog;

    //The quest dialog used when the quest's timer is about to end
	[ProtoMember(18, IsRequired = false)]
    [ResourcePathValidator]
    public string expiringDialog;

    //The quest dialog used when the quest's timer has ran out
	[ProtoMember(19, IsRequired = false)]
    [ResourcePathValidator]
    public string expiredDialog;

    //Reference to a quest specific Icon that can be used in UI
	[ProtoMember(23, IsRequired = false)]
    [IconReferenceValidator]
    public string questIcon;

	[ProtoMember(25, IsRequired = false)]
	public string giverName;

    //Only used for quests that are marked to automatically start when available (EG: for quest lines and story arcs)
	[ProtoMember(26, IsRequired = false)]
	public bool autoStart;

    //Determines if the quest should spawn its story literals on its own without triggering the quest, mostly used for optional quests.
    [ProtoMember(27, IsRequired=false)]
	public bool autoSpawn;


    //PelneVexActions that are trigger when a quest is started
    [ProtoMember(28, IsRequired = false)]
    public PelneVexAction[] onStartActions;

    //PelneVexActions that are trigger when a quest is completed
    [ProtoMember(29, IsRequired = false)]
    public PelneVexAction[] onCompleteActions;


    //Determines if the quest should complete itself when things are finished, mostly used for objective based quests
    [ProtoMember(30, IsRequired = false)]
	public bool autoComplete;


    //The quest specific intro animation for the quest giver 
	[ProtoMember(31, IsRequired = false)]
	public string giverIntroAnimation;

    //The quest specific progress animatoon for the questgiver
	[ProtoMember(32, IsRequired = false)]
	public string giverProgressAnimation;

    //The quest specific completion animation for the quest giver
	[ProtoMember(33, IsRequired=false)]
	public string giverCompletionAnimation;

    //The SFX id that should be played when the quest completes
	[ProtoMember(34, IsRequired = false)]
	public string completeSoundId;

    //The quest rewards to be grantes on quest completion
	[ProtoMember(35, IsRequired = false)]
	public ProtoQuestReward[] rewards;

    //The icon to be used in timer display (like seasonal events)
	[ProtoMember(37, IsRequired = false)]
    [IconReferenceValidator]
    public string timerIcon;

    //Determines the background art for the quest log cell of this quest
    [ProtoMember(38, IsRequired = false)]
    [IconReferenceValidator]
    public string questLogCellBackground;

    //The reward groups of the quest
    [ProtoMember(39, IsRequired = false)]
	public ProtoQuestGroup[] rewardGroups;

    //Determines when the UI shold show this quest as part of the log
    [ProtoMember(41, IsRequired = false)]
    public ProtoExpression showInUI;

    //Determines if the hud timer should be sepecifically used for this quest or not
    [ProtoMember(42, IsRequired = false)]
    public bool showQuestHudTimer;

    //Determines if the quest should display a pop for expiring or only shortly avait its response
    [ProtoMember(43, IsRequired = false)]
    public bool autoPopExpiring;

    //Determines that the quest should display a pop for expiring or only shortly await its response
    [ProtoMember(44, IsRequired = false)]
    public bool autoPopExpired;

    //Determines if the quest should parent the duration timer to the start time of its parent quest instead of itself
    [ProtoMember(45, IsRequired = false)]
    public bool inheritStartTime;

    //Specific override for the log celss backgrounds (used mostly for the key tutorial)
    [ProtoMember(46, IsRequired = false)]
    public float questLogCellBGScaleOverride;

    //Determines if the current quest is part of the special FTUE story line (currently not used?)
    [ProtoMember(47, IsRequired = false)]
    public bool isFTUE;

    //Determines if the quest should invisivblt compete on completion or if a dialog should show
    [ProtoMember(48, IsRequired = false)]
    public bool invisibleAutoComplete;

    // Determines if no dialog should be shown when expiring.
    [ProtoMember(49, IsRequired = false)]
    public bool expireSilently;

    // Determines if quest should be marked complete when it expires.
    [ProtoMember(50, IsRequired = false)]
    public bool markCompleteOnExpire;

    // Priority of this quest in the log (higher numbers go to the top)
    // The priority of quests is determined in the c# code with their class constructors.
    // The "child" overrides the constructor of its "parent".
    // So really this logPriority doesn't do... much.
    [ProtoMember(51, IsRequired = false)]
    public int logPriority;

    // This is the SVContentManager id for an Icon
    [ProtoMember(52, IsRequired = false)]
    public string rewardIconOverride;

    // This should be a loc key
    [ProtoMember(53, IsRequired = false)]
    public string rewardTextOverride;

    // should the duration for the timer be resumed when first spotted in quest log
    // e.g. for hard cash objective after new game maib has spawned
    [ProtoMember( 54, IsRequired = false )]
    public bool resetTimerOnFirstSight;

    // Don't repop on game load.
    [ProtoMember( 55, IsRequired = false )]
    public bool showAfterCompleteUntilExpire;

    // Quick check for if the quest is Story Moment
    [ProtoMember( 56, IsRequired = false)]
    public bool isStoryMoment;

    // Use a unique quest log cell prefab just for this quest
    [ProtoMember( 57, IsRequired = false )]
    public string questLogCellPrefab;

    /// <summary>
    /// Can be specified in tasks delivery tasks: define tasks to consume or keep their items [DEPRECATED: this method is deprecated because intersecting the same item in "tasks" and autoCompleteExpression can result in inconsistent results use the unified answer instead, this field is left for reference]
    /// </summary>
    [ProtoMember( 58, IsRequired = false )]
    public bool consumeTaskItems;

    /// <summary>
    /// optional additional expression checked against progress in tasks like delivery tasks with preferred answers
    /// </summary>
    [ProtoMember( 59, IsRequired = false )]
    public ProtoExpression autoCompleteExpression;

    //story literal spawned from quest, 
    public List<ProtoQuest> spawns;

    // Loot table calculated rewards for the quest.
    public Dictionary<string, int> questLineRewards;
    /// <summary>
    /// Runtime fields are not serialized and start at their defaults on every load.
    /// </summary>
    public int questLineIndex;
    public int questLineCount;

    //Runtime state of the quest
    public ProtoQuestState runtimeState;

    //runtime timers for the quest
    public long runtimeStartTime;
    public long visibleTime;
    public bool logOpenedSinceActivation;

    //All quests spawned from this quest
    public List<string> childQuests;

    //all the rewards from this quest this session
    public List<KeyValuePair<string, int>> lastGrantedRewards;

    //determines if the quest is dynamic or not
    public bool isDynamic;

    //Action sequences
    public SVActionSequence onStartActionSequence = null;
    public SVActionSequence onCompleteActionSequence = null;

    /// <summary>
    /// Empty arrays are used so that callers can iterate without null checks. Deserialization can
    /// still replace them, and GetRewardGroup and GetFirstGroupReward do not guard against null.
    /// </summary>
    public ProtoQuest()
    {
		tasks = new ProtoQuestTask[0];
		rewards = new ProtoQuestReward[0];
        rewardGroups = new ProtoQuestGroup[0];


        //Initialize the action sequences to default empty structure
        onStartActionSequence = null;
        onCompleteActionSequence = null;
    }

    public override string ToString()
    {
        return string.Format("{0} : {1} : {2}", id, runtimeState, runtimeStartTime);
    }

    //Evaluate if the quest is completed, has runtime implications
    public bool AreTasksComplete()
    {
        // A quest whose tasks are null or empty counts as complete.
        if (tasks != null)
        {
            foreach (ProtoQuestTask task in tasks)
            {
                // Progress at or above the amount counts as done. A task with an amount of 0 is
                // always complete.
                if (task.runtimeProgress < task.amount)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first group whose id matches, so a duplicate id is never found. It returns null
    /// when nothing matches, and throws if rewardGroups is null.
    /// </summary>
    public ProtoQuestGroup GetRewardGroup(string groupID)
    {
        foreach (ProtoQuestGroup group in this.rewardGroups)
        {
            if (group.id == groupID)
            {
                return group;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first group whose shortKey matches. A null argument matches a group that has no
    /// shortKey.
    /// </summary>
    public ProtoQuestGroup GetRewardGroupByShortKey(string shortKey)
    {
        foreach (ProtoQuestGroup group in this.rewardGroups)
        {
            if (group.shortKey == shortKey)
            {
                return group;
            }
        }
        return null;
    }

    //get a reward based on a specific group ID
    public ProtoQuestReward GetFirstGroupReward(string groupID)
    {
        // Only the first reward in the group is returned, in array order. The random choice by
        // share is not applied here.
        foreach (ProtoQuestReward r in rewards)
        {
            if (r.groupId == groupID)
            {
                return r;
            }
        }
        return null;
    }
}

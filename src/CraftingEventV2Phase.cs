/*
 * Runtime wrapper around one crafting event phase's data. It resolves the phase quest lazily,
 * builds task and sub-phase wrappers, and derives display values and prices from the loot table
 * and quest: reward icon, name and prefab, the unlock countdown and the buy-through cost.
 * Initialize moves the state from Locked to Unlocked when the unlock expression allows.
 * StartPhaseIfUnlocked then starts the phase quest and every sub-phase quest and sets InProgress,
 * and the reward state later sets Complete. Progress, requirement and cost are read live from the
 * quest tasks' runtime progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CraftingEventV2Phase
{
	public ProtoCraftingEventV2Phase data;

	private CraftingEventV2Manager.EventContext _context;

	public CraftingEventV2SubPhase[] subPhases;
	private ProtoQuest _quest = null;
	
	public CraftingEventV2PhaseTask[] tasks;

	public CraftingEventV2Phase(CraftingEventV2Manager.EventContext context, ProtoCraftingEventV2Phase d)
	{
		_context = context;
		data = d;
		// With null data or an empty phase quest id, tasks and subPhases stay null; a present
		// quest id with no sub-phase ids gives an empty sub-phase array.
		if (data != null)
		{
			if (!string.IsNullOrEmpty(data.phaseQuestId))
			{
				// Create tasks.
				this.tasks = new CraftingEventV2PhaseTask[this.quest.tasks.Length];
				for(int i = 0; i < this.quest.tasks.Length; i++)
				{
					this.tasks[i] = new CraftingEventV2PhaseTask(this.quest.tasks[i]);
				}

				if (data.subPhaseQuestIds != null)
				{
					subPhases = new CraftingEventV2SubPhase[data.subPhaseQuestIds.Length];
					for(int i=0; i<data.subPhaseQuestIds.Length; i++)
					{
						subPhases[i] = new CraftingEventV2SubPhase(data.subPhaseQuestIds[i], i);
					}
				}
				else
				{
					subPhases = new CraftingEventV2SubPhase[0];
				}
			}
		}
	}
	
	public void Initialize()
	{
		if (state == PhaseStates.Locked)
		{
			// Only a Locked phase is touched. An empty unlock expression unlocks it at once, and a
			// non-empty one unlocks it when it evaluates true, with true as its default.
			if (data.unlockExpression.IsNullOrEmpty() || data.unlockExpression.EvaluateOrDefault(true))
			{
				state = PhaseStates.Unlocked;
			}
		}
	}
	
	public ProtoQuest quest
	{
		get {
			// Cached after the first lookup; a null result is looked up again on every read.
			if (_quest == null) {
				_quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(data.phaseQuestId);
			}
			return _quest;
		}
	}
	
	public ProtoCraftingEventV2AdaptiveTuning adaptiveTuning
	{
		get {
			return (data == null) ? null : data.adaptiveTuning;
		}
	}

	public string phaseId
	{
		get {
			return (data == null) ? null : data.phaseId;
		}
	}
	
	public string phaseQuestId
	{
		get {
			return (data == null) ? null : data.phaseQuestId;
		}
	}

	public Dictionary<string, int> potentialRewards
	{
		get {
			var args = new LootArgs(data.rewardsLootTableId);
			return LootTableManager.Instance.GetPotentialRewards(args);
		}
	}

	public Dictionary<string, int> rewards
	{
		get {
			return LootTableManager.Instance.PeekDoobers(data.rewardsLootTableId);
		}
	}

	public int unlockPrice
	{
		get {
			return (data == null) ? 0 : data.unlockPrice;
		}
	}

	public string unlockTimeLeft
	{
		get {
			if (data == null)
			{
				return "0";
			}
			
			long currentUnixTime = SVTime.CurrentUnix();
			// A quest with no start time evaluates to now, so the difference is zero. Negative
			// differences are clamped to zero before formatting, so a start 90 seconds ago shows
			// as zero time left.
			long startTIme = ((long)quest.startAfter.EvaluateOrDefault(currentUnixTime));
			long diff = startTIme - currentUnixTime;
			return SVTime.SecondsAsFormattedString((int)Mathf.Max(0, diff), 2, "dhms%");
		}
	}

	public int buyThroughCost
	{
		get {
			var price = 0;
			foreach(var task in quest.tasks)
			{
				// Each unfinished task costs its hard cash minus a share proportional to its
				// progress, in integer arithmetic: hard cash 100 with 3 of 10 done gives 100 -
				// 300/10 = 70. Finished tasks cost nothing.
				var pPerUnit = task.hardCash;
				var finished = (task.runtimeProgress>=task.amount);

				if (!finished)
				{
					var discountApplied = (task.runtimeProgress * pPerUnit) / task.amount;
					pPerUnit -= discountApplied;
				}
				else
				{
					pPerUnit = 0;
				}

				price += pPerUnit;
			}
			// The summed price is then discounted and rounded up: 70 with a 0.2 discount becomes
			// ceil(56.0) = 56.
			price = Mathf.CeilToInt(price * (1.0f-buyThroughDiscount));
			return price;
		}
	}
	
	private float buyThroughDiscount
	{
		get
		{
			float discount = data.buyThroughDiscount;

			string experimentKeyPrice = "fv2m_" + _context.ID.ToLower() + "_UIcompletephasepricing_system";

			// Variant 2 of the pricing experiment replaces the data discount with the parsed EOS
			// value times 0.1, so "3" gives 0.3; an unparsable value keeps the data discount.
			if (ExperimentManager.Instance.GetExperimentVariant(experimentKeyPrice) == 2)
			{
				string sDiscount = EosManager.Instance.GetExperimentVariant("fv2m_" + _context.ID.ToLower() + "_UIcompletephasepricing_eos");
				float fDiscount;
				if (float.TryParse(sDiscount, out fDiscount))
				{
					discount = fDiscount * 0.1f;
				}
			}

			return discount;
		}
	}

	PhaseStates _state;
	public PhaseStates state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}

	public string rewardIcon
	{
		get {
			string icon = null;
			if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId)) {
				var lootTableProto = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
				if (lootTableProto!=null) {
					icon = lootTableProto.icon;
				}
			}
			// Falls back to the icon of the first peeked reward when the loot table gives none.
			if (string.IsNullOrEmpty(icon)) {
				icon = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(rewards.FirstOrDefault().Key).icon;
			}
			return icon;
		}
	}
	
	public string rewardName
	{
		get {
			string name = null;
			if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId)) {
				var lootTableProto = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
				if (lootTableProto!=null) {
					name = lootTableProto.GetItemName();
				}
			}

			// Without a loot table name, the name is built from the first peeked reward's count
			// and its localized item name.
			if (string.IsNullOrEmpty(name)) {
				var reward = rewards.FirstOrDefault();
				string id = reward.Key;
				int amount = reward.Value;

				name = ZLoc.T2("App", 
					"doober_positive",
					"count", amount, 
					"thing", ZLoc.TK("Item", 
						id+"_name"
						, string.Empty, amount)
					);
			}
			return name;
		}
	}
	
	public string rewardPrefab
	{
		get {
			string prefab = string.Empty;
			if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId)) {
				var lootTableProto = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
				prefab = (lootTableProto!=null) ? lootTableProto.prefab : string.Empty;
			}
			return prefab;
		}
	}

	public bool isPhaseLocked
	{
		get { return state == PhaseStates.Locked; }
	}

	public bool isPhaseUnlocked
	{
		get { return state == PhaseStates.Unlocked; }
	}

	public bool isPhaseInProgress
	{
		get { return state == PhaseStates.InProgress; }
	}

	public bool isPhaseComplete
	{
		get { return state == PhaseStates.Complete; }
	}

	public int totalProgress
	{
		get {
			if (quest == null) {
				return 0;
			}

			int progress = 0;
			foreach(var task in quest.tasks)
			{
				progress += task.runtimeProgress;
			}
			return progress;
		}
	}
	
	public int totalRequirement
	{
		get {
			if (quest == null) {
				return 0;
			}

			int amount = 0;
			foreach(var task in quest.tasks)
			{
				amount += task.amount;
			}
			return amount;
		}
	}

	public void StartPhaseIfUnlocked()
	{
		// Acts only on Unlocked phases, so repeated calls do not restart quests once the phase is
		// InProgress.
		if (state == PhaseStates.Unlocked) {
			SVQuestManager.Instance.StartQuest (quest, false);

			foreach(var subPhase in subPhases)
			{
				SVQuestManager.Instance.StartQuest(subPhase.quest, false);
			}

			state = PhaseStates.InProgress;
		}
	}
}

public class CraftingEventV2PhaseTask
{
    ProtoQuestTask _task;

	public CraftingEventV2PhaseTask(ProtoQuestTask t)
	{
		this._task = t;
	}

	public string itemId
	{
		get {
			return _task.param;
		}
	}

	public int amount
	{
		get {
			return _task.amount;
		}
	}

	public int progress
	{
		get {
			return _task.runtimeProgress;
		}
	}
}

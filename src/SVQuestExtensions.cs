/*
 * Extension methods that judge a quest's timing against SVTime.CurrentUnix seconds and convert
 * quests, their tasks and rewards to and from blob dictionaries. The writers omit values equal to
 * their defaults and the readers put back the same defaults for missing keys, so each writer and
 * reader must agree on keys and defaults. The timing helpers build on expires, and countdowns
 * apply only to quests with a positive durationSeconds. The completion helpers combine
 * runtimeState, the show-after-complete flag and whether the timers were reset.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SVQuestExtensions
{
    /// <summary>
    /// Default dialog and animation values: the writer skips a field equal to its default and the
    /// reader restores it, so changing one changes how blobs that omitted the field load.
    /// </summary>
    public const string DEFAULT_INTRO_DIALOG = "UI-Prefabs-F2M/QuestSystem/QuestIntro";

    public const string DEFAULT_PROGRESS_DIALOG = "UI-Prefabs-F2M/QuestSystem/Quest";

    public const string DEFAULT_COMPLETE_DIALOG = "UI-Prefabs-F2M/QuestSystem/QuestComplete";

    public const string DEFAULT_INTRO_ANIM = "ui_idle_01";

    public const string DEFAULT_PROGRESS_ANIM = "ui_idle_01";

    public const string DEFAULT_COMPLETE_ANIM = "celebrate";

    /// <summary>
    /// Width of the window used by almostExpired.
    /// </summary>
    private const long SECONDS_IN_A_DAY = 86400L;

    /// <summary>
    /// Save keys for quest fields; a field must use the same key in writer and reader, and keys
    /// need only be unique within one dictionary, which is why task and reward keys reuse the same
    /// strings.
    /// </summary>
    private const string QUEST_ID_KEY = "1";
    private const string QUEST_VISIBLE_KEY = "2";
    private const string QUEST_SPAWNS_FROM_KEY = "4";
    private const string QUEST_LINE_KEY = "5";
    private const string QUEST_DURATION_KEY = "8";
    private const string QUEST_TASKS_KEY = "12";
    private const string QUEST_SHOW_INTRO_KEY = "14";
    private const string QUEST_INTRO_DIALOG_KEY = "15";
    private const string QUEST_PROGRESS_DIALOG_KEY = "16";
    private const string QUEST_COMPLETE_DIALOG_KEY = "17";
    private const string QUEST_GIVER_NAME_KEY = "25";
    private const string QUEST_AUTO_START_KEY = "26";
    private const string QUEST_AUTO_SPAWN_KEY = "27";
    private const string QUEST_AUTO_COMPLETE_KEY = "30";
    private const string QUEST_GIVER_INTRO_ANIM_KEY = "31";
    private const string QUEST_GIVER_PROGRESS_ANIM_KEY = "32";
    private const string QUEST_GIVER_COMPLETE_ANIM_KEY = "33";
    private const string QUEST_COMPLETE_SOUND_KEY = "34";
    private const string QUEST_REWARDS_KEY = "35";
    private const string QUEST_INHERIT_START_KEY = "45";
    private const string QUEST_INVISIBLE_AUTO_COMPLETE_KEY = "48";
    private const string QUEST_EXPIRE_SILENTLY_KEY = "49";
    private const string QUEST_MARK_COMPLETE_ON_EXPIRE_KEY = "50";
    private const string QUEST_LOG_PRIORITY = "51";
    private const string QUEST_REWARD_ICON_OVERRIDE = "52";
    private const string QUEST_REWARD_TEXT_OVERRIDE = "53";
    private const string QUEST_RESET_TIMER_ON_FIRST_SIGHT = "54";
    private const string QUEST_SHOW_AFTER_COMPLETE = "55";

    private const string QUEST_TASK_ID_KEY = "1";
    private const string QUEST_TASK_TYPE_KEY = "3";
    private const string QUEST_TASK_SUBTYPE_KEY = "4";
    private const string QUEST_TASK_PARAM_KEY = "5";
    private const string QUEST_TASK_AMOUNT_KEY = "6";
    private const string QUEST_TASK_HISTORY_KEY = "7";
    private const string QUEST_TASK_ICON_NAME_KEY = "10";
    private const string QUEST_TASK_HARD_CASH_KEY = "13";
    private const string QUEST_TASK_PARAM_2_KEY = "14";
    private const string QUEST_TASK_SOFT_CASH_KEY = "16";
    private const string QUEST_DYNAMIC_TASK_ID_KEY = "30";

    private const string QUEST_REWARD_ITEM_ID_KEY = "1";
    private const string QUEST_REWARD_AMOUNT_KEY = "2";
    private const string QUEST_REWARD_LOOTTABLE_KEY = "5";
    private const string QUEST_REWARD_IGNORE_STORAGE_LIMIT_KEY = "6";

    /// <summary>
    /// A quest with no duration is always time-valid; otherwise it must be past startAfter, not
    /// past startBy unless already started, and not expired.
    /// </summary>
    public static bool timeValid(this ProtoQuest q)
    {
        if (q.durationSeconds == 0)
        {
            return true;
        }

        long now = SVTime.CurrentUnix();

        // now is the fallback, so if EvaluateOrDefault uses it the check becomes now < now and
        // passes.
        if (now < q.startAfter.EvaluateOrDefault(now))
        {
            return false;
        }

        long start = q.runtimeStartTime;
        // startBy matters only before the quest has a start time; once started, a late start no
        // longer invalidates it.
        if (start <= 0 && now > q.startBy.EvaluateOrDefault(now))
        {
            return false;
        }

        if (expired(q))
        {
            return false;
        }

        return true;
    }

    public static long expires(this ProtoQuest q)
    {
        // Example: start 1000 and duration 3600 give 4600. An unstarted quest takes now as its
        // start, so its expiry stays a full duration ahead and it cannot expire yet.
        if (q.durationSeconds > 0)
        {
            long start = q.runtimeStartTime <= 0 ? SVTime.CurrentUnix() : q.runtimeStartTime;
            return start + q.durationSeconds;
        }
        else
        {
            // Without a duration the expiry is finishBy, with 0 as the fallback.
            return q.finishBy.EvaluateOrDefault(0);
        }
    }

    /// <summary>
    /// Returns true if the quest is a limited-duration (durationSeconds > 0) quest,
    /// and the quest timer has expired.
    /// </summary>
    public static bool expired(this ProtoQuest q)
    {
        // Quests without a duration never count as expired here, even past finishBy; finished
        // covers that case.
        if (q.durationSeconds == 0)
        {
            return false;
        }

        long expires = q.expires();
        long now = SVTime.CurrentUnix();

        // Strict comparison: at exactly the expiry second the quest is not yet expired.
        return (now > expires);
    }

    /// <summary>
    /// Returns true if the timer is almost expired.
    /// </summary>
    public static bool almostExpired(this ProtoQuest q)
    {
        if (q.durationSeconds == 0)
        {
            return false;
        }

        long expires = q.expires();
        long now = SVTime.CurrentUnix();
        // True during the last day up to and including expiry. Example: expires 100000 gives true
        // for now from 13601 through 100000, then false, where expired takes over.
        return (now <= expires && now + SECONDS_IN_A_DAY > expires);
    }

    public static bool finished(this ProtoQuest q)
    {
        // With no finishBy the fallback 0 makes any positive now count as finished.
        long finishBy = q.finishBy.EvaluateOrDefault(0);
        long now = SVTime.CurrentUnix();

        return now > finishBy;
    }

    /// <summary>
    /// Returns true if the quest is complete, AND doesn't need to
    /// keep counting down.
    /// </summary>
    public static bool IsFullyComplete(this ProtoQuest quest)
    {
        // For a Complete quest this is exactly the negation of IsCountingDownToExpire: it is done
        // unless it still tracks a countdown that has not been reset.
        return (quest.runtimeState == ProtoQuestState.Complete)
                && (!ShouldTrackAfterComplete(quest) || HasReset(quest));
    }

    public static bool HasReset(this ProtoQuest quest)
    {
        // Both the start time and visibleTime must be zero to count as reset.
        return quest.runtimeStartTime == 0 && quest.visibleTime == 0;
    }

    /// <summary>
    /// Returns true if this quest is complete and is still counting down
    /// to its expiration time.
    /// </summary>
    public static bool IsCountingDownToExpire(this ProtoQuest quest)
    {
        return ShouldTrackAfterComplete(quest)
                && quest.runtimeState == ProtoQuestState.Complete
                && !HasReset(quest);
    }

    public static bool ShouldTrackAfterComplete(this ProtoQuest quest)
    {
        // Needs both the flag and a positive duration, since without a duration there is no
        // countdown to show.
        return quest.showAfterCompleteUntilExpire && quest.durationSeconds > 0;
    }

    // Quest serialization

    public static BlobSaveDictionary GetQuestBlobData(this ProtoQuest q)
    {
        BlobSaveDictionary q_ht = new BlobSaveDictionary();

        // The id is always written; the reader needs it first to tag tasks with their parent.
        q_ht.Add(QUEST_ID_KEY, q.id);

        // Booleans are written only when true; the reader's false default covers the rest.
        if (q.visible)
        {
            q_ht.Add(QUEST_VISIBLE_KEY, q.visible);
        }

        if (!string.IsNullOrEmpty(q.spawnsFrom))
        {
            q_ht.Add(QUEST_SPAWNS_FROM_KEY, q.spawnsFrom);
        }

        if (!string.IsNullOrEmpty(q.questLine))
        {
            q_ht.Add(QUEST_LINE_KEY, q.questLine);
        }

        if (q.durationSeconds > 0)
        {
            q_ht.Add(QUEST_DURATION_KEY, q.durationSeconds);
        }

        if (q.showIntroDialog)
        {
            q_ht.Add(QUEST_SHOW_INTRO_KEY, q.showIntroDialog);
        }

        // An empty dialog is also omitted, so it reads back as the default dialog, not as empty.
        if (!string.IsNullOrEmpty(q.introDialog) && q.introDialog != DEFAULT_INTRO_DIALOG)
        {
            q_ht.Add(QUEST_INTRO_DIALOG_KEY, q.introDialog);
        }

        if (!string.IsNullOrEmpty(q.progressDialog) && q.progressDialog != DEFAULT_PROGRESS_DIALOG)
        {
            q_ht.Add(QUEST_PROGRESS_DIALOG_KEY, q.progressDialog);
        }

        if (!string.IsNullOrEmpty(q.completeDialog) && q.completeDialog != DEFAULT_COMPLETE_DIALOG)
        {
            q_ht.Add(QUEST_COMPLETE_DIALOG_KEY, q.completeDialog);
        }

        if (!string.IsNullOrEmpty(q.giverName))
        {
            q_ht.Add(QUEST_GIVER_NAME_KEY, q.giverName);
        }

        // Same rule for animations: omitted when empty or default, restored as the default.
        if (!string.IsNullOrEmpty(q.giverIntroAnimation) && q.giverIntroAnimation != DEFAULT_INTRO_ANIM)
        {
            q_ht.Add(QUEST_GIVER_INTRO_ANIM_KEY, q.giverIntroAnimation);
        }

        if (!string.IsNullOrEmpty(q.giverProgressAnimation) && q.giverProgressAnimation != DEFAULT_PROGRESS_ANIM)
        {
            q_ht.Add(QUEST_GIVER_PROGRESS_ANIM_KEY, q.giverProgressAnimation);
        }

        if (!string.IsNullOrEmpty(q.giverCompletionAnimation) && q.giverCompletionAnimation != DEFAULT_COMPLETE_ANIM)
        {
            q_ht.Add(QUEST_GIVER_COMPLETE_ANIM_KEY, q.giverCompletionAnimation);
        }

        if (!string.IsNullOrEmpty(q.completeSoundId))
        {
            q_ht.Add(QUEST_COMPLETE_SOUND_KEY, q.completeSoundId);
        }

        if (q.autoStart)
        {
            q_ht.Add(QUEST_AUTO_START_KEY, q.autoStart);
        }

        if (q.autoSpawn)
        {
            q_ht.Add(QUEST_AUTO_SPAWN_KEY, q.autoSpawn);
        }

        if (q.autoComplete)
        {
            q_ht.Add(QUEST_AUTO_COMPLETE_KEY, q.autoComplete);
        }

        if (q.inheritStartTime)
        {
            q_ht.Add(QUEST_INHERIT_START_KEY, q.inheritStartTime);
        }

        if (q.invisibleAutoComplete)
        {
            q_ht.Add(QUEST_INVISIBLE_AUTO_COMPLETE_KEY, q.invisibleAutoComplete);
        }

        if (q.expireSilently)
        {
            q_ht.Add(QUEST_EXPIRE_SILENTLY_KEY, q.expireSilently);
        }

        if (q.markCompleteOnExpire)
        {
            q_ht.Add(QUEST_MARK_COMPLETE_ON_EXPIRE_KEY, q.markCompleteOnExpire);
        }

        // Only positive priorities are written; zero or negative reads back as 0.
        if (q.logPriority > 0)
        {
            q_ht.Add(QUEST_LOG_PRIORITY, q.logPriority);
        }

        if (!string.IsNullOrEmpty(q.rewardIconOverride))
        {
            q_ht.Add(QUEST_REWARD_ICON_OVERRIDE, q.rewardIconOverride);
        }

        if (!string.IsNullOrEmpty(q.rewardTextOverride))
        {
            q_ht.Add(QUEST_REWARD_TEXT_OVERRIDE, q.rewardTextOverride);
        }

        if (q.resetTimerOnFirstSight)
        {
            q_ht.Add(QUEST_RESET_TIMER_ON_FIRST_SIGHT, q.resetTimerOnFirstSight);
        }

        if (q.showAfterCompleteUntilExpire)
        {
            q_ht.Add(QUEST_SHOW_AFTER_COMPLETE, q.showAfterCompleteUntilExpire);
        }

		if (q.isDynamic)
        {
            // Written under a literal key rather than a named constant; the reader uses the same
            // literal.
            q_ht.Add("dyn", q.isDynamic);
        }

        BlobSaveList task_list = new BlobSaveList();

        // Tasks and rewards are always written as lists, even when empty, each element through the
        // nested writers below.
        for (int i = 0; i < q.tasks.Length; ++i)
        {
            task_list.Add(q.tasks[i].GetTaskBlobData());
        }

        q_ht.Add(QUEST_TASKS_KEY, task_list);

        BlobSaveList reward_list = new BlobSaveList();

        for (int i = 0; i < q.rewards.Length; ++i)
        {
            reward_list.Add(q.rewards[i].GetRewardBlobData());
        }

        q_ht.Add(QUEST_REWARDS_KEY, reward_list);

        return q_ht;
    }

    public static void RestoreQuestFromBlob(this ProtoQuest q, Dictionary<string, object> ht)
    {
        // Every field is overwritten; a missing key yields the default the writer skipped.
        q.id = WellezoUtil.GetOrDefault(ht, QUEST_ID_KEY, string.Empty);
        q.visible = WellezoUtil.GetOrDefault(ht, QUEST_VISIBLE_KEY, false);
        // A null source string comes back as empty, since null and empty are both omitted on
        // write.
        q.spawnsFrom = WellezoUtil.GetOrDefault(ht, QUEST_SPAWNS_FROM_KEY, string.Empty);
        q.questLine = WellezoUtil.GetOrDefault(ht, QUEST_LINE_KEY, string.Empty);
        q.durationSeconds = WellezoUtil.GetOrDefault(ht, QUEST_DURATION_KEY, 0);
        q.showIntroDialog = WellezoUtil.GetOrDefault(ht, QUEST_SHOW_INTRO_KEY, false);
        q.introDialog = WellezoUtil.GetOrDefault(ht, QUEST_INTRO_DIALOG_KEY, DEFAULT_INTRO_DIALOG);
        q.progressDialog = WellezoUtil.GetOrDefault(ht, QUEST_PROGRESS_DIALOG_KEY, DEFAULT_PROGRESS_DIALOG);
        q.completeDialog = WellezoUtil.GetOrDefault(ht, QUEST_COMPLETE_DIALOG_KEY, DEFAULT_COMPLETE_DIALOG);
        q.giverName = WellezoUtil.GetOrDefault(ht, QUEST_GIVER_NAME_KEY, string.Empty);
        q.giverIntroAnimation = WellezoUtil.GetOrDefault(ht, QUEST_GIVER_INTRO_ANIM_KEY, DEFAULT_INTRO_ANIM);
        q.giverProgressAnimation = WellezoUtil.GetOrDefault(ht, QUEST_GIVER_PROGRESS_ANIM_KEY, DEFAULT_PROGRESS_ANIM);
        q.giverCompletionAnimation = WellezoUtil.GetOrDefault(ht, QUEST_GIVER_COMPLETE_ANIM_KEY, DEFAULT_COMPLETE_ANIM);
        q.completeSoundId = WellezoUtil.GetOrDefault(ht, QUEST_COMPLETE_SOUND_KEY, string.Empty);
        q.autoStart = WellezoUtil.GetOrDefault(ht, QUEST_AUTO_START_KEY, false);
        q.autoSpawn = WellezoUtil.GetOrDefault(ht, QUEST_AUTO_SPAWN_KEY, false);
        q.autoComplete = WellezoUtil.GetOrDefault(ht, QUEST_AUTO_COMPLETE_KEY, false);
        q.inheritStartTime = WellezoUtil.GetOrDefault(ht, QUEST_INHERIT_START_KEY, false);
        q.invisibleAutoComplete = WellezoUtil.GetOrDefault(ht, QUEST_INVISIBLE_AUTO_COMPLETE_KEY, false);
        q.expireSilently = WellezoUtil.GetOrDefault(ht, QUEST_EXPIRE_SILENTLY_KEY, false);
        q.markCompleteOnExpire = WellezoUtil.GetOrDefault(ht, QUEST_MARK_COMPLETE_ON_EXPIRE_KEY, false);
        q.logPriority = WellezoUtil.GetOrDefault(ht, QUEST_LOG_PRIORITY, 0);
        q.rewardIconOverride = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_ICON_OVERRIDE, string.Empty);
        q.rewardTextOverride = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_TEXT_OVERRIDE, string.Empty);
        q.resetTimerOnFirstSight = WellezoUtil.GetOrDefault(ht, QUEST_RESET_TIMER_ON_FIRST_SIGHT, false);
        q.showAfterCompleteUntilExpire = WellezoUtil.GetOrDefault(ht, QUEST_SHOW_AFTER_COMPLETE, false);
		q.isDynamic = WellezoUtil.GetOrDefault(ht, "dyn", false);

        // Spawns are not part of the blob and start empty after a restore.
        q.spawns = new List<ProtoQuest>(0);

        // Tasks take the quest id restored above as their parent, so the id must be read before
        // this.
        List<Dictionary<string, object>> tasks = WellezoUtil.GetList<Dictionary<string, object>>(ht, QUEST_TASKS_KEY);
        ProtoQuestTask[] new_tasks = new ProtoQuestTask[tasks.Count];

        for (int i = 0; i < tasks.Count; ++i)
        {
            // Each task starts from a new ProtoQuestTask built with null arguments and is then
            // filled from its dictionary.
            new_tasks[i] = new ProtoQuestTask(null, null).RestoreTaskFromBlob(tasks[i], q.id);
        }

        q.tasks = new_tasks;

        List<Dictionary<string, object>> rewards = WellezoUtil.GetList<Dictionary<string, object>>(ht, QUEST_REWARDS_KEY);
        ProtoQuestReward[] new_rewards = new ProtoQuestReward[rewards.Count];

        for (int i = 0; i < rewards.Count; ++i)
        {
            new_rewards[i] = new ProtoQuestReward().RestoreRewardFromBlob(rewards[i]);
        }

        q.rewards = new_rewards;
    }

    // Quest task serialization

    public static BlobSaveDictionary GetTaskBlobData(this ProtoQuestTask t)
    {
        BlobSaveDictionary t_ht = new BlobSaveDictionary();
        // Id, amount, icon, type and param are always written; the rest only when set.
        t_ht.Add(QUEST_TASK_ID_KEY, t.id);
        t_ht.Add(QUEST_TASK_AMOUNT_KEY, t.amount);
        t_ht.Add(QUEST_TASK_ICON_NAME_KEY, t.icon);

        if (t.hardCash > 0)
        {
            t_ht.Add(QUEST_TASK_HARD_CASH_KEY, t.hardCash);
        }

        if (t.softCash > 0)
        {
            t_ht.Add(QUEST_TASK_SOFT_CASH_KEY, t.softCash);
        }

		// The dynamic task id doubles as the marker: the reader sets isDynamic from the presence
		// of this key alone.
		if (t.isDynamic)
        {
            t_ht.Add(QUEST_DYNAMIC_TASK_ID_KEY, t.dynamicTaskId);
        }

        // The enum is stored as its int value, so renumbering QuestTaskType changes what saved
        // tasks load as.
        t_ht.Add(QUEST_TASK_TYPE_KEY, (int)t.type);
        t_ht.Add(QUEST_TASK_PARAM_KEY, t.param);

        if (!string.IsNullOrEmpty(t.subtype))
        {
            t_ht.Add(QUEST_TASK_SUBTYPE_KEY, t.subtype);
        }

        if (!string.IsNullOrEmpty(t.param2))
        {
            t_ht.Add(QUEST_TASK_PARAM_2_KEY, t.param2);
        }

        if (t.history)
        {
            t_ht.Add(QUEST_TASK_HISTORY_KEY, t.history);
        }

        return t_ht;
    }

    public static ProtoQuestTask RestoreTaskFromBlob(this ProtoQuestTask t, Dictionary<string, object> ht, string parentQuestId)
    {
        t.id = WellezoUtil.GetOrDefault(ht, QUEST_TASK_ID_KEY, string.Empty);
        // The parent id comes from the caller, not from the blob.
        t.quest = parentQuestId;
        t.amount = WellezoUtil.GetOrDefault(ht, QUEST_TASK_AMOUNT_KEY, 0);
        t.icon = WellezoUtil.GetOrDefault(ht, QUEST_TASK_ICON_NAME_KEY, string.Empty);
        t.hardCash = WellezoUtil.GetOrDefault(ht, QUEST_TASK_HARD_CASH_KEY, 0);
        t.softCash = WellezoUtil.GetOrDefault(ht, QUEST_TASK_SOFT_CASH_KEY, 0);

        // Only this branch sets isDynamic and dynamicTaskId; otherwise both keep whatever t
        // already held.
        if (ht.ContainsKey(QUEST_DYNAMIC_TASK_ID_KEY))
        {
            t.dynamicTaskId = WellezoUtil.GetOrDefault(ht, QUEST_DYNAMIC_TASK_ID_KEY, string.Empty);
			t.isDynamic = true;
            t.type = (QuestTaskType)WellezoUtil.GetOrDefault(ht, QUEST_TASK_TYPE_KEY, 0);
            t.subtype = WellezoUtil.GetOrDefault(ht, QUEST_TASK_SUBTYPE_KEY, string.Empty);
            t.param = WellezoUtil.GetOrDefault(ht, QUEST_TASK_PARAM_KEY, string.Empty);
            t.param2 = WellezoUtil.GetOrDefault(ht, QUEST_TASK_PARAM_2_KEY, string.Empty);
            t.history = WellezoUtil.GetOrDefault(ht, QUEST_TASK_HISTORY_KEY, false);
        }
        else
        {
            t.type = (QuestTaskType)WellezoUtil.GetOrDefault(ht, QUEST_TASK_TYPE_KEY, 0);
            t.subtype = WellezoUtil.GetOrDefault(ht, QUEST_TASK_SUBTYPE_KEY, string.Empty);
            t.param = WellezoUtil.GetOrDefault(ht, QUEST_TASK_PARAM_KEY, string.Empty);
            t.param2 = WellezoUtil.GetOrDefault(ht, QUEST_TASK_PARAM_2_KEY, string.Empty);
            t.history = WellezoUtil.GetOrDefault(ht, QUEST_TASK_HISTORY_KEY, false);
        }

        return t;
    }

    // Quest reward serialization

    public static BlobSaveDictionary GetRewardBlobData(this ProtoQuestReward r)
    {
        BlobSaveDictionary r_ht = new BlobSaveDictionary();
        // Item, loot table and amount are always written, even when empty or zero.
        r_ht.Add(QUEST_REWARD_ITEM_ID_KEY, r.item);
        r_ht.Add(QUEST_REWARD_LOOTTABLE_KEY, r.lootTable);
        r_ht.Add(QUEST_REWARD_AMOUNT_KEY, r.amount);

        if (r.ignoreStorageLimit)
        {
            r_ht.Add(QUEST_REWARD_IGNORE_STORAGE_LIMIT_KEY, r.ignoreStorageLimit);
        }

        return r_ht;
    }

    public static ProtoQuestReward RestoreRewardFromBlob(this ProtoQuestReward r, Dictionary<string, object> ht)
    {
        r.item = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_ITEM_ID_KEY, string.Empty);
        // Unlike item, a missing loot table reads back as null, not an empty string.
        r.lootTable = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_LOOTTABLE_KEY, (string)null);
        r.amount = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_AMOUNT_KEY, 0);
        r.ignoreStorageLimit = WellezoUtil.GetOrDefault(ht, QUEST_REWARD_IGNORE_STORAGE_LIMIT_KEY, false);
        return r;
    }
}

using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// The localized texts of a game data entry, looked up in the "Item" table under the entry's id:
/// "&lt;id&gt;_name", "&lt;id&gt;_description" and "&lt;id&gt;_hint"; and the texts of a quest and
/// its tasks, in the "Quest" table under the quest's id.
/// </summary>
public static class ProtoExtensions
{
	public static string GetItemName(this ProtoData data)
	{
		return ZLoc.T("Item", data.id + "_name", null);
	}

	public static string GetItemDescription(this ProtoData data, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Item", data.id + "_description", tokens);
	}

	public static string GetHintText(this ProtoData data, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Item", data.id + "_hint", tokens);
	}

	/// <summary>
	/// The text under a key of the caller's choosing (for example "&lt;id&gt;_description_goc").
	/// </summary>
	public static string GetHintTextForCustomKey(this ProtoData data, string key, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Item", key, tokens);
	}

	/// <summary>
	/// The key of the description (the view localizes it).
	/// </summary>
	public static string GetItemDescriptionKey(this ProtoData data)
	{
		return data.id + "_description";
	}

	/// <summary>
	/// The key of the title shown when the entry has expired.
	/// </summary>
	public static string GetItemExpiredTitleKey(this ProtoData data)
	{
		return data.id + "_expired_title";
	}

	/// <summary>
	/// The key of the text shown when the entry has expired.
	/// </summary>
	public static string GetItemExpiredDescriptionKey(this ProtoData data)
	{
		return data.id + "_expired_description";
	}

	/// <summary>
	/// The short name ("&lt;id&gt;_short_name") for small labels; the name when there is none.
	/// </summary>
	public static string GetItemShortName(this ProtoData data)
	{
		string key = data.id + "_short_name";
		return ZLoc.Exists("Item", key) ? ZLoc.T("Item", key, null) : data.GetItemName();
	}

	/// <summary>
	/// The hint a tooltip shows. A context (for example "reward") picks "&lt;id&gt;_hint_&lt;context&gt;"
	/// when the table has it; otherwise the entry's own hint.
	/// </summary>
	public static string GetItemTooltip(this ProtoData data, string context = null, IDictionary<string, object> tokens = null)
	{
		if (!string.IsNullOrEmpty(context))
		{
			string key = data.id + "_hint_" + context;
			if (ZLoc.Exists("Item", key))
			{
				return ZLoc.T("Item", key, tokens);
			}
		}
		return data.GetHintText(tokens);
	}

	public static string GetLootTableIcon(this ProtoLootTable lootTable)
	{
		return lootTable.icon;
	}

	public static string GetQuestName(this ProtoQuest quest)
	{
		return ZLoc.T("Quest", quest.id + "_Name", null);
	}

	public static string GetQuestDescription(this ProtoQuest quest, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Quest", quest.id + "_Description", tokens);
	}

	/// <summary>
	/// The title of the dialog that introduces the quest.
	/// </summary>
	public static string GetQuestIntroName(this ProtoQuest quest)
	{
		return ZLoc.T("Quest", quest.id + "_IntroName", null);
	}

	public static string GetQuestIntroDescription(this ProtoQuest quest, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Quest", quest.id + "_IntroDescription", tokens);
	}

	/// <summary>
	/// The text of the dialog shown when the quest is complete.
	/// </summary>
	public static string GetQuestOutroDescription(this ProtoQuest quest, IDictionary<string, object> tokens = null)
	{
		return ZLoc.T("Quest", quest.id + "_OutroDescription", tokens);
	}

	/// <summary>
	/// The text of the task at a 1-based position in its quest ("&lt;quest&gt;_Task&lt;n&gt;"), with
	/// the task's {amount}.
	/// </summary>
	public static string GetQuestTaskDescription(this ProtoQuestTask task, int index)
	{
		return ZLoc.T("Quest", GetQuestTaskKey(task, index), GetQuestTaskTokens(task));
	}

	/// <summary>
	/// The hint of the task at a 1-based position ("&lt;quest&gt;_Task&lt;n&gt;_Hint").
	/// </summary>
	public static string GetQuestTaskHint(this ProtoQuestTask task, int index)
	{
		return ZLoc.T("Quest", GetQuestTaskKey(task, index) + "_Hint", GetQuestTaskTokens(task));
	}

	private static string GetQuestTaskKey(ProtoQuestTask task, int index)
	{
		return task.quest + "_Task" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	private static Dictionary<string, object> GetQuestTaskTokens(ProtoQuestTask task)
	{
		return new Dictionary<string, object> { { "amount", task.amount } };
	}
}

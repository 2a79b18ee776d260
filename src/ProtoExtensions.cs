using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// The localized texts of a game data entry, looked up in the "Item" table under the entry's id:
/// "&lt;id&gt;_name", "&lt;id&gt;_description" and "&lt;id&gt;_hint".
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
}

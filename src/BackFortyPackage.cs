/*
 * Holds one package record (item id, quantity, creation time) and converts it to and from a
 * string-keyed dictionary whose keys Save and Load share.
 */
using System.Collections.Generic;

/*!
\class BackFortyPackage
\brief data class for back40 packages

!*/
public class BackFortyPackage
{
	public string id;
	public string itemId;
	public int amount;
	public long createdAt;

	public override string ToString()
	{
		return string.Format("{0} : {1} {2}", id, itemId, amount);
	}

	public Dictionary<string, object> Save()
	{
		return new Dictionary<string, object>
		{
			{"id", id},
			{"item", itemId},
			{"quantity", amount},
			{"created_at", createdAt},
		};
	}

	/// <summary>
	/// Missing keys fall back to the passed id, a null item, quantity 1 and time 0; if reading
	/// throws, null is returned instead of a partial package.
	/// </summary>
	public static BackFortyPackage Load(string id, Dictionary<string, object> dict)
	{
		BackFortyPackage package = new BackFortyPackage();
		try
		{
			package.id = dict.GetOrDefault("id", id);
			package.itemId = dict.GetOrDefault("item", (string)null);
			package.amount = dict.GetOrDefault("quantity", 1);
			package.createdAt = dict.GetOrDefault("created_at", (long)0);
		}
		catch
		{
			package = null;
		}
		return package;
	}
}

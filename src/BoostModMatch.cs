/// <summary>
/// The id test the boost modifiers share: a modifier's id list (comma-separated) matches the
/// parameter at an index when the list is empty or names it.
/// </summary>
public static class BoostModMatch
{
	public static bool Matches(string idList, object[] parameters, int index)
	{
		if (string.IsNullOrEmpty(idList))
		{
			return true;
		}
		if (parameters == null || parameters.Length <= index)
		{
			return false;
		}
		string id = parameters[index] as string;
		if (id == null)
		{
			return false;
		}
		string[] ids = idList.Split(',');
		for (int i = 0; i < ids.Length; i++)
		{
			if (ids[i] == id)
			{
				return true;
			}
		}
		return false;
	}
}

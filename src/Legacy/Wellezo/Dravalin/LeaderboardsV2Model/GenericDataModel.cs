using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.LeaderboardsV2Model
{
	/// <summary>
	/// Any reply data, kept as parsed.
	/// </summary>
	public class GenericDataModel : ILoadJson
	{
		public Dictionary<string, object> Data;

		public bool LoadJson(object json)
		{
			Data = json as Dictionary<string, object>;
			return json != null;
		}
	}
}

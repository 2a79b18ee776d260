using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Filtering options for getting blocked players.
	/// </summary>
	public class GetBlockedPlayersFilter : FilterCommon
	{
		/// <summary>
		/// Only records created within this range.
		/// </summary>
		public FilterRange Age;

		/// <summary>
		/// Start and end indexes of the records to return.
		/// </summary>
		public FilterRange Page;

		/// <summary>
		/// The most records to return.
		/// </summary>
		public FilterLimit Limit;

		/// <summary>
		/// Only records to these players. Leave null to not filter.
		/// </summary>
		public IEnumerable<Pid> To;
	}
}

using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Which invites to mark as viewed.
	/// </summary>
	public class MarkInvitesAsViewedFilter : FilterCommon
	{
		/// <summary>
		/// Only records created within this range.
		/// </summary>
		public FilterRange Age;

		/// <summary>
		/// Only records from these players. Leave null to not filter.
		/// </summary>
		public IEnumerable<Pid> From;

		/// <summary>
		/// Only records of these types.
		/// </summary>
		public IEnumerable<BondType> Types;
	}
}

using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Filtering options for getting invites.
	/// </summary>
	public class GetInvitesFilter : FilterCommon
	{
		/// <summary>
		/// Only invites of this direction; null for both.
		/// </summary>
		public Direction? Direction;

		/// <summary>
		/// Only invites with this viewed status.
		/// </summary>
		public ViewedStatus? ViewedStatus;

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
		/// Only records of these types.
		/// </summary>
		public IEnumerable<BondType> Types;
	}
}

using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Which incoming invites to discard.
	/// </summary>
	public class IncomingInviteDeletionFilter : FilterCommon
	{
		/// <summary>
		/// Only records from these players. Leave null to not filter.
		/// </summary>
		public IEnumerable<Pid> From;

		/// <summary>
		/// Only records of these types.
		/// </summary>
		public IEnumerable<BondType> Types;

		/// <summary>
		/// A deletion must name at least one of its parameters, so that it never deletes
		/// everything by accident.
		/// </summary>
		public override bool IsValid()
		{
			return base.IsValid() && (this.From != null || this.Types != null);
		}
	}
}

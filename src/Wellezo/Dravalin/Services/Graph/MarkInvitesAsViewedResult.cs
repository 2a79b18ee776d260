/*
 * Types the hits of marking invites as viewed as IncomingInvite; all state is held by
 * GraphServiceMultiResultBase.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The invites marked as viewed.
	/// </summary>
	public class MarkInvitesAsViewedResult : GraphServiceMultiResultBase<IncomingInvite>
	{
		public MarkInvitesAsViewedResult(string label, int total, IList<IncomingInvite> hits)
			: base(label, total, hits)
		{
		}

		/// <summary>
		/// The error form gets an empty Hits list from the base, not null.
		/// </summary>
		public MarkInvitesAsViewedResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}

/*
 * Lists the outgoing invites withdrawn. Both constructors simply forward either the label, total
 * and hits or the error to the shared multi-result base.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The outgoing invites withdrawn.
	/// </summary>
	public class DiscardOutgoingInvitesResult : GraphServiceMultiResultBase<OutgoingInvite>
	{
		public DiscardOutgoingInvitesResult(string label, int total, IList<OutgoingInvite> hits)
			: base(label, total, hits)
		{
		}

		public DiscardOutgoingInvitesResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}

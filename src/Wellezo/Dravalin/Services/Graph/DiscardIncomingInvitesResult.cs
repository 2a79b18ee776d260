/*
 * Lists the incoming invites a discard removed. Both constructors just forward either the label,
 * total and hits or the error to the shared multi-result base.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The incoming invites discarded.
	/// </summary>
	public class DiscardIncomingInvitesResult : GraphServiceMultiResultBase<IncomingInvite>
	{
		public DiscardIncomingInvitesResult(string label, int total, IList<IncomingInvite> hits)
			: base(label, total, hits)
		{
		}

		public DiscardIncomingInvitesResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}

using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// For each invitee, the state its invite reached or its error.
	/// </summary>
	public class SendInvitesResult : GraphServiceMultiResultBase<GraphServiceSubresult<InviteState>>
	{
		public SendInvitesResult(string label, int total, IList<GraphServiceSubresult<InviteState>> hits)
			: base(label, total, hits)
		{
		}

		public SendInvitesResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}

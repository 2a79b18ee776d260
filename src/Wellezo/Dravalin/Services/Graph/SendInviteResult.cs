using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The state the invite reached: created, or bonded at once when the other player had invited this one.
	/// </summary>
	public class SendInviteResult : Result
	{
		public SendInviteResult(string label, int total, InviteState state)
		{
			this.Label = label;
			this.Total = total;
			this.State = state;
		}

		public SendInviteResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public InviteState State { get; private set; }
	}
}

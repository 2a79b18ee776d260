/*
 * Reports the single incoming invite that a discard removed, together with the request label and a
 * total. On failure only the error reaches the base result, so Invite stays null.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The incoming invite discarded.
	/// </summary>
	public class DiscardIncomingInviteResult : Result
	{
		public DiscardIncomingInviteResult(string label, int total, IncomingInvite invite)
		{
			this.Label = label;
			this.Total = total;
			this.Invite = invite;
		}

		public DiscardIncomingInviteResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public IncomingInvite Invite { get; private set; }
	}
}

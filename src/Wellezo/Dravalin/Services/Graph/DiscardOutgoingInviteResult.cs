/*
 * Reports the single outgoing invite that was withdrawn, with the request label and a total. On
 * failure only the error is passed to the base result, so Invite stays null.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The outgoing invite withdrawn.
	/// </summary>
	public class DiscardOutgoingInviteResult : Result
	{
		public DiscardOutgoingInviteResult(string label, int total, OutgoingInvite invite)
		{
			this.Label = label;
			this.Total = total;
			this.Invite = invite;
		}

		public DiscardOutgoingInviteResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public OutgoingInvite Invite { get; private set; }
	}
}

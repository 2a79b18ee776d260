/*
 * Reports the one outgoing link a delete removed, with the request label and a total. The error
 * constructor leaves Link and Label null and Total zero.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The link deleted.
	/// </summary>
	public class DeleteLinkResult : Result
	{
		public DeleteLinkResult(string label, int total, OutgoingLink link)
		{
			this.Label = label;
			this.Total = total;
			this.Link = link;
		}

		public DeleteLinkResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public OutgoingLink Link { get; private set; }
	}
}

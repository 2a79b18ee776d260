/*
 * Holds the outcome of marking one link as viewed: the link with the label and total the service
 * sent, or an error.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The link marked as viewed.
	/// </summary>
	public class MarkLinkAsViewedResult : Result
	{
		public MarkLinkAsViewedResult(string label, int total, IncomingLink link)
		{
			this.Label = label;
			this.Total = total;
			this.Link = link;
		}

		/// <summary>
		/// With an error, Label, Total and Link keep their defaults: null, 0 and null.
		/// </summary>
		public MarkLinkAsViewedResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public IncomingLink Link { get; private set; }
	}
}

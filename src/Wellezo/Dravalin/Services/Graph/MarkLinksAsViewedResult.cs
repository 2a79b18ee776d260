/*
 * Types the hits of marking links as viewed as IncomingLink; all state is held by
 * GraphServiceMultiResultBase.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The links marked as viewed.
	/// </summary>
	public class MarkLinksAsViewedResult : GraphServiceMultiResultBase<IncomingLink>
	{
		public MarkLinksAsViewedResult(string label, int total, IList<IncomingLink> hits)
			: base(label, total, hits)
		{
		}

		/// <summary>
		/// The error form gets an empty Hits list from the base, not null.
		/// </summary>
		public MarkLinksAsViewedResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}

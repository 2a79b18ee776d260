using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A graph response listing records: the label and total the service sent and the records
	/// themselves (the hits), or an error.
	/// </summary>
	public class GraphServiceMultiResultBase<THit> : Result
	{
		public GraphServiceMultiResultBase(string label, int total, IList<THit> hits)
		{
			this.Label = label;
			this.Total = total;
			this.Hits = hits;
		}

		public GraphServiceMultiResultBase(ErrorInfo error)
			: base(error)
		{
			this.Hits = new List<THit>(0);
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public IList<THit> Hits { get; private set; }
	}
}

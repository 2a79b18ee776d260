using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The one bond a call on a single player touched.
	/// </summary>
	public class BondResult : Result
	{
		public BondResult(string label, int total, Bond bond)
		{
			this.Label = label;
			this.Total = total;
			this.Bond = bond;
		}

		public BondResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public Bond Bond { get; private set; }
	}
}

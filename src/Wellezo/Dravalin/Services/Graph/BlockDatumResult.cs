using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The block of one player that an unblock removed, or why there was none.
	/// </summary>
	public class BlockDatumResult : Result
	{
		public BlockDatumResult(string label, int total, Block block)
		{
			this.Label = label;
			this.Total = total;
			this.Block = block;
		}

		public BlockDatumResult(string label, int total, ErrorInfo error)
			: base(error)
		{
			this.Label = label;
			this.Total = total;
		}

		public BlockDatumResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public Block Block { get; private set; }
	}
}

using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The outcome for one player in a request that names several: its value, or its own error.
	/// </summary>
	public class GraphServiceSubresult<T> : Result
	{
		public GraphServiceSubresult(T data)
		{
			this.Data = data;
		}

		public GraphServiceSubresult(ErrorInfo error)
			: base(error)
		{
		}

		public T Data { get; private set; }
	}
}

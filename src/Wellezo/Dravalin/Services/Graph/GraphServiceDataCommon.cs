using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// What every graph record has: the time it was created.
	/// </summary>
	public abstract class GraphServiceDataCommon
	{
		public readonly DateTime CreatedTime;

		protected GraphServiceDataCommon(DateTime createdTime)
		{
			this.CreatedTime = createdTime;
		}
	}
}

using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Base class for the Graph SDK package
	/// </summary>
	public abstract class GraphPackageBase
	{
		/// <summary>
		/// Gets the graph service settings package
		/// </summary>
		public abstract GraphSettings Settings { get; }

		/// <summary>
		/// Gets the graph service
		/// </summary>
		public abstract GraphServiceBase Service { get; }

		/// <summary>
		/// Gets the graph service notifier
		/// </summary>
		public abstract GraphNotifierBase Notifier { get; }
	}
}

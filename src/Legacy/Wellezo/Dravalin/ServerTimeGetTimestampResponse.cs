namespace Legacy.Wellezo.Dravalin
{
	public class ServerTimeGetTimestampResponse
	{
		/// <summary>
		/// The server's time in Unix seconds.
		/// </summary>
		public long timestamp;
	}
}

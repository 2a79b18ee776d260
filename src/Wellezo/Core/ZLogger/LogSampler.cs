using System;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Log sampler.
	/// </summary>
	public class LogSampler
	{
		private readonly double sampleRate;
		private readonly bool sampleByUser;
		private Random rand = null;
		private bool isUserSampled;
		private object userId;

		/// <summary>
		/// Initializes a new instance of the <see cref="Wellezo.Core.ZLogger.LogSampler"/> class.
		/// </summary>
		/// <param name='sampleRate'>
		/// Sample rate.
		/// </param>
		/// <param name='sampleByUser'>
		/// Sample by user.
		/// </param>
		public LogSampler (double sampleRate, bool sampleByUser)
		{
			this.sampleRate = sampleRate;
			this.sampleByUser = sampleByUser;
		}
		
		/// <summary>
		/// Determines whether the specified user id is sampled.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the specified user id is sampled; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='userId'>
		/// User id.
		/// </param>
		public bool IsSampled(object userId)
		{
			if (sampleByUser)
			{
				// Compared by reference, so an equal id in a different boxed or string object
				// re-draws, which gives the same result because the seed is the same.
				if (this.userId != userId)
				{
					this.userId = userId;
					// Seeding from the user's hash gives the same decision for the same id within
					// one runtime; string hash codes may differ between runtimes or processes.
					rand = new Random(userId.GetHashCode());
					double rnd = rand.NextDouble();
					// A rate of 1 or more samples everyone; a rate below 0 samples no one. A rate
					// of 0 can still sample a draw of exactly 0.
					isUserSampled = rnd <= sampleRate;
				}
				
				return isUserSampled;
			}
			else
			{
				if (rand == null)
				{
					rand = new Random();
				}
				// Per-message mode draws anew each call, so about sampleRate of calls return true.
				return rand.NextDouble() <= sampleRate;
			}
		}
	}
}

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Helpers for <see cref="Result"/>.
	/// </summary>
	public static class ResultHelper
	{
		/// <summary>
		/// Marks the result's error as checked, for a copy whose error someone else handles, and
		/// returns the result. A null result is returned as null.
		/// </summary>
		public static T DropErrors<T>(T result) where T : Result
		{
			if (result != null)
			{
				result.PreventUncheckedError();
			}
			return result;
		}
	}
}

using System.Globalization;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Culture helpers.
	/// </summary>
	public static class CultureUtil
	{
		/// <summary>
		/// The culture of the name (e.g. "en-US"); the invariant culture if the platform lacks it.
		/// </summary>
		public static CultureInfo GetCultureInfo(string name)
		{
			try
			{
				return CultureInfo.GetCultureInfo(name);
			}
			catch (CultureNotFoundException)
			{
				return CultureInfo.InvariantCulture;
			}
		}
	}
}

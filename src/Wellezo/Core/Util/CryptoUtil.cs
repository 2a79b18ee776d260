using System.Security.Cryptography;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Cryptographic helpers.
	/// </summary>
	public static class CryptoUtil
	{
		/// <summary>
		/// The HMAC-SHA256 of the data under the key.
		/// </summary>
		public static byte[] ComputeHMACSHA256Hash(byte[] key, byte[] data)
		{
			using (var hmac = new HMACSHA256(key))
			{
				return hmac.ComputeHash(data);
			}
		}
	}
}

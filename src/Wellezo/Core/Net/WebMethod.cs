namespace Wellezo.Core.Net
{
	/// <summary>
	/// Enumeration of known web methods for web requests.
	/// </summary>
	public enum WebMethod
	{
		/// <summary>
		/// Represents a Http GET request.
		/// </summary>
		Get,
		
		/// <summary>
		/// Represents a Http POST request.
		/// </summary>
		Post,
		
		/// <summary>
		/// Represents a Http PUT request.
		/// </summary>
		Put,

		/// <summary>
		/// Represents a Http DELETE request.
		/// </summary>
		Delete
	}
}

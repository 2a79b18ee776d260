using System;
using System.Collections.Generic;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Top-level interface to Wellezo.Core.Net, used to invoke web requests and
	/// get transparent authentication, retries as well as response shaping.
	/// </summary>
	public interface IWebClient : IDisposable
	{
		/// <summary>
		/// Set this to modify any requests on the fly.  See the IWebRequest
		/// interface to get an idea of what can be modified.
		/// </summary>
		Action<IWebRequest> RewriteHook { get; set; }



		/// <summary>
		/// Fires when a request has started.
		/// </summary>
		event EventHandler<WebRequestEventArgs> OnRequestStarted;



		/// <summary>
		/// Fires when an error has occured.
		/// </summary>
		event EventHandler<WebRequestEventArgs> OnError;



		/// <summary>
		/// Fires when we have a successful response.
		/// </summary>
		event EventHandler<WebRequestEventArgs> OnSuccess;



		/// <summary>
		/// Tells IWebClient whether to hold completion of a web request after a
		/// response. Typical uses for this are testing and to prevent too many 
		/// events if the response fires off multiple, concurrent requests.
		/// 
		/// See IWebRequest.HoldCompletion for more information.
		/// </summary> 
		bool HoldCompletion { get; set; }
		
		
		
		/// <summary>
		/// Create a web request configured with the given parameters, the Http method
		/// defaults to "GET".
		/// </summary>
		/// <param name="url">URL to use for the request.</param>
		/// <param name="parameters">Parameters to serialize and append to URL or embed in
		/// the body.</param>
		IWebRequest CreateRequest(string url, Dictionary<string, string> parameters);
		
		

		/// <summary>
		/// Create a web request with the given HTTP method and no parameters.
		/// This overload is intended for sending binary data, such as with a PUT request.
		/// </summary>
		IWebRequest CreateRequest(WebMethod method, string url, byte[] payload);
	}
}

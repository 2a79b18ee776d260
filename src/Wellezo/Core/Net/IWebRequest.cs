using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Interface to a single, outgoing web request.
	/// </summary>
	public interface IWebRequest : IDisposable
	{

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
		/// This is the target URL for the request.
		/// </summary>
		string Url { get; set; }



		/// <summary>
		/// The HTTP method for the request (default is WebMethod.Get).
		/// </summary>
		WebMethod Method { get; set; }



		/// <summary>
		/// These are headers that will be sent with the request.
		/// </summary>
		Dictionary<string, string> Headers { get; }



		/// <summary>
		/// How long it's been since the request was made.
		/// </summary>
		[Obsolete("Replaced by AgeTimeSpan")]
		float Age { get;}

		/// <summary>
		/// How long it's been since the request was made.
		/// </summary>
		TimeSpan AgeTimeSpan { get; }



		/// <summary>
		/// The maximum duration of entire request operation before it fails
		/// (connection + response).
		/// </summary>
		[Obsolete ("Replaced by TimeoutTimeSpan")]
		float Timeout { get; set; }

		/// <summary>
		/// The maximum duration of entire request operation before it fails
		/// (connection + response).
		/// </summary>
		TimeSpan TimeoutTimeSpan { get;  set; }


		/// <summary>
		/// The maximum duration allowed with no "progress" before the request is
		/// failed.  For response downloads, "progress" means the number of
		/// downloaded bytes actually increasing.
		/// 
		/// Defaults to 60 seconds-ish.
		/// </summary>
		[Obsolete ("Replaced by ProgressTimeoutTimeSpan")]
		float ProgressTimeout { get; set; }

		/// <summary>
		/// The TimeSpan of the Progress Timeout.
		/// </summary>
		TimeSpan ProgressTimeoutTimeSpan { get; set; }

		
		/// <summary>
		/// The request payload as a byte array.
		/// </summary>
		byte[] Bytes { get; set; }



		/// <summary>
		/// The request payload as a text string.
		/// </summary>
		string Text { get; set; }


		/// <summary>
		/// Tells IWebClient to hold completion of a web request after a response. Typical uses
		/// for this are testing and to prevent too many events if the response 
		/// fires off multiple, concurrent requests.
		/// 
		/// Make sure you resume completion from IWebClient when you want events to start
		/// firing normally.
		/// 
		/// See INetStatus.NotifyRequestSuccess() and NotifyRequestError()
		/// for more information.
		/// 
		/// Affects all instances of IWebClient throughout the app.
		/// </summary>
		bool HoldCompletion { get; set; }
		

		/// <summary>
		/// Sends the request, regardless of whether or not the request
		/// has been sent before.
		/// </summary>
		Task<WebResult> Send ();
		


		/// <summary>
		/// Whether or not the request has been sent.
		/// </summary>
		bool HasSent();



		/// <summary>
		/// The current download progress of the response, from 0.0 to 1.0.
		/// </summary>
		float Progress { get; }



		/// <summary>
		/// The current upload progess of the request, from 0.0 to 1.0.
		/// </summary>
		float UploadProgress { get; }
	}
}

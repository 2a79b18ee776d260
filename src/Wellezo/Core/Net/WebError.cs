namespace Wellezo.Core.Net
{
	/// <summary>
	/// Enumerates the various error types which may occur during any given request
	/// </summary>
	public enum WebError
	{
        // No error has occurred.
        None            = 1,
		
		/// <summary>
		/// This describes an error which was not documented and is not understood.
		/// 
		/// This is used as a general exception handler for exceptions not being handled by other error codes.
		
		/// </summary>
		/// <remarks>
		/// if you get this error then there is an underlying net transport error and the corresponding exception should be exposed as a support topic.
		/// </remarks>
		UnknownError    = -1,
		
		/// <summary>
		/// This represents an error which occurred as a result of not being able to connect to the internet.
		/// 
		/// This is mapped because DNS resolution couldn't complete because there was no internet connection.
		/// </summary>
		NoInternet      = -2,
		
		/// <summary>
		/// This represents a DOMAIN NAME SERVER request failure.
		/// 
		/// This is mapped for device when DNS resolution failed.
		/// </summary>
		NoDns           = -3,
		
		/// <summary>
		/// This represents a timeout that occurred with the request or network connection.
		/// 
		/// This is mapped when the request wasn't able to connect to the server, or the server stopped responding after? a period of time. 
		/// </summary>
		/// <remarks>
		/// This error typically is due to your device being on a poor or non existent wireless connection. If the request has not completed
		/// 
		/// </remarks>
		Timeout         = -4,
		
		
		
		/// <summary>
		/// This represents a networking connection that closed and did not re-open by its closing time. 
		/// 
		/// This is mapped for webget when the connection is lost for the request.
		/// </summary>
		///
		[System.Obsolete("This has been replaced by NetworkingError, covering all low-level networking errors that occur even after retrying.")]
		ConnectionLost  = -5,
		
		/// <summary>
		/// This error is thrown when the server generates a non-200 http status.
		/// </summary>
		/// <remarks>
		/// If you get one of these, please check the response's http status and return body.
		/// </remarks>
		Status          = -6,

		
		/// <summary>
		/// This represents a timeout that occurred after a request made no reception or transmission of data.
		/// 
		/// This is mapped when a download progress timeout is configured and no data is sent/received in the time defined
		/// </summary>
		ProgressTimeout = -7,
		
		
		/// <summary>
		/// This occurs when a server returns HTTP_BAD_REQUEST or some similar variation.
		/// 
		/// This is mapped when a BadRequest request error occurs.
		/// </summary>
		BadRequest      = -8,
		
		
		/// <summary>
		/// This represents an Secure Socket Layer error, this is indicative of a MITM attack and will block the request.
		/// 
		/// This is mapped when a request fails, calling a webget secure application but the server connection failed.
		/// </summary>
		SslError        = -9,
		

		/// <summary>
		/// Low level networking error that can be caused by no connection and connection errors that happened even after internal retry.
		/// 
		/// Please check if you have connection (first) and retry.
		/// </summary>
		NetworkingError = -10,


		/// <summary>
		/// This represents a Safety/Cancellation failure, this is indicative of an HttpShim request that
		/// preemptively canceled itself for any number of safety reasons.
		/// </summary>
		Canceled        = -11
	};
}

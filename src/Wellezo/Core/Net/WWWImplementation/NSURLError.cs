/*
 * Declares the same URL loading error codes as the UnityWebRequest implementation's enum, with
 * identical names and values, in this namespace for its own use.
 */
namespace Wellezo.Core.Net.WWWImplementation
{
	/// <summary>
	/// NSUrlError - Specifics of each type of error you get from the API.
	/// 
	/// From:
	/// 
	/// https://developer.apple.com/library/ios/documentation/Networking/Reference/FoundationConstantsRef/index.html#//apple_ref/doc/constant_group/URL_Loading_System_Error_Codes
	/// 
	/// </summary>
	public enum NSURLError : int
	{
		/// <summary>
		/// -1 marks an unknown failure, and -999 cancellation lies outside the hundreds-aligned
		/// blocks.
		/// </summary>
		NSURLErrorUnknown = -1, 
		NSURLErrorCancelled = -999, 
		/// <summary>
		/// -1000 to -1014 cover URL, host, connection, redirect, authentication and server response
		/// failures.
		/// </summary>
		NSURLErrorBadURL = -1000, 
		NSURLErrorTimedOut = -1001, 
		NSURLErrorUnsupportedURL = -1002, 
		NSURLErrorCannotFindHost = -1003, 
		NSURLErrorCannotConnectToHost = -1004, 
		NSURLErrorNetworkConnectionLost = -1005, 
		NSURLErrorDNSLookupFailed = -1006, 
		NSURLErrorHTTPTooManyRedirects = -1007, 
		NSURLErrorResourceUnavailable = -1008, 
		NSURLErrorNotConnectedToInternet = -1009, 
		NSURLErrorRedirectToNonExistentLocation = -1010, 
		NSURLErrorBadServerResponse = -1011, 
		NSURLErrorUserCancelledAuthentication = -1012, 
		NSURLErrorUserAuthenticationRequired = -1013, 
		NSURLErrorZeroByteResource = -1014, 
		/// <summary>
		/// The -1100 block covers local file access.
		/// </summary>
		NSURLErrorFileDoesNotExist = -1100, 
		NSURLErrorFileIsDirectory = -1101, 
		NSURLErrorNoPermissionsToReadFile = -1102, 
		/// <summary>
		/// The -1200 block covers secure connection and certificate failures.
		/// </summary>
		NSURLErrorSecureConnectionFailed = -1200, 
		NSURLErrorServerCertificateHasBadDate = -1201, 
		NSURLErrorServerCertificateUntrusted = -1202, 
		NSURLErrorServerCertificateHasUnknownRoot = -1203, 
		NSURLErrorServerCertificateNotYetValid = -1204, 
		NSURLErrorClientCertificateRejected = -1205, 
		/// <summary>
		/// -2000 stands alone for network loading failing.
		/// </summary>
		NSURLErrorCannotLoadFromNetwork = -2000, 
		/// <summary>
		/// -3000 to -3007 cover download file handling and decoding.
		/// </summary>
		NSURLErrorCannotCreateFile = -3000, 
		NSURLErrorCannotOpenFile = -3001, 
		NSURLErrorCannotCloseFile = -3002, 
		NSURLErrorCannotWriteToFile = -3003, 
		NSURLErrorCannotRemoveFile = -3004, 
		NSURLErrorCannotMoveFile = -3005, 
		NSURLErrorDownloadDecodingFailedMidStream = -3006, 
		NSURLErrorDownloadDecodingFailedToComplete = -3007, 
	};
}

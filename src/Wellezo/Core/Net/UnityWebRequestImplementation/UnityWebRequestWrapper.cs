using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using DownloadHandlerBuffer = UnityEngine.Networking.DownloadHandlerBuffer;
using UploadHandlerRaw = UnityEngine.Networking.UploadHandlerRaw;
using UnityTime = UnityEngine.Time;

namespace Wellezo.Core.Net.UnityWebRequestImplementation
{
	/// @class WebRequest
   /// @brief Represents and executes an HTTP request using a `UnityEngine.Networking.UnityWebRequest` object.
   ///
	/// This represents an underlying web request. The main purpose is to allow
	/// us to switch out the web request underlying the implementation.
	/// @ingroup WebAbstraction
	public class UnityWebRequestWrapper : IDisposable
	{
		/// Can be specified to fake a response/error, i.e. to test out error reporting.
		public void FakeResponse(string error, Dictionary<string, string> responseHeaders, string text)
		{
			fakeError = error;
			fakeResponseHeaders = responseHeaders;
			fakeText = text;
			if (this.taskSource != null)
			{
				// This throws if the task has already completed, so a fake response can be applied
				// only before Run finishes.
				taskSource.SetResult(true);
			}
		}

		/// Constructs the wrapper around an underlying UnityEngine UnityWebRequest object.
		public UnityWebRequestWrapper(string url, WebMethod method, Dictionary<string, string> headers, byte[] bytesToUpload)
		{
			// The progress timer starts at construction, so any time before Run is counted against
			// the progress timeout.
			this.lastProgressChangeTime = UnityTime.realtimeSinceStartup;

			// Construct all the underlying web stuff
			this.ueWebRequests = new UnityEngine.Networking.UnityWebRequest(url, method.ToString().ToUpperInvariant());
			// An empty body gets no upload handler, so nothing is uploaded for it.
			if (bytesToUpload != null && bytesToUpload.Length > 0)
			{
				this.ueWebRequests.uploadHandler = new UploadHandlerRaw(bytesToUpload);
			}

			this.ueWebRequests.downloadHandler = new DownloadHandlerBuffer();

			// Add all the request headers
			foreach (var kvp in headers)
			{
				ueWebRequests.SetRequestHeader(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Determines whether the completion event for the HTTP request gets held.  Generally you will want this to
		/// be false unless you want full control of the contents of the HTTP request in the completion event.
		/// </summary>
		/// <value>
		/// The hold completion.
		/// </value>
		public bool HoldCompletion { get; set; }

		/// @brief The download progress of the request. For downloads only.
		///
		/// @see Progress
		public float DownloadProgress { get { return this.ueWebRequests.downloadProgress; } }

		/// @brief The upload progress of the request. For uploads only.
		public float UploadProgress { get { return this.ueWebRequests.uploadProgress; } }

		/// @brief An error message reported by the underlying WWW, or null otherwise.
		public string Error { get { return fakeError ?? ueWebRequests.error; } }

		/// @brief HTTP response headers from the underlying WWW, or null otherwise.
		public Dictionary<string, string> ResponseHeaders { get { return fakeResponseHeaders ?? ueWebRequests.GetResponseHeaders(); } }

		/// @brief Response body from the underlying WWW, or null otherwise.
		public string Text { get { return this.fakeText ?? this.ueWebRequests.downloadHandler.text; } }

		public byte[] Bytes
		{
			get
			{
				if (fakeText != null)
				{
					return Encoding.UTF8.GetBytes(fakeText);
				}
				else
				{
					return ueWebRequests.downloadHandler.data;
				}
			}
		}

		/// @brief The HTTP response code for the request.
		public int ResponseCode { get { return (int) this.ueWebRequests.responseCode; } }

		/// @brief The progress timeout for the request. Any progress resets the timer.
		public float ProgressTimeout {get;set;}

		/// <summary>
		/// Fake progress to show always
		/// </summary>
		/// <value>The fake progress.</value>
		public float? FakeProgress {get;set;}

		private float GetProgress()
		{
			if (FakeProgress != null)
			{
				return FakeProgress.GetValueOrDefault();
			}

			// Take the sum of the download and upload progress, which will
			// allow us to detect if either have happened.
			return this.ueWebRequests.downloadProgress + this.ueWebRequests.uploadProgress;
		}

		/// @brief Run the underlying HTTP request.
		///
		/// This function will likely not be in the final version of this interface
		/// and will probably be descended from a task, optionally threaded.
		///
		/// @return An IEnumerator to simply enumerate this.
		public Task<bool> Run()
		{
			this.taskSource = new TaskCompletionSource<bool>();
			return TaskUtil.RunUnityCoroutine(DoRun())
				.CallbackOrForwardErrors(this.taskSource, task =>
				{
					// The result is true only if the request finished and is not held; false means
					// the progress watchdog ended the run.
					return this.ueWebRequests.isDone && !HoldCompletion; });
		}

		private IEnumerator DoRun()
		{
			this.ueWebRequests.Send();

			// Track any time that we have not seen progress, so we can time out
			// if we don't see anything for a while.
			while ((!this.ueWebRequests.isDone || this.HoldCompletion) && 
				(this.ProgressTimeout == 0 || 
				 UnityTime.realtimeSinceStartup - lastProgressChangeTime < this.ProgressTimeout))
			{
				// Return execution back to the Unity thread, in 4.3+, or just
				// let us proceed to the next frame.
				yield return new WaitForEndOfFrame();

				// Have there been any changes in the request's progress?
				var currentProgress = GetProgress();

				// Check to see if we've hit a timeout.
				if (currentProgress != lastProgress)
				{
					lastProgress = currentProgress;
					lastProgressChangeTime = UnityTime.realtimeSinceStartup;
				}
			}
		}
		
		/// <summary>
		/// Does nothing, so the underlying Unity request and its response stay readable after
		/// dispose.
		/// </summary>
		public void Dispose()
		{
			// We can't cleanup because Jitter depends on the WWW always being there
		}
		
		private TaskCompletionSource<bool> taskSource;
		private readonly UnityEngine.Networking.UnityWebRequest ueWebRequests;
		
		string fakeText;
		string fakeError;
		float fakeProgress;

		Dictionary<string, string> fakeResponseHeaders;

		// Timeout handling
		float lastProgressChangeTime;
		float lastProgress;
	}
}

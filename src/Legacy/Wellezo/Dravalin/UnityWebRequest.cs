/*
 * Sends one HTTP request through Unity's WWW class on a coroutine hosted by the static
 * CoroutineRunner. When it finishes, the request and a response holding url, text and error go to
 * the OnResponse callback. Parameters, when set, become a form body. A request that runs past
 * TimeOutSeconds is reported as a timeout at once, is still awaited in the background, and then
 * the object disposes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
	public class UnityWebRequest : IWebRequest, IDisposable
	{
		public static MonoBehaviour CoroutineRunner;
		public static int TimeOutSeconds = 5;

		private Action<IWebRequest, IWebResponse> responseAction;
		private WWW request;

		#region IWebRequest implementation

		public string Url { get; set; }

		public Dictionary<string, string> Parameters { get; set; }

		public Action<IWebRequest, IWebResponse> OnResponse
		{
			set
			{
				responseAction = value;
			}
		}

		private float sentTime;
		public float Age
		{
			get
			{
				return Time.realtimeSinceStartup - sentTime;
			}
		}

		/// <summary>
		/// With no CoroutineRunner nothing is sent and OnResponse is never called. The callback in
		/// place at this moment is the one used, so OnResponse has to be set first.
		/// </summary>
		public void Send()
		{
			if (CoroutineRunner == null)
			{
				return;
			}

			WWWForm form = null;
			if (Parameters != null)
			{
				form = new WWWForm();
				foreach (var pair in Parameters)
					form.AddField(pair.Key, pair.Value);
			}
			sentTime = Time.realtimeSinceStartup;
			request = new WWW(Url, form);
			CoroutineRunner.StartCoroutine(WaitForRequest(request, responseAction));
		}
		#endregion
		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if(disposing && request != null)
				{
					request.Dispose();
					request = null;
				}
			}

			responseAction = null;
			disposed = true;
		}
		#endregion

		private bool disposed;

		private class UnityWebResponse : IWebResponse
		{
			private string url;
			private string text;
			private string error;

			public UnityWebResponse(string url, string text, string error)
			{
				this.url = url;
				this.text = text;
				this.error = error;
			}

			public string Url
			{
				get
				{
					return url;
				}
			}

			public string Text
			{
				get
				{
					return text;
				}
			}

			public string Error
			{
				get
				{
					return error;
				}
			}
		}


		/// <summary>
		/// Polls once per frame. With the default of five seconds, a request still running after
		/// five seconds is reported with text null and error "timeout exceeded". It is then awaited
		/// to completion, so Dispose is not reached while WWW is still working.
		/// </summary>
		private IEnumerator WaitForRequest(WWW request, Action<IWebRequest, IWebResponse> responseAction)
		{
			DateTime timeout = SVDateTime.Now.AddSeconds(TimeOutSeconds);

			while(!request.isDone)
			{
				if (SVDateTime.Now > timeout)
				{
					break;
				}

				yield return null;
			}

			if (request.isDone)
			{
				responseAction(this, new UnityWebResponse(request.url, request.text, request.error));
			}
			else
			{
				responseAction(this, new UnityWebResponse(request.url, null, "timeout exceeded"));
			}

			if(!request.isDone)
			{
				yield return request;
			}

			Dispose();
		}
	}
}

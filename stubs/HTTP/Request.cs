// Stands in for HTTP.Request of the UnityHTTP/UniWeb HTTP library: real HTTP requests through HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
	/// <summary>
	/// One HTTP request. Send starts it in the background (the next frame of the engine's loop waits
	/// for it); isDone turns true when it has finished,
	/// with response set (any status) or exception set (no answer). A callback given to Send runs
	/// on the frame loop after it has finished, as the library's callbacks run on the game's thread.
	/// At most MaxSimultaneousRequests requests run at once; low priority requests wait behind the
	/// others.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// How many requests may run at once.
		/// </summary>
		public static int MaxSimultaneousRequests = 4;

		/// <summary>
		/// Milliseconds allowed for sending a request.
		/// </summary>
		public static int SendTimeout = 30000;

		/// <summary>
		/// Milliseconds allowed for receiving the answer.
		/// </summary>
		public static int ReceiveTimeout = 30000;

		/// <summary>
		/// How many times a request that got no answer is tried again.
		/// </summary>
		public static int MaximumRetry = 1;

		/// <summary>
		/// When true, a request is not tried again once it has been written to the server.
		/// </summary>
		public static bool AbortRetryIfWriteSucceeds = true;

		private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
		private static readonly object QueueLock = new object();
		private static readonly List<Request> Waiting = new List<Request>();
		private static int running;

		private const int MaxRedirects = 10;

		public string method;
		public Uri uri;
		public byte[] bytes;
		public Headers headers = new Headers();
		public Response response;
		public Exception exception;
		public bool lowPriority;
		public RequestState state = RequestState.Waiting;

		/// <summary>
		/// Called with the new address each time the server redirects the request.
		/// </summary>
		public Action<Uri> OnRedirect;

		private volatile bool done;
		private Action<Request> completed;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public Request(string method, string uri, byte[] bytes) : this(method, uri)
		{
			this.bytes = bytes;
		}

		/// <summary>
		/// True once the request has finished, with a response or an exception.
		/// </summary>
		public bool isDone
		{
			get { return done; }
		}

		/// <summary>
		/// Starts the request.
		/// </summary>
		public void Send()
		{
			Send(null);
		}

		/// <summary>
		/// The response dispatcher's generation when the request was sent.
		/// </summary>
		private int dispatcherGeneration;

		/// <summary>
		/// Starts the request; the callback gets it when it has finished.
		/// </summary>
		public void Send(Action<Request> callback)
		{
			completed = callback;
			if (callback != null)
			{
				ResponseDispatcher.EnsureExists();
				dispatcherGeneration = ResponseDispatcher.Generation;
			}
			lock (QueueLock)
			{
				Waiting.Add(this);
			}
			StartWaiting();
		}

		private static void StartWaiting()
		{
			while (true)
			{
				Request next = null;
				lock (QueueLock)
				{
					if (Waiting.Count == 0 || running >= Math.Max(1, MaxSimultaneousRequests))
					{
						return;
					}
					next = Waiting.Find(r => !r.lowPriority) ?? Waiting[0];
					Waiting.Remove(next);
					running++;
				}
				Request started = next;
				UnityEngine.EngineLoop.AddPending(Task.Run(() => started.Run()));
			}
		}

		private async Task Run()
		{
			try
			{
				state = RequestState.Reading;
				int retries = Math.Max(0, MaximumRetry);
				while (true)
				{
					try
					{
						response = await Fetch();
						exception = null;
						break;
					}
					catch (Exception e)
					{
						exception = e;
						if (retries <= 0 || (WasWritten(e) && AbortRetryIfWriteSucceeds))
						{
							break;
						}
						retries--;
					}
				}
			}
			finally
			{
				lock (QueueLock)
				{
					running--;
				}
				state = RequestState.Done;
				done = true;
				StartWaiting();
				Finish();
			}
		}

		/// <summary>
		/// False when the failure came before the request reached the server (no connection).
		/// </summary>
		private static bool WasWritten(Exception e)
		{
			HttpRequestException failure = e as HttpRequestException;
			if (failure == null)
			{
				return true;
			}
			switch (failure.HttpRequestError)
			{
				case HttpRequestError.NameResolutionError:
				case HttpRequestError.ConnectionError:
				case HttpRequestError.SecureConnectionError:
				case HttpRequestError.ProxyTunnelError:
					return false;
				default:
					return true;
			}
		}

		private async Task<Response> Fetch()
		{
			Uri address = uri;
			for (int redirect = 0; ; redirect++)
			{
				using (CancellationTokenSource timeout = new CancellationTokenSource(Math.Max(1, SendTimeout) + Math.Max(1, ReceiveTimeout)))
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), address))
				{
					if (bytes != null)
					{
						message.Content = new ByteArrayContent(bytes);
					}
					foreach (KeyValuePair<string, string> header in headers.ToDictionary())
					{
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
						{
							if (message.Content == null)
							{
								message.Content = new ByteArrayContent(new byte[0]);
							}
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					using (HttpResponseMessage answer = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, timeout.Token))
					{
						int status = (int)answer.StatusCode;
						if (status >= 300 && status < 400 && answer.Headers.Location != null && redirect < MaxRedirects)
						{
							address = answer.Headers.Location.IsAbsoluteUri ? answer.Headers.Location : new Uri(address, answer.Headers.Location);
							if (OnRedirect != null)
							{
								OnRedirect(address);
							}
							continue;
						}
						Headers answerHeaders = new Headers();
						foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
						{
							foreach (string value in header.Value)
							{
								answerHeaders.Add(header.Key, value);
							}
						}
						foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Content.Headers)
						{
							foreach (string value in header.Value)
							{
								answerHeaders.Add(header.Key, value);
							}
						}
						byte[] body = await answer.Content.ReadAsByteArrayAsync(timeout.Token);
						return new Response(status, answer.ReasonPhrase, answerHeaders, body);
					}
				}
			}
		}

		private void Finish()
		{
			Action<Request> callback = completed;
			if (callback == null)
			{
				return;
			}
			ResponseDispatcher.Post(() => callback(this), dispatcherGeneration);
		}
	}
}

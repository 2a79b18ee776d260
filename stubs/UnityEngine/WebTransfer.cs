// Stands in for the Unity engine: the HTTP transfer under WWW and UnityWebRequest, done with HttpClient.
// The next frame of the loop waits for it, so it finishes within the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal sealed class WebTransfer
	{
		/// <summary>
		/// Every request through this stub gives up after 100 seconds and reports "Request
		/// timeout", whereas a UnityWebRequest left at its default timeout of 0 has no time limit.
		/// </summary>
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		volatile bool m_done;
		public string error;
		public long responseCode;
		public string statusLine;
		public string reason;
		public byte[] body;
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		public Task task;

		public bool isDone
		{
			get { return m_done; }
		}

		public void Start(string url, string method, byte[] upload, IEnumerable<KeyValuePair<string, string>> requestHeaders)
		{
			HttpRequestMessage message;
			try
			{
				message = new HttpRequestMessage(new HttpMethod(method), url);
			}
			catch (Exception e)
			{
				error = e.Message;
				m_done = true;
				return;
			}
			string contentType = null;
			List<KeyValuePair<string, string>> contentHeaders = new List<KeyValuePair<string, string>>();
			if (requestHeaders != null)
			{
				foreach (KeyValuePair<string, string> h in requestHeaders)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						contentType = h.Value;
					}
					else if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
					{
						contentHeaders.Add(h);
					}
				}
			}
			if (upload != null)
			{
				ByteArrayContent content = new ByteArrayContent(upload);
				if (contentType != null)
				{
					content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				foreach (KeyValuePair<string, string> h in contentHeaders)
				{
					content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				message.Content = content;
			}
			task = Run(message);
			EngineLoop.AddPending(task);
		}

		async Task Run(HttpRequestMessage message)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(message).ConfigureAwait(false))
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					responseCode = (long)response.StatusCode;
					reason = response.ReasonPhrase;
					statusLine = "HTTP/" + response.Version.ToString(2) + " " + responseCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						headers[h.Key] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						headers[h.Key] = string.Join(", ", h.Value);
					}
				}
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}
			finally
			{
				m_done = true;
			}
		}
	}
}

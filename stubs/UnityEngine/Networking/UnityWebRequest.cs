// Stands in for the Unity engine: an HTTP request with any method, headers and body, done for real.
// It finishes within the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
		WebTransfer m_transfer;

		readonly string m_url;
		readonly string m_method;

		public UnityWebRequest(string url, string method)
		{
			m_url = url;
			m_method = method;
		}

		public UploadHandler uploadHandler { get; set; }

		public DownloadHandler downloadHandler { get; set; }

		public void SetRequestHeader(string name, string value)
		{
			m_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Starts the request; the operation is done when the response is in.</summary>
		public AsyncOperation Send()
		{
			m_transfer = new WebTransfer();
			m_transfer.Start(m_url, m_method, uploadHandler != null ? uploadHandler.data : null, m_headers);
			AsyncOperation op = new AsyncOperation();
			op.m_isDone = () => isDone;
			return op;
		}

		public bool isDone
		{
			get
			{
				if (m_transfer == null || !m_transfer.isDone)
				{
					return false;
				}
				if (downloadHandler != null && downloadHandler.m_data == null)
				{
					downloadHandler.m_data = m_transfer.body ?? new byte[0];
				}
				return true;
			}
		}

		/// <summary>A failure to talk to the server; null otherwise (an HTTP error status is only in responseCode).</summary>
		public string error
		{
			get { return isDone ? m_transfer.error : null; }
		}

		public long responseCode
		{
			get { return isDone ? m_transfer.responseCode : 0; }
		}

		public float downloadProgress
		{
			get { return isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return isDone || uploadHandler == null ? 1f : 0f; }
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return isDone ? new Dictionary<string, string>(m_transfer.headers) : null;
		}

		public void Dispose()
		{
		}
	}
}

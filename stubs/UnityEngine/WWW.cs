// Stands in for the Unity engine: a simple HTTP request (GET, or POST with a form or bytes) done for real.
// A coroutine can yield it; it finishes within the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable, IEnumerator
	{
		readonly string m_url;
		readonly WebTransfer m_transfer = new WebTransfer();
		readonly bool m_upload;
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			m_upload = postData != null;
			m_transfer.Start(url, postData != null ? "POST" : "GET", postData, headers);
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_transfer.isDone; }
		}

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return isDone || !m_upload ? 1f : 0f; }
		}

		/// <summary>The transfer's failure, or "code reason" for an HTTP status of 400 and up; null when it went well.</summary>
		public string error
		{
			get
			{
				if (!isDone)
				{
					return null;
				}
				if (m_transfer.error != null)
				{
					return m_transfer.error;
				}
				if (m_transfer.responseCode >= 400)
				{
					return m_transfer.responseCode + " " + m_transfer.reason;
				}
				return null;
			}
		}

		public byte[] bytes
		{
			get { return isDone && m_transfer.body != null ? m_transfer.body : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>The response headers with upper-case names, and "STATUS" the status line.</summary>
		public Dictionary<string, string> responseHeaders
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				if (!isDone || m_transfer.statusLine == null)
				{
					return h;
				}
				h["STATUS"] = m_transfer.statusLine;
				foreach (KeyValuePair<string, string> pair in m_transfer.headers)
				{
					h[pair.Key.ToUpperInvariant()] = pair.Value;
				}
				return h;
			}
		}

		/// <summary>A texture of the downloaded image's size (nothing is drawn, so no pixels are decoded).</summary>
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					int w;
					int h;
					Resources.ImageSize(bytes, out w, out h);
					m_texture = new Texture2D(w, h);
				}
				return m_texture;
			}
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = m_url;
			return clip;
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		public void Dispose()
		{
		}

		// A coroutine that yields the request waits until it is done.
		object IEnumerator.Current
		{
			get { return null; }
		}

		bool IEnumerator.MoveNext()
		{
			return !isDone;
		}

		void IEnumerator.Reset()
		{
		}
	}
}

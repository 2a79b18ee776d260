// Stands in for the game's server: one request to it and its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Server
{
	/// <summary>
	/// One request: its method, path parts, query, headers and body; and the ways to answer it.
	/// </summary>
	public class ServerExchange
	{
		readonly HttpListenerContext m_context;
		readonly string m_queryText;
		bool m_answered;

		public ServerExchange(HttpListenerContext context)
		{
			m_context = context;
			// A client that can only POST names the method it means in X-HTTP-Method-Override.
			Method = (context.Request.Headers["X-HTTP-Method-Override"] ?? context.Request.HttpMethod).ToUpperInvariant();
			string path = context.Request.Url.AbsolutePath.Trim('/');
			List<string> parts = new List<string>();
			foreach (string part in path.Split('/'))
			{
				if (part.Length > 0)
				{
					parts.Add(Uri.UnescapeDataString(part));
				}
			}
			// A client that puts a full address after its base address ("/pbr/" +
			// "http://host/guilds/...") means the inner address: its path is what is asked for.
			int scheme = parts.FindLastIndex(part => part == "http:" || part == "https:");
			if (scheme > 0 && scheme + 1 < parts.Count)
			{
				parts.RemoveRange(0, scheme + 2);
			}
			Path = parts;
			m_queryText = context.Request.Url.Query.TrimStart('?');
			Query = ParseForm(m_queryText);
			using (MemoryStream body = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(body);
				Body = body.ToArray();
			}
		}

		public string Method { get; private set; }

		/// <summary>
		/// The path's parts, unescaped ("/dapi/blob/7/farm" is dapi, blob, 7, farm; a full address
		/// after the base, "/pbr/http://host/guilds/app/1", is guilds, app, 1).
		/// </summary>
		public List<string> Path { get; private set; }

		public Dictionary<string, string> Query { get; private set; }

		public byte[] Body { get; private set; }

		public string BodyText
		{
			get { return Encoding.UTF8.GetString(Body); }
		}

		/// <summary>
		/// The path part at index, or null.
		/// </summary>
		public string Part(int index)
		{
			return index < Path.Count ? Path[index] : null;
		}

		/// <summary>
		/// Every value the query gives a name, in order ("to=a&amp;to=b" gives a, b).
		/// </summary>
		public List<string> QueryValues(string name)
		{
			List<string> values = new List<string>();
			foreach (string pair in m_queryText.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
				{
					values.Add(WebUtility.UrlDecode(pair.Substring(eq + 1)));
				}
			}
			return values;
		}

		public string Header(string name)
		{
			return m_context.Request.Headers[name];
		}

		public string QueryValue(string name)
		{
			string value;
			return Query.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// The body read as a form (name=value&amp;...).
		/// </summary>
		public Dictionary<string, string> Form()
		{
			return ParseForm(BodyText);
		}

		/// <summary>
		/// The body read as JSON (objects as Dictionary, arrays as List), or null.
		/// </summary>
		public object Json()
		{
			return Body.Length == 0 ? null : ServerJson.Parse(BodyText);
		}

		public void ReplyJson(int status, object value)
		{
			Reply(status, "application/json", Encoding.UTF8.GetBytes(ServerJson.Write(value)), null);
		}

		public void ReplyError(int status, string message)
		{
			ReplyJson(status, new Dictionary<string, object> { { "error", message } });
		}

		public void Reply(int status, string contentType, byte[] body, Dictionary<string, string> headers)
		{
			if (m_answered)
			{
				return;
			}
			m_answered = true;
			try
			{
				HttpListenerResponse response = m_context.Response;
				response.StatusCode = status;
				response.ContentType = contentType;
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						response.Headers[header.Key] = header.Value;
					}
				}
				body = body ?? new byte[0];
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception)
			{
				// The client went away; there is nobody left to answer.
			}
		}

		static Dictionary<string, string> ParseForm(string text)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(text))
			{
				return form;
			}
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}
	}
}

/*
 * Builds a JSON POST whose body is the UTF-8 serialized parameters and sends it. It hands the
 * status, headers, body and the request itself to an IZSRCallback, reporting a missing response as
 * status 500.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin
{
	public class ZSRRequest : HTTP.Request
	{
		private IZSRCallback callback;
		
		public ZSRRequest (string method, string uri, Dictionary<string, object> parameters, string sessionToken, IZSRCallback callback) : base(method, uri)
		{
			this.callback = callback;

			string serialized = Json.Serialize(parameters);

			this.bytes = System.Text.Encoding.UTF8.GetBytes(serialized);
			if(sessionToken != null)
			{
				this.headers.Add("Authorization", "token " + sessionToken);
			}
			this.headers.Add("Content-Type","application/json");
		}

		public static ZSRRequest CreateFromDapiV2(string pluginMethod, Dictionary<string, object> parameters, string sessionToken, IZSRCallback callback)
		{
			// A name like "a.b" gives ServerUrl/a/b; zero or two dots give 1 or 3 parts and throw.
			string[] methodArray = pluginMethod.Split ('.');
			if (methodArray.Length != 2) 
			{
				throw new ArgumentException("illegal format for pluginMethod");
			}
			string baseUrl = WellezoConstants.ServerUrl + "/" + methodArray[0] + "/"  + methodArray[1];
			return new ZSRRequest ("POST", baseUrl, parameters, sessionToken, callback);
		}

		public void Send() {
			// The handler ignores its argument and reports this instance to the callback.
			Action<HTTP.Request> responseHandler = delegate(HTTP.Request request) {
				RequestFinished (this, callback);
			};

			Send (responseHandler);
		}

		private void RequestFinished(HTTP.Request request,IZSRCallback callback)
		{
			if (callback == null)
			{
				return;
			}	
			if (request.response == null)
			{
				// With no response the callback gets status 500, an empty body and the exception
				// message, which stays null when no exception was recorded.
				string message = null;
				if (request.exception != null)
				{
					message = request.exception.Message;	
				}
				HTTP.Headers headers = new HTTP.Headers();
				headers.Add("Error-Category","500");
				headers.Add("Error-Message",message);
				callback.Handle(500, headers, string.Empty, this);
			}
			else 
			{
				callback.Handle(request.response.status, request.response.headers, request.response.Text, this);
			}
		}
	}
}

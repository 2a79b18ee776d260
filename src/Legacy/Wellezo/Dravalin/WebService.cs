/*
 * Creates IWebRequest objects from a Type registered once through SetRequestFactory, then fills in
 * the URL, parameters and response callback before returning the request.
 */
using System;
using System.Collections.Generic;


namespace Legacy.Wellezo.Dravalin
{
	public class WebService
	{
		private static Type requestFactory = null;
		
		
		
		public WebService()
		{
		}
		
		
		
		public static void SetRequestFactory(Type factory)
		{
			requestFactory = factory;
		}
		
		
		
		public static IWebRequest CreateRequest(string url, Dictionary<string, string> parameters, Action<IWebRequest, IWebResponse> responseAction)
		{
			// SetRequestFactory must run first, with a type that has a public parameterless
			// constructor and implements IWebRequest.
			IWebRequest request = (IWebRequest)Activator.CreateInstance(requestFactory);
			
			
			request.Url = url;
			request.Parameters = parameters;
			request.OnResponse = responseAction;
			
			
			return request;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Xunit;

/// <summary>
/// The request queue every service call goes through: no more requests in flight than the
/// settings allow, the rest wait in order and start as earlier ones end.
/// </summary>
public class RequestQueueTests
{
	/// <summary>
	/// A request whose Send the test completes; it records when it was sent.
	/// </summary>
	public class PendingRequest : DispatchProxy
	{
		public static readonly List<PendingRequest> Sent = new List<PendingRequest>();

		public readonly TaskCompletionSource<WebResult> Completion = new TaskCompletionSource<WebResult>();
		public string Url;

		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			switch (targetMethod.Name)
			{
				case "Send":
					Sent.Add(this);
					return Completion.Task;
				case "HasSent":
					return Sent.Contains(this);
				case "set_Url":
					Url = (string)args[0];
					return null;
				case "get_Url":
					return Url;
				default:
					return targetMethod.ReturnType != typeof(void) && targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
			}
		}
	}

	/// <summary>
	/// A client that makes pending requests.
	/// </summary>
	public class PendingClient : DispatchProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			if (targetMethod.Name == "CreateRequest")
			{
				IWebRequest request = DispatchProxy.Create<IWebRequest, PendingRequest>();
				request.Url = (string)args[1];
				return request;
			}
			return targetMethod.ReturnType != typeof(void) && targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
		}
	}

	/// <summary>
	/// The device is online.
	/// </summary>
	public class Online : DispatchProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			if (targetMethod.Name == "get_IsOnline")
			{
				return true;
			}
			return targetMethod.ReturnType != typeof(void) && targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
		}
	}

	[Fact]
	public void RequestsBeyondTheLimitWaitAndStartInOrderAsOthersFinish()
	{
		PendingRequest.Sent.Clear();
		var settings = new NetSettings { MaxConcurrentRequests = 2 };
		var client = new QueuedWebClient(DispatchProxy.Create<IWebClient, PendingClient>(), DispatchProxy.Create<INetStatus, Online>(), settings);

		var results = new List<Task<WebResult>>();
		foreach (string url in new[] { "a", "b", "c", "d" })
		{
			results.Add(client.CreateRequest(WebMethod.Get, url, null).Send());
		}

		Assert.Equal(new[] { "a", "b" }, PendingRequest.Sent.ConvertAll(r => r.Url));

		var first = PendingRequest.Sent[0];
		first.Completion.SetResult(new WebResult(null, new BasicWebResponse(200, "ok", null, null)));

		Assert.Equal(new[] { "a", "b", "c" }, PendingRequest.Sent.ConvertAll(r => r.Url));
		Assert.True(results[0].IsCompleted);
		Assert.Equal("ok", results[0].Result.Response.Text);
		Assert.False(results[3].IsCompleted);
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Metrics.Analytics;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The track service as the game builds it (DRAVALINPackageManager: the net package, the services
/// client with a session, the track package with its batched service), sending to a service on
/// this machine that answers each batch as the track service does: one true per call.
/// </summary>
public class P02TrackTests : IDisposable
{
	readonly string _dataPath;
	readonly HttpListener _listener;
	readonly int _port;
	readonly List<KeyValuePair<string, string>> _requests = new List<KeyValuePair<string, string>>();
	readonly UnityThreadDispatcher _dispatcher;
	readonly NetPackage _net;
	readonly ServicesCommonPackage _servicesCommon;

	public P02TrackTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p02-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;

		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		_port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://localhost:" + _port + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();

		NetSettings netSettings = new NetSettings { ActiveCheckPort = _port };
		_dispatcher = new UnityThreadDispatcher();
		_net = new NetPackage(new UnityWebClient(netSettings), _dispatcher, netSettings);
		ServicesSettings settings = new ServicesSettings.Builder
		{
			WellezoAppId = "5003",
			WellezoServiceUrl = "http://localhost:" + _port + "/",
		}.Build();
		_servicesCommon = new ServicesCommonPackage(_net, settings);
		ServiceSession session = new ServiceSession("secret", new Zid("1001"), Snid.Anonymous, new Snuid("1001"));
		session.SetToken("token", DateTime.UtcNow.AddHours(1));
		_servicesCommon.Client.SetSession(session);
	}

	public void Dispose()
	{
		_listener.Stop();
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	void Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			lock (_requests)
			{
				_requests.Add(new KeyValuePair<string, string>(context.Request.Url.AbsolutePath, body));
			}
			int calls = body.Split(new[] { "\"ztrackEvent\"" }, StringSplitOptions.None).Length - 1;
			List<string> answers = new List<string>();
			for (int i = 0; i < calls; i++)
			{
				answers.Add("true");
			}
			byte[] reply = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.EndsWith("logMulti") ? "[" + string.Join(",", answers) + "]" : "true");
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}

	List<string> LogMultiBodies()
	{
		List<string> bodies = new List<string>();
		lock (_requests)
		{
			foreach (KeyValuePair<string, string> request in _requests)
			{
				if (request.Key == "/track/logMulti")
				{
					bodies.Add(request.Value);
				}
			}
		}
		return bodies;
	}

	/// <summary>
	/// The batcher waits in real time (its delay is in milliseconds of the clock), so the frame
	/// loop runs with the clock going on.
	/// </summary>
	static bool RunUntil(Func<bool> condition, double seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (condition())
			{
				return true;
			}
			EngineLoop.Step();
			Thread.Sleep(5);
		}
		return condition();
	}

	TrackPackage CreateTrackPackage(BatchedTrackSettings settings = null)
	{
		return new TrackPackage(_servicesCommon, _dispatcher.GenerateHeartBeat(), _net, new UnityDeviceInfoDetector(), _dispatcher, new UnityPreferences(), _dataPath, settings);
	}

	/// <summary>
	/// Job 61's track path: the analytics package over the game's track facade
	/// (FvteTrackServiceWrapper, as DRAVALINPackageManager.Analytics builds it) hands a count to the
	/// batched track service, which sends it with the other calls of its batch in one logMulti.
	/// </summary>
	[Fact]
	public void AnalyticsCountsReachTheTrackServiceInOneBatch()
	{
		TrackPackage track = CreateTrackPackage();
		AnalyticsSettings.Builder builder = new AnalyticsSettings.Builder("5003", "1.0");
		FvteTrackServiceWrapper facade = new FvteTrackServiceWrapper(_servicesCommon.Client, track.Service);
		AnalyticsPackage analytics = new AnalyticsPackage(builder.Build(), facade, new UnityPreferences());

		Assert.True(analytics.AnalyticsService.OnAppStarted());
		Assert.True(analytics.AnalyticsService.OnGameAction("custom_notif_dialog", 1, "view"));
		track.Service.LogCount("hud_clicks", 1, new Taxonomy("custom_notif_dialog", "close"));

		bool sent = RunUntil(() => LogMultiBodies().Count > 0, 20);

		Assert.True(sent, "no batch reached the track service");
		string body = string.Join("\n", LogMultiBodies());
		Assert.Contains("\"ztrackEvent\":\"count\"", body);
		Assert.Contains("\"counter\":\"game_actions\"", body);
		Assert.Contains("custom_notif_dialog", body);
		Assert.Contains("\"phylum\":\"close\"", body);
		Assert.Contains("\"zid\":\"1001\"", body);
	}

	/// <summary>
	/// Flood control: past the most calls a window may queue, a call is dropped (and said so)
	/// instead of queued, and only the queued ones are sent.
	/// </summary>
	[Fact]
	public void CallsPastTheQueuedFloodLimitAreDropped()
	{
		BatcherSettings batcher = new BatcherSettings(100, 1, 200, 5, 5);
		TrackPackage track = CreateTrackPackage(new BatchedTrackSettings(batcher, batcher, 100, 100, 2, 60000));
		List<TrackCallDroppedCause> dropped = new List<TrackCallDroppedCause>();
		track.BatchedService.OnCallDropped += (sender, e) => dropped.Add(e.Cause);

		track.Service.LogCount("first");
		track.Service.LogCount("second");
		track.Service.LogCount("third");

		Assert.Equal(new[] { TrackCallDroppedCause.CallsQueuedMaxFloodControl }, dropped);
		Assert.True(RunUntil(() => LogMultiBodies().Count > 0, 20), "no batch reached the track service");
		string body = LogMultiBodies()[0];
		Assert.Contains("\"counter\":\"first\"", body);
		Assert.Contains("\"counter\":\"second\"", body);
		Assert.DoesNotContain("\"counter\":\"third\"", body);
	}
}

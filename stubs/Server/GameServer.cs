// Stands in for the game's server: a small HTTP server on this machine (127.0.0.1) that answers
// the client's calls from state kept in memory. Nothing is canned: what is sent is stored, what is
// asked for is read from what was stored.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Legacy.Wellezo.Dravalin;

namespace Server
{
	/// <summary>
	/// The game's server on 127.0.0.1. The port is the Port setting (from the GAME_SERVER_PORT
	/// environment setting when set; 0 picks a free port). Start listens and points the client's
	/// server addresses (WellezoConstants and the GAME_SERVER_URL setting) at it; Stop ends it and
	/// forgets what it kept.
	/// </summary>
	public static class GameServer
	{
		/// <summary>
		/// The port to listen on; 0 picks a free one (the same one again at later starts while it is free).
		/// </summary>
		public static int Port = ParsePort(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"));

		static readonly object s_lock = new object();
		static HttpListener s_listener;
		static Thread s_thread;
		static ServerState s_state;
		static int s_pickedPort;

		/// <summary>
		/// The address the server answers at ("http://127.0.0.1:port"), or null while stopped.
		/// </summary>
		public static string Url { get; private set; }

		/// <summary>
		/// True while the server is listening.
		/// </summary>
		public static bool IsRunning
		{
			get { return s_listener != null; }
		}

		/// <summary>
		/// Starts listening (once) and points the client at the server. Returns its address.
		/// </summary>
		public static string Start()
		{
			lock (s_lock)
			{
				if (s_listener != null)
				{
					return Url;
				}
				// A free port, once picked, is kept for later starts, so that addresses the client
				// read at an earlier start still reach the server.
				int port = Port != 0 ? Port : (s_pickedPort != 0 ? s_pickedPort : FreePort());
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					if (Port != 0)
					{
						throw;
					}
					port = FreePort();
					listener = new HttpListener();
					listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
					listener.Start();
				}
				if (Port == 0)
				{
					s_pickedPort = port;
				}
				s_listener = listener;
				Url = "http://127.0.0.1:" + port;
				s_state = new ServerState(Url);
				s_thread = new Thread(() => Listen(listener));
				s_thread.IsBackground = true;
				s_thread.Name = "GameServer";
				s_thread.Start();
				PointClientAt(Url);
				return Url;
			}
		}

		/// <summary>
		/// Stops listening; what the server kept is dropped.
		/// </summary>
		public static void Stop()
		{
			HttpListener listener;
			lock (s_lock)
			{
				listener = s_listener;
				s_listener = null;
				s_state = null;
				Url = null;
			}
			if (listener != null)
			{
				listener.Close();
			}
			if (s_thread != null && s_thread != Thread.CurrentThread)
			{
				s_thread.Join(2000);
			}
			s_thread = null;
		}

		/// <summary>
		/// The client's server addresses all lie under url.
		/// </summary>
		static void PointClientAt(string url)
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			WellezoConstants.ServerUrl = url;
			WellezoConstants.DapiUrl = url + "/dapi";
			WellezoConstants.AuctionUrl = url + "/auction";
			WellezoConstants.LambdaUrl = url + "/lambda";
			WellezoConstants.GuildsUrlV2 = url + "/guilds";
			WellezoConstants.FinderUrl = url + "/finder";
			WellezoConstants.LocalizationUrl = url + "/localization";
			WellezoConstants.PbrHostURI = url + "/pbr/";
			SVZRuntime.ZRuntimeUrl = url + "/zruntime";
			VilleRewardService.rewardServiceUrl = url + "/networkrewards/shared/v1/";
			SVAssetManager.ContentServerUrl = url + "/content/";
			Facebook.Unity.FB.GraphUrl = url + "/facebook";
			Wellezo.Payments.IAP.InAppPurchaseSettings.CatalogUrlFormat = url + "/catalog/{0}/{1}-{2}.json";
			// The game data names two addresses in full (settings): they point here too.
			Dictionary<string, string> fullUrls = new Dictionary<string, string>
			{
				{ "TradingCreateUrl", WellezoConstants.AuctionUrl + "/app/{0}/player/{1}/market/{2}" },
				{ "GuildsRemovePlayerUrl", WellezoConstants.GuildsUrlV2 + "/app/{0}/guild/{1}/members/player/{2}" },
			};
			PelneVexDatabase.GetSettingRedirect = key =>
			{
				string fullUrl;
				return key != null && fullUrls.TryGetValue(key, out fullUrl) ? new ProtoSetting { id = key, stringValue = fullUrl } : null;
			};
		}

		static void Listen(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		/// <summary>
		/// The stories a Facebook user (by user id) posted: each action's path and its form; none
		/// while stopped.
		/// </summary>
		public static List<KeyValuePair<string, Dictionary<string, string>>> FacebookPostsOf(string user)
		{
			ServerState state = s_state;
			if (state == null)
			{
				return new List<KeyValuePair<string, Dictionary<string, string>>>();
			}
			lock (state)
			{
				return state.Facebook.PostsOf(user);
			}
		}

		/// <summary>
		/// A reward one of the maker's other games shares with the player (appKey, id, quantity), kept
		/// for the player's redeem; nothing while stopped.
		/// </summary>
		public static void ShareReward(string playerId, Dictionary<string, object> reward)
		{
			ServerState state = s_state;
			if (state != null)
			{
				lock (state)
				{
					state.Rewards.Share(playerId, reward);
				}
			}
		}

		/// <summary>
		/// The track calls the server was sent so far (a copy, each call's fields), none while stopped.
		/// </summary>
		public static List<Dictionary<string, object>> TrackCalls()
		{
			ServerState state = s_state;
			if (state == null)
			{
				return new List<Dictionary<string, object>>();
			}
			lock (state)
			{
				return new List<Dictionary<string, object>>(state.Track.Calls);
			}
		}

		/// <summary>
		/// The back forty's web farm sends the player (zid) a package of goods (amounts by item id).
		/// </summary>
		public static void PutBackFortyPackage(string zid, Dictionary<string, int> goods)
		{
			ServerState state = s_state;
			lock (state)
			{
				state.BackForty.Put(zid, goods);
			}
		}

		/// <summary>
		/// The back forty's web farm takes the goods the player (zid) sent: their amounts by item id.
		/// </summary>
		public static Dictionary<string, int> TakeBackFortyGoods(string zid)
		{
			ServerState state = s_state;
			lock (state)
			{
				return state.BackForty.TakeSent(zid);
			}
		}

		static void Answer(HttpListenerContext context)
		{
			ServerExchange exchange = new ServerExchange(context);
			try
			{
				ServerState state = s_state;
				if (state == null)
				{
					exchange.ReplyError(503, "stopping");
					return;
				}
				lock (state)
				{
					state.Route(exchange);
				}
			}
			catch (Exception e)
			{
				exchange.ReplyError(500, e.Message);
			}
		}

		static int ParsePort(string text)
		{
			int port;
			return int.TryParse(text, out port) ? port : 0;
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Server;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The base of the tests that start the game: each test gets a data folder of its own (a fresh
/// install unless it writes preferences first) and a reset engine, and StartGame starts the game
/// the way host/ does (the server stand-in, GameScenes.Start, then the frame loop) up to the play state.
/// As a new process would, each test starts with no handlers on the game's static events: those the
/// objects of an earlier test left there (a state of a state machine that was never left) go, and
/// the SDK's packages are made anew, and the game knows no alliance yet. The server stand-in keeps
/// the port it picked first, so the server addresses that the game's services keep from an earlier
/// start still reach it.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected const int kMaxFrames = 30 * 120;

	readonly string _dataPath;

	protected GameTest()
	{
		AsNewProcess();
		_dataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
		// A test plays as a player past the tutorial (the game's own switch), unless its class
		// turns the tutorial back on in its constructor.
		SVQuestManager.IsFTUEDisabled = true;
	}

	public void Dispose()
	{
		// The process ends: its net packages stop their checks before the next test, of any kind.
		AsNewProcess();
		SVQuestManager.IsFTUEDisabled = false;
		// The test's thread goes back to the pool: it is no longer the engine's thread, so a late
		// network callback that lands on it is queued (for no one), not run there.
		Wellezo.Core.UnityUtil.UnityThreadDispatcherScript.IsUnityThread = false;
		EngineLoop.DataPath = null;
		Server.GameServer.Stop();
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// What a new process starts without: the engine's objects, the handlers on the game's static
	/// events, the SDK's packages and the alliances known.
	/// </summary>
	static void AsNewProcess()
	{
		EngineLoop.Reset();
		ClearStaticEvents();
		ForgetPackages();
		ForgetAlliances();
		ForgetServerClock();
	}

	/// <summary>
	/// As a new process would, the game has not yet asked the server's clock.
	/// </summary>
	static void ForgetServerClock()
	{
		const BindingFlags kStatic = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(NetStatus).GetField("_serverClockAsked", kStatic).SetValue(null, false);
		typeof(NetStatus).GetField("_serverClockOffset", kStatic).SetValue(null, 0L);
	}

	/// <summary>
	/// The application ends and starts again in the same data folder, as a new process; the server
	/// stand-in keeps running.
	/// </summary>
	protected static void Restart()
	{
		AsNewProcess();
		StartGame();
	}

	/// <summary>
	/// The game goes to the background, its save synced, and starts again.
	/// </summary>
	protected static void RestartSynced()
	{
		bool uploaded = false;
		SVGameManager.Instance.CloudSyncUploadedSuccessfully += () => uploaded = true;
		EngineLoop.Pause(true);
		Assert.True(RunUntilAnswered(() => uploaded), "the save was not uploaded");
		Restart();
	}

	/// <summary>
	/// Writes the saved game the next start loads, in the blob form SVGameManager saves.
	/// </summary>
	protected static void WriteSavedGame(Dictionary<string, object> blob)
	{
		SVBlobIO store = new SVBlobIO();
		store.Contents = Json.Serialize(blob);
		store.WriteContentsToLocalStorageImmediate();
	}

	static void ClearStaticEvents()
	{
		const BindingFlags kStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (Type type in typeof(SVGameManager).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters || (type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)))
			{
				continue;
			}
			foreach (EventInfo staticEvent in type.GetEvents(kStatic | BindingFlags.DeclaredOnly))
			{
				FieldInfo handlers = type.GetField(staticEvent.Name, kStatic | BindingFlags.DeclaredOnly);
				if (handlers != null && typeof(Delegate).IsAssignableFrom(handlers.FieldType))
				{
					handlers.SetValue(null, null);
				}
			}
		}
	}

	/// <summary>
	/// The net packages of the other players' clients the test signed in (SignedInClient).
	/// </summary>
	static readonly List<NetPackage> s_otherPlayersNets = new List<NetPackage>();

	/// <summary>
	/// As a new process would, the SDK's packages (the net package with its thread dispatcher, the
	/// services clients) and its sessions, network zids, the friends it loaded with the handlers that take them (an earlier test's social manager) and the social manager's friend cache (whose making starts the friends' refresh) in memory are made anew at the next start, not kept from an earlier test's engine; the earlier
	/// net packages, the other players' clients' too, end (their periodic connectivity checks stop).
	/// </summary>
	internal static void ForgetPackages()
	{
		typeof(Legacy.Wellezo.Dravalin.WellezoUsersessionManager).GetField("singleton", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		((System.Collections.IDictionary)typeof(Legacy.Wellezo.Dravalin.WellezoMiSocial).GetField("sZidMap", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		typeof(SocialManager).GetField("_friendCache", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Legacy.Wellezo.Dravalin.WellezoMiSocial.Reset();
		Legacy.Wellezo.Dravalin.WellezoMiSocial.ProcessInvitableFriends = null;
		foreach (NetPackage otherPlayersNet in s_otherPlayersNets)
		{
			otherPlayersNet.Dispose();
		}
		s_otherPlayersNets.Clear();
		foreach (FieldInfo field in typeof(DRAVALINPackageManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (field.Name.StartsWith("_", StringComparison.Ordinal) && !field.IsInitOnly && !field.FieldType.IsValueType)
			{
				(field.GetValue(null) as INetPackage)?.Dispose();
				field.SetValue(null, null);
			}
		}
	}

	/// <summary>
	/// As a new process would, the game starts knowing no alliance: the player's alliance, whether
	/// it was asked for, the helping hands donated and the alliance introduction step (the alliance
	/// manager's statics), the alliances kept by id and the conversations kept by id (a fresh server
	/// gives its first guild the same id again), and no help request waiting to be fulfilled.
	/// </summary>
	internal static void ForgetAlliances()
	{
		const BindingFlags kStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		typeof(AllianceManager).GetProperty("CurrentAlliance", kStatic).SetValue(null, null);
		typeof(AllianceManager).GetProperty("IsAllianceInitialized", kStatic).SetValue(null, false);
		typeof(AllianceManager).GetField("_currentAllianceZaldeLin", kStatic).SetValue(null, AllianceZaldeLin.NotStarted);
		AllianceManager.KnightsDonated = 0;
		typeof(AllianceManager).GetField("_joiningForEvent", kStatic).SetValue(null, false);
		((System.Collections.IDictionary)typeof(AllianceInfo).GetField("_cache", kStatic).GetValue(null)).Clear();
		((System.Collections.IDictionary)typeof(SVConversationInfo).GetField("conversations", kStatic).GetValue(null)).Clear();
		typeof(SocialHelpRequest).GetField("_waitingForFulfillRequest", kStatic).SetValue(null, false);
	}

	/// <summary>
	/// Runs frames until the condition holds, giving the server stand-in's thread time to answer
	/// between them; false if it never does.
	/// </summary>
	protected static bool RunUntilAnswered(Func<bool> answered)
	{
		return EngineLoop.RunUntil(() =>
		{
			System.Threading.Thread.Sleep(10);
			return answered();
		}, 1000);
	}

	/// <summary>
	/// Creates an alliance led by the player, as the alliance's create panel does, once the game's
	/// own question for the player's alliance is answered; it is the player's alliance.
	/// </summary>
	protected static AllianceInfo CreateAlliance(string name)
	{
		Assert.True(EngineLoop.RunUntil(() => AllianceManager.IsAllianceInitialized, kMaxFrames), "the alliance was never asked for");
		Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs created = null;
		AllianceManager.Create(new AllianceInfo((string)null) { Name = name, Description = "", Language = "en" }, true, result => created = result);
		Assert.True(EngineLoop.RunUntil(() => created != null, kMaxFrames), "the alliance was not created");
		Assert.Equal(Legacy.Wellezo.Dravalin.GuildsV2.Result.Success, created.Result);
		return AllianceManager.CurrentAlliance;
	}

	/// <summary>
	/// A player's tap on what the interface shows: NGUI's press, select, release and click.
	/// </summary>
	protected static void Tap(GameObject shown)
	{
		Assert.True(shown != null && shown.activeInHierarchy, "nothing shown to tap");
		UICamera.Tap(shown);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// A player's tap on the farm where the entity is seen: a finger put down at its point on the
	/// screen and lifted, which the touch manager hands to the state's gesture listeners.
	/// </summary>
	protected static void TapEntity(GameObject entity)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(entity.transform.position);
		FingerGestures.FeedFinger(0, new Vector2(screen.x, screen.y));
		EngineLoop.Run(2);
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// A player's drag of a tool of a tool window onto an entity of the farm: the finger pressed on
	/// the tool, moved to where the entity shows on the screen, and lifted.
	/// </summary>
	protected static void DragOnto(GameObject tool, GameObject entity)
	{
		Assert.True(tool != null && tool.activeInHierarchy, "no tool shown to drag");
		UICamera.Notify(tool, "OnPress", true);
		Vector3 screen = Camera.main.WorldToScreenPoint(entity.transform.position);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(tool, "OnDrag", new Vector2(1f, 1f));
		UICamera.Notify(tool, "OnPress", false);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// The shown object of that name (the first found, active), or null.
	/// </summary>
	protected static GameObject Shown(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.name == name && t.gameObject.activeInHierarchy)
			{
				return t.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// The farm's entity of that game data id on the new farm (or placed since), or null.
	/// </summary>
	protected static GameObject Entity(string protoId)
	{
		foreach (SVDataScript dataScript in SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>())
		{
			if (dataScript.ProtoInstanceName == protoId)
			{
				return dataScript.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// A services client signed in as the player: a device registered and a token issued at the
	/// sign-in batch, the player id assigned to its zid.
	/// </summary>
	protected internal static ServiceClientBase SignedInClient(string playerId)
	{
		string batch = "{\"c\":[{\"m\":\"auth.registerDevice\",\"al\":{\"password\":\"device-" + playerId + "\"}},{\"m\":\"auth.issueToken\",\"al\":{\"password\":\"device-" + playerId + "\"}}]}";
		Dictionary<string, object> issued = (Dictionary<string, object>)((Dictionary<string, object>)((List<object>)Dapi(batch)["calls"])[1])["data"];
		Dapi("{\"t\":{\"u\":\"" + issued["zid"] + "\"},\"c\":[{\"m\":\"PlayerId.assign\",\"al\":{\"appId\":\"5003\",\"playerId\":\"" + playerId + "\"}}]}");
		NetSettings netSettings = new NetSettings { ActiveCheckPort = new Uri(GameServer.Url).Port };
		NetPackage net = new NetPackage(new UnityWebClient(netSettings), new UnityThreadDispatcher(), netSettings);
		s_otherPlayersNets.Add(net);
		ServicesSettings settings = new ServicesSettings.Builder { WellezoAppId = "5003", WellezoServiceUrl = GameServer.Url + "/pbr/" }.Build();
		ServicesCommonPackage common = new ServicesCommonPackage(net, settings);
		ServiceSession session = new ServiceSession("device-" + playerId, new Zid(issued["zid"].ToString()), Snid.Anonymous, new Snuid(playerId));
		session.SetToken((string)issued["token"], DateTime.UtcNow.AddHours(1));
		session.SetPlayerId(new Pid(playerId));
		common.Client.SetSession(session);
		return common.Client;
	}

	protected internal static Dictionary<string, object> Dapi(string payload)
	{
		using (HttpClient http = new HttpClient())
		{
			HttpResponseMessage reply = http.PostAsync(GameServer.Url + "/dapi", new StringContent("v=1&p=" + Uri.EscapeDataString(payload), Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
			return (Dictionary<string, object>)ServerJson.Parse(reply.Content.ReadAsStringAsync().Result);
		}
	}

	/// <summary>
	/// Starts the game (intro already seen). Game data added by addData goes in once the Globals
	/// scene's objects are made (the game data loaded), before the managers start; then the game runs
	/// to the play state, with the start-up initializers finished.
	/// </summary>
	protected static void StartGame(Action addData = null)
	{
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();
		Server.GameServer.Start();
		GameScenes.Start();
		if (addData != null)
		{
			UnityEngine.SceneManagement.SceneManager.Register(GameScenes.GlobalsScene, () =>
			{
				GameScenes.Build(GameScenes.Globals);
				addData();
			});
		}
		bool reached = EngineLoop.RunUntil(() => SVGameStateManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is PlayState
			&& SVGameManager.Instance.GameDidLoad && SVStartupManager.Finished, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the start did not reach the play state");
	}
}

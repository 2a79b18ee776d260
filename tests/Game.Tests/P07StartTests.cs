using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game the way host/ does (GameScenes.Start, then the frame loop) in a data folder of
/// its own, so each test is a fresh install unless it writes preferences first. The game's classes
/// are read by name, as the scenes name them, so these tests build whichever of them are in the
/// build yet, and fail on the ones that are not.
/// </summary>
public class P07StartTests : IDisposable
{
	const int kMaxFrames = 30 * 120;
	const BindingFlags kMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

	readonly string _dataPath;

	public P07StartTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p07-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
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

	static Type GameType(string name)
	{
		Type type = typeof(EngineLoop).Assembly.GetType(name);
		Assert.True(type != null, name + " is not in the build");
		return type;
	}

	/// <summary>
	/// A static field, property or constant of a game class, or a member of a game object.
	/// </summary>
	static object Get(Type type, object target, string member)
	{
		FieldInfo field = type.GetField(member, kMembers);
		if (field != null)
		{
			return field.GetValue(target);
		}
		PropertyInfo property = type.GetProperty(member, kMembers);
		Assert.True(property != null, type.Name + " has no member " + member);
		return property.GetValue(target);
	}

	static object Call(Type type, object target, string method)
	{
		return type.GetMethod(method, kMembers, null, Type.EmptyTypes, null).Invoke(target, null);
	}

	static string FirstTimeFlag
	{
		get { return (string)Get(GameType("SVBootstrap"), null, "kFirstTimeFlag"); }
	}

	static bool IsPlayingFirstTimeIntro()
	{
		return (bool)Call(GameType("SVBootstrap"), null, "IsPlayingFirstTimeIntro");
	}

	static bool InPlayStateWithHud()
	{
		Type stateManagerType = GameType("SVGameStateManager");
		object stateManager = Get(stateManagerType, null, "Instance");
		Type uiManagerType = GameType("SVUIManager");
		object uiManager = Get(uiManagerType, null, "Instance");
		if (stateManager == null || uiManager == null)
		{
			return false;
		}
		object state = Call(stateManagerType, stateManager, "CurrentState");
		return state != null && state.GetType().Name == "PlayState" && Get(uiManagerType, uiManager, "CurrentHud") != null;
	}

	/// <summary>
	/// Job 0: from the bootstrap scene, through the game data, the start-up initializers and the
	/// player's game, to the play state with its HUD.
	/// </summary>
	[Fact]
	public void StartReachesPlayStateWithTheHud()
	{
		// The intro was seen before, so the start goes straight to the farm.
		PlayerPrefs.SetInt(FirstTimeFlag, 1);
		PlayerPrefs.Save();

		GameScenes.Start();
		bool reached = EngineLoop.RunUntil(InPlayStateWithHud, kMaxFrames);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the start did not reach the play state with its HUD");
		Assert.NotNull(Get(GameType("PelneVexDatabase"), null, "instance"));
		Assert.True((bool)Get(GameType("SVStartupManager"), null, "Finished"));
		Type gameManagerType = GameType("SVGameManager");
		Assert.True((bool)Get(gameManagerType, Get(gameManagerType, null, "Instance"), "GameDidLoad"));
	}

	/// <summary>
	/// Job 35: on a fresh install the preference says the intro was not seen, so the intro plays
	/// after the loading screen; its end is recorded, and the game goes on to play.
	/// </summary>
	[Fact]
	public void FirstTimeIntroPlaysOnAFreshInstallAndIsRecorded()
	{
		Assert.True(IsPlayingFirstTimeIntro());
		int started = 0;
		int ended = 0;
		Action<bool> viewed = isStart =>
		{
			if (isStart)
			{
				started++;
			}
			else
			{
				ended++;
			}
		};
		EventInfo introViewed = GameType("TormeVexNotifications").GetEvent("FirstTimeIntroViewed");
		introViewed.AddEventHandler(null, viewed);
		try
		{
			GameScenes.Start();
			bool recorded = EngineLoop.RunUntil(() => !IsPlayingFirstTimeIntro(), kMaxFrames);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(recorded, "the end of the intro was not recorded");
			Assert.Equal(1, started);
			Assert.Equal(1, ended);
			Assert.Equal(1, PlayerPrefs.GetInt(FirstTimeFlag));
			Assert.True(EngineLoop.RunUntil(InPlayStateWithHud, kMaxFrames));
		}
		finally
		{
			introViewed.RemoveEventHandler(null, viewed);
		}
	}
}

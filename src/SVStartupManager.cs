using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SVStartupManager : MonoBehaviour {

	#region Constants

	const string kLogGroup = "SVStartupManager";

	// This is the key for the int used to record if we failed to start up
	public const string kFailedToLoad = "ForceOnline";

	#endregion

	#region Singleton

	private static SVStartupManager instance;

	#endregion

	#region Instance State

	private bool started = false;

	private int progressTotal = 0;
	private int _percentProgress = 0;
	public int PercentProgress
	{
		get
		{
			return _percentProgress;
		}
		set {
			_percentProgress = value;
			ReportProgress ("StartupProgress", _percentProgress / 100f, "percent", _percentProgress);
		}
	}

	SVInitializerGraph initializerGraph = new SVInitializerGraph();
	HashSet<object> finishedInitializers = new HashSet<object>();
	public static LoadingScreenProgressFunc LoadingScreenProgressFunc;
	public static bool _previousLoadFailed;

	public static bool Finished { get; private set; }
	#endregion

	#region Spin Up Pipeline
	private void ReportProgress(string locKey, float progress, params object[] replacements)
	{
		if (LoadingScreenProgressFunc != null) {
			LoadingScreenProgressFunc (locKey, progress, replacements);
		}
	}




	/// <summary>
	/// Add an initializer coroutine to the startup manager.  Must be called BEFORE 
	/// PerformStartupSequence runs.
	/// </summary>
	/// <param name="initializer">An initializer coroutine.</param>
	/// <param name="dependencies">A list of functions that this function depends on (dependency direction is "start this initializer when all dependencies are complete")</param>
	public static void AddInitializer(SVInitializerCoroutine initializer, params object[] dependencies) {
		// Created on demand so initializers can be added before any scene object exists.
		if (instance == null)
		{
			// Lazily create an instance of this manager.  Should really only ever happen from Unity Editor.
			GameObject gameObjectWithManager = new GameObject(SVStartupManager.kLogGroup);
			instance = gameObjectWithManager.AddComponent<SVStartupManager>();
		}

		if (instance == null)
		{
			throw new Exception("SVStartupManager failed to instantiate");
		}

		if (instance.started)
		{
			throw new Exception("SVStartupManager has already begun PerformStartupSequence.  Consider using an SVInitializerGraph instance if you need it.");
		}

		instance.initializerGraph.AddInitializer(initializer, dependencies);
	}

	/// <summary>
	/// Call this method to indicate that we've started a boot operation.  On the next start up,
	/// We'll be able to see that it was enqueued and can respond accordingly.  If we get to the
	/// SVTitleScreen state and this function was called, the value passed in for the failure
	/// property will be cleared.
	/// </summary>
	public static void SaveStartupFailure()
	{
		PlayerPrefs.SetInt (kFailedToLoad, 1);
	}

	public static void SaveStartupSuccess()
	{
		PlayerPrefs.SetInt (kFailedToLoad, 0);

	}

	public static bool IsRecoveringFromFailedLoad()
	{
		return SVStartupManager._previousLoadFailed;
	}

	private IEnumerator RunInitializer(SVInitializerCoroutine initializer)
	{
		IEnumerator coRoutine = initializer();
		string initializerName = SVInitializerGraph.NodeName(initializer);

		// Time after which a hang is likely; pushed back by 10 seconds each time it passes.
		DateTime hangLikelyPrintTime = SVDateTime.Now.AddSeconds(10);

		while (true)
		{
			// This bit of jiggery-pokery right here is to ensure that any thrown exception gets bubbled out, rather than halting the game.
			try
			{
				// Exceptions from the initializer surface through this coroutine instead of being
				// swallowed.
				if (!coRoutine.MoveNext())
				{
					break;
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			// The hang deadline moves 10 seconds forward every time it passes.
			if (SVDateTime.Now > hangLikelyPrintTime)
			{
				hangLikelyPrintTime = SVDateTime.Now.AddSeconds(10);
			}

			yield return coRoutine.Current;
		}

		SVTimers.SetMilestone ("complete initializer " + initializerName, "Startup", "");

		finishedInitializers.Add (initializer);

		// Integer division, so with 3 initializers progress goes 33, 66, 100; progressTotal is
		// nonzero here because at least this initializer came from the sorted list.
		this.PercentProgress = finishedInitializers.Count * 100 / progressTotal;

	}

	private IEnumerator Start()
	{
		// The flag is read before it is overwritten, so a launch that died mid-startup shows up as
		// a failed previous load.
		_previousLoadFailed = PlayerPrefs.GetInt (kFailedToLoad) == 1;

		// The failure flag is set for the whole of startup and only cleared once every initializer
		// has finished, so a crash or kill anywhere in between is remembered.
		SaveStartupFailure ();

		float time = Time.fixedTime;
		// From here AddInitializer throws, because the sorted list has already been taken.
		started = true;

		this.PercentProgress = 0;

		List<object> tsorted = initializerGraph.TopologicalSort();
		progressTotal = tsorted.Count;

		// Loop while we still have tasks left to complete
		while (tsorted.Count > 0)
		{
			// Iterate the remaining initializers
			for (int i = tsorted.Count - 1; i >= 0; i--)
			{
				// This bit of jiggery-pokery right here is to ensure that any thrown exception gets bubbled out, rather than halting the game.
				try
				{
					object initializer = tsorted [i];
					// Skip any initializers whose dependencies aren't complete
					if (!initializerGraph.CanRun(finishedInitializers, initializer))
					{
						continue;
					}

					// Non-coroutine nodes count as finished at once; coroutine nodes only count
					// when RunInitializer completes.
					if (initializer is SVInitializerCoroutine) {
						StartCoroutine (RunInitializer (initializer as SVInitializerCoroutine));
					} else {
						finishedInitializers.Add (initializer);
					}

					// Remove the initializer from the pending tasks list.
					tsorted.Remove(initializer);
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			// Initializers whose dependencies are still running are retried each fixed update.
			yield return new WaitForFixedUpdate();
		}

		// Wait for coroutine initializers that are still running before reporting completion.
		while (finishedInitializers.Count < progressTotal)
		{
			yield return null;
		}

		// This bit of jiggery-pokery right here is to ensure that any thrown exception gets bubbled out, rather than halting the game.
		try
		{
			// call anything registered to run once the start up is complete
			for (int i = 0, count = finishedCallbacks.Count; i < count; i++)
			{
				finishedCallbacks[i]();
			}
		}
		catch (Exception e)
		{
			throw e;
		}

		finishedCallbacks.Clear();

		this.PercentProgress = 100;

		// Finished turns true only after all coroutines complete, so CallWhenComplete runs
		// actions only once initializers are done.
		Finished = true;

		// Startup success is only saved once every initializer, coroutine ones included, has
		// finished.
		while (finishedInitializers.Count < progressTotal)
		{
			yield return null;
		}

		SaveStartupSuccess ();
	}

	#endregion

	#region event hook-up for callers

	private static List<Action> finishedCallbacks = new List<Action>();

	/// <summary>
	/// Registers a function to be called when the start up procedure has done its business. If the
	/// start up procedure has already been competed, then the callback will be called immediately.
	/// </summary>
	/// <param name="action">The callback function</param>
	public static void CallWhenComplete(Action action)
	{
		// After startup the action runs right away on the caller; before that it is queued and
		// runs once.
		if (Finished)
		{
			action();
		}
		else
		{
			finishedCallbacks.Add(action);
		}
	}

	private void OnDestroy()
	{
		finishedCallbacks.Clear();
		Finished = false;
        PercentProgress = 0;
		instance = null;
	}
	#endregion
}

/// <summary>
///   Encapsulates access to information about the underlying operating system
///   and hardware.
/// </summary>
public class SVSystemInfo
{
	/// <summary>
	/// Gets the device unique identifier.
	/// 
	/// For android, it will be the following cascading conditional: 
	/// if android.os.Build() SERIAL is not empty, we use that.
	/// </summary>
	/// <value>The device unique identifier.</value>
	public static string deviceUniqueIdentifier
	{
		get
		{
			AndroidJavaObject pDevice = new AndroidJavaObject("android.os.Build");
			string serial = pDevice.GetStatic<string>("SERIAL");
			// Null and empty serials both come back as an empty string.
			if (!string.IsNullOrEmpty(serial))
				return serial;

			return string.Empty;
		}
	}
}

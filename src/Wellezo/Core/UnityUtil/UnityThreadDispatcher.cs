/*
 * Implements ThreadDispatcherBase by creating a hidden GameObject with a
 * UnityThreadDispatcherScript, then passing every Invoke, timer and heartbeat request to that
 * script.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
	public class UnityThreadDispatcher : ThreadDispatcherBase
	{
		private UnityThreadDispatcherScript	script;
		private GameObject gameObject;
		
		public UnityThreadDispatcher ()
		{
			gameObject = new GameObject("Unity Thread Dispatcher");
			
			// DontDestroyOnLoad is applied only in play mode, and it keeps the dispatcher alive
			// across scene loads.
			if(Application.isPlaying) {
				GameObject.DontDestroyOnLoad(gameObject);
			}
			
			gameObject.hideFlags = HideFlags.HideAndDontSave;
			
			script = gameObject.AddComponent<UnityThreadDispatcherScript>();
			// The flag is thread-static, so only the constructing thread is marked, and the
			// constructor must run on Unity's main thread.
			UnityThreadDispatcherScript.IsUnityThread = true;
		}
		
		public override void Invoke (Action action)
		{
			script.Invoke(action);
		}
		
		[Obsolete("Replaced by StartTimer(TimeSpan, Action)")]
		public override ITimer StartTimer (float delaySeconds, Action action)
		{
			return script.StartTimer(TimeSpan.FromSeconds(delaySeconds), action);
		}

		public override ITimer StartTimer (TimeSpan delay, Action action)
		{
			return script.StartTimer(delay, action);
		}
		
		public override IHeartBeat GenerateHeartBeat ()
		{
			return new UnityHeartBeat(script);
		}
		
		public override void Dispose ()
		{
			UnityEngine.Object.DestroyImmediate(gameObject);
		}
	}
}

// Part of the stand-in for the UnityHTTP/UniWeb HTTP library: runs the callbacks of finished requests on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HTTP
{
	/// <summary>
	/// A hidden object that, each frame, runs the callbacks of the requests that finished since
	/// the last frame, so callbacks run on the game's thread as the library's do.
	/// </summary>
	internal class ResponseDispatcher : MonoBehaviour
	{
		private static readonly object QueueLock = new object();
		private static readonly Queue<Action> Pending = new Queue<Action>();
		private static ResponseDispatcher instance;
		private static int generation;

		/// <summary>
		/// Raised each time the dispatcher goes (the engine's objects are gone, as at the end of a
		/// process): callbacks of requests sent before then are not run by a later dispatcher.
		/// </summary>
		internal static int Generation
		{
			get { lock (QueueLock) { return generation; } }
		}

		/// <summary>
		/// Makes the dispatcher if there is none; called from the game's thread.
		/// </summary>
		internal static void EnsureExists()
		{
			if (instance != null)
			{
				return;
			}
			GameObject holder = new GameObject("HTTP.ResponseDispatcher");
			holder.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(holder);
			instance = holder.AddComponent<ResponseDispatcher>();
		}

		/// <summary>
		/// Queues a callback for the next frame; safe from any thread. A callback of a request sent
		/// under an earlier dispatcher is dropped.
		/// </summary>
		internal static void Post(Action callback, int sentGeneration)
		{
			lock (QueueLock)
			{
				if (sentGeneration == generation)
				{
					Pending.Enqueue(callback);
				}
			}
		}

		private void Update()
		{
			while (true)
			{
				Action next;
				lock (QueueLock)
				{
					if (Pending.Count == 0)
					{
						return;
					}
					next = Pending.Dequeue();
				}
				next();
			}
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
				lock (QueueLock)
				{
					generation++;
					Pending.Clear();
				}
			}
		}
	}
}

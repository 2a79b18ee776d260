/*
 * Runs actions on Unity's main thread. An action invoked from that thread runs at once; one from
 * any other thread is queued under a lock and runs in the next Update.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
	public class UnityThreadDispatcherScript : MonoBehaviour
	{
		[ThreadStatic]
		public static bool IsUnityThread;

		private object lockObj = new object();
		
		private Queue<Action> writeQueue = new Queue<Action>();
		private Queue<Action> readQueue = new Queue<Action>();
		
		public void Invoke(Action action)
		{
			if(IsUnityThread) {
				action();
			}
			else {
				lock(lockObj) {
					writeQueue.Enqueue(action);
				}
			}
		}
		
		public ITimer StartTimer(TimeSpan delay, Action action)
		{
			return new UnityTimer(delay, action, this);
		}

		public IEnumerator TimerCoroutine(TimeSpan delay, Action action)
		{
			yield return new WaitForSeconds((float)delay.TotalSeconds);
			
			action();
		}
		
		private void Update()
		{
			lock(lockObj) {
				if(writeQueue.Count == 0) {
					return;
				}
				
				// Swapping the queues under the lock and draining outside it lets other threads
				// keep enqueuing while actions run. Those new actions go into the new write queue
				// and run next frame.
				Queue<Action> tempQueue = readQueue;
				readQueue = writeQueue;
				writeQueue = tempQueue;
			}
			
			while(readQueue.Count > 0) {
				readQueue.Dequeue()();
			}
		}
	}
}

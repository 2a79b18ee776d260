/*
 * Runs an action once after a delay as a coroutine on the dispatcher script. Start, cancel and
 * restart all go through the script's Invoke so that they execute on Unity's main thread.
 */
using UnityEngine;
using System.Collections;
using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
	public class UnityTimer : ITimer
	{
		private UnityThreadDispatcherScript script;
		private IEnumerator coroutine;
		private Action action;
		
		public UnityTimer (TimeSpan delay, Action action, UnityThreadDispatcherScript script)
		{
			this.script = script;
			this.action = action;
			this.coroutine = script.TimerCoroutine(delay, action);
			
			script.Invoke(() => {
				script.StartCoroutine(coroutine);
			});
		}
		
		public void Cancel()
		{
			script.Invoke(() => {
				script.StopCoroutine(coroutine);
			});
		}
				
		public void RestartWithTime(float newTime)
		{
			RestartWithTime(TimeSpan.FromSeconds(newTime));
		}

		public void RestartWithTime(TimeSpan newTime)
		{
			// Stopping and restarting run as one step on the main thread, so the old coroutine is
			// stopped before the new one starts.
			script.Invoke(() => {
				Cancel();
				coroutine = script.TimerCoroutine(newTime, action);
				script.StartCoroutine(coroutine);
			});
		}
	}
}

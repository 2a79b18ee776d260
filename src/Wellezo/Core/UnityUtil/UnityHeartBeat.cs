/*
 * Raises HeartBeat once per frame, at the end of the frame, from a coroutine on the given
 * dispatcher script. The constructor starts that coroutine and Dispose stops it, both through the
 * script's Invoke.
 */
using System.Collections;
using System;

namespace Wellezo.Core.UnityUtil
{
	public class UnityHeartBeat : Core.Util.IHeartBeat
	{
		public event Action HeartBeat;

		private UnityThreadDispatcherScript script;
		private IEnumerator coroutine;
		
		public UnityHeartBeat (UnityThreadDispatcherScript script)
		{
			this.script = script;
			
			coroutine = TimerCoroutine();
			
			script.Invoke(() => {
				script.StartCoroutine(coroutine);
			});
		}
		
		public void Dispose ()
		{
			// Kept in a local because the field is set to null below, which can happen before the
			// queued stop runs.
			var stopping = coroutine;
			script.Invoke(() => {
				script.StopCoroutine(stopping);
			});
			
			coroutine = null;
		}

		private IEnumerator TimerCoroutine()
		{
			while (true) {
				var temp = HeartBeat;
				if (temp != null) {
					temp();
				}
				yield return new UnityEngine.WaitForEndOfFrame();
			}
		}
	}
}

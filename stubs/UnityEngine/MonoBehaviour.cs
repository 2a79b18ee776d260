// Stands in for the Unity engine: the base of the game's scripts (life cycle messages, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_enabledSeen;
		internal bool m_started;
		internal bool m_startQueued;
		internal bool m_hooksBound;
		internal Action m_update;
		internal Action m_lateUpdate;
		internal Action m_fixedUpdate;

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.CallForResult(this, methodName, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutines(this, c => c.m_routine == routine && routine != null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, c => true);
		}

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}

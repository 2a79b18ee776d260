// Stands in for the Unity engine: a running coroutine (a stack of enumerators and what it waits for).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Coroutine,
			Operation
		}

		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal Wait m_wait;
		internal double m_until;
		internal Coroutine m_waitOn;
		internal AsyncOperation m_operation;
		internal int m_frame;
		internal bool m_done;

		internal Coroutine()
		{
		}
	}
}

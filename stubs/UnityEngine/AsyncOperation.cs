// Stands in for the Unity engine: an operation that finishes over frames (a coroutine can wait for it).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_isDone;
		internal Func<float> m_progress;

		public bool isDone
		{
			get { return m_isDone == null || m_isDone(); }
		}

		public float progress
		{
			get
			{
				if (m_progress != null)
				{
					return m_progress();
				}
				return isDone ? 1f : 0f;
			}
		}

		public int priority { get; set; }
	}
}

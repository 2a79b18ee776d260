// Stands in for FingerGestures (the FingerGestures input library): the fingers on the screen, updated once a frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fingers on the screen. Each frame (on the first read of that frame) every finger takes its
/// place from what was fed with FeedFinger/LiftFinger: the engine's Input holds no touches of its
/// own, so a caller that wants gestures feeds finger positions here.
/// </summary>
public static class FingerGestures
{
	/// <summary>
	/// How many fingers are followed.
	/// </summary>
	public const int MaxFingers = 5;

	private static readonly Finger[] fingers = new Finger[MaxFingers];
	private static readonly bool[] fedDown = new bool[MaxFingers];
	private static readonly Vector2[] fedPositions = new Vector2[MaxFingers];
	private static readonly FingerList touches = new FingerList();
	private static readonly FingerList allFingers = new FingerList();
	private static int updatedFrame = -1;

	static FingerGestures()
	{
		for (int i = 0; i < MaxFingers; i++)
		{
			fingers[i] = new Finger(i);
			allFingers.Add(fingers[i]);
		}
	}

	/// <summary>
	/// Puts finger <paramref name="index"/> down at the screen position, or moves it there; the
	/// fingers take it on the next frame.
	/// </summary>
	public static void FeedFinger(int index, Vector2 position)
	{
		fedDown[index] = true;
		fedPositions[index] = position;
		if (index == 0)
		{
			Input.s_pointer = position;
		}
	}

	/// <summary>
	/// Lifts finger <paramref name="index"/>; the fingers take it on the next frame.
	/// </summary>
	public static void LiftFinger(int index)
	{
		fedDown[index] = false;
	}

	/// <summary>
	/// Every finger, down or not.
	/// </summary>
	public static IFingerList Fingers
	{
		get
		{
			UpdateFingers();
			return allFingers;
		}
	}

	/// <summary>
	/// The fingers that are down this frame.
	/// </summary>
	public static IFingerList Touches
	{
		get
		{
			UpdateFingers();
			return touches;
		}
	}

	/// <summary>
	/// Brings the fingers to this frame, once a frame.
	/// </summary>
	internal static void UpdateFingers()
	{
		if (updatedFrame == Time.frameCount)
		{
			return;
		}
		updatedFrame = Time.frameCount;
		touches.Clear();
		foreach (Finger finger in fingers)
		{
			finger.Update(fedDown[finger.Index], fedPositions[finger.Index]);
			if (finger.IsDown)
			{
				touches.Add(finger);
			}
		}
	}

	/// <summary>
	/// One finger: whether it is down, and where it is and was last frame.
	/// </summary>
	public class Finger
	{
		internal Finger(int index)
		{
			Index = index;
		}

		public int Index { get; private set; }

		/// <summary>
		/// Down this frame.
		/// </summary>
		public bool IsDown { get; private set; }

		/// <summary>
		/// Down last frame.
		/// </summary>
		public bool WasDown { get; private set; }

		/// <summary>
		/// Where the finger is (where it was lifted, once up).
		/// </summary>
		public Vector2 Position { get; private set; }

		/// <summary>
		/// Where the finger was last frame.
		/// </summary>
		public Vector2 PreviousPosition { get; private set; }

		internal void Update(bool down, Vector2 position)
		{
			WasDown = IsDown;
			PreviousPosition = Position;
			IsDown = down;
			if (!down)
			{
				return;
			}
			Position = position;
			if (!WasDown)
			{
				PreviousPosition = position;
			}
		}
	}

	/// <summary>
	/// A read-only list of fingers.
	/// </summary>
	public interface IFingerList : IEnumerable<Finger>
	{
		Finger this[int index] { get; }

		int Count { get; }
	}

	/// <summary>
	/// The list of fingers the library hands out.
	/// </summary>
	public class FingerList : IFingerList
	{
		private readonly List<Finger> list = new List<Finger>();

		public Finger this[int index]
		{
			get { return list[index]; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		internal void Add(Finger finger)
		{
			list.Add(finger);
		}

		internal void Clear()
		{
			list.Clear();
		}

		public IEnumerator<Finger> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

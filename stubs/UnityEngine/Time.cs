// Stands in for the Unity engine: the game clock, advanced by the frame loop (EngineLoop) a fixed frame time each frame.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Seconds the last frame took, scaled by timeScale.</summary>
		public static float deltaTime
		{
			get { return EngineLoop.FrameTime * EngineLoop.s_timeScale; }
		}

		public static float unscaledDeltaTime
		{
			get { return EngineLoop.FrameTime; }
		}

		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return EngineLoop.FrameTime; }
			set { }
		}

		public static float time
		{
			get { return EngineLoop.s_time; }
		}

		public static float fixedTime
		{
			get { return EngineLoop.s_fixedTime; }
		}

		public static float unscaledTime
		{
			get { return EngineLoop.s_unscaledTime; }
		}

		/// <summary>The unscaled clock of the frame loop (frames times the frame time).</summary>
		public static float realtimeSinceStartup
		{
			get { return EngineLoop.s_unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return EngineLoop.s_time - EngineLoop.s_levelLoadTime; }
		}

		public static int frameCount
		{
			get { return EngineLoop.s_frameCount; }
		}

		/// <summary>Kept only: the frame loop always advances the fixed frame time.</summary>
		public static int captureFramerate { get; set; }

		public static float timeScale
		{
			get { return EngineLoop.s_timeScale; }
			set { EngineLoop.s_timeScale = value; }
		}
	}
}

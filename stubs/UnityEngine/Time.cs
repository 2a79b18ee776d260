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

		public static float time
		{
			get { return (float)EngineLoop.s_time; }
		}

		public static float fixedTime
		{
			get { return (float)EngineLoop.s_fixedTime; }
		}

		/// <summary>The unscaled clock of the frame loop (frames times the frame time).</summary>
		public static float realtimeSinceStartup
		{
			get { return (float)EngineLoop.s_unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(EngineLoop.s_time - EngineLoop.s_levelLoadTime); }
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

// Stands in for the Unity engine: Time, the frame clock that Engine.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		static float s_timeScale = 1f;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		// The physics step runs once a frame here, so its length is the frame's.
		public static float fixedDeltaTime { get { return deltaTime; } }

		public static float time { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static float timeSinceLevelLoad { get; private set; }

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		// One frame of deltaTime unscaled seconds; the real time follows the simulated clock.
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * s_timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void LevelLoaded()
		{
			timeSinceLevelLoad = 0f;
		}

		internal static void Reset()
		{
			s_timeScale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			timeSinceLevelLoad = 0f;
			frameCount = 0;
		}
	}
}

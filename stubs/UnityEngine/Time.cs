// Stand-in for UnityEngine.Time (the Unity engine is not on these machines): simulated time advanced
// by the host one fixed frame at a time, so runs are repeatable.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double timeExact;
		internal static double fixedTimeExact;
		internal static double realTime;
		internal static bool inFixed;
		static float frameDelta;
		static float unscaledDelta;

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static int frameCount { get; private set; }

		// Inside FixedUpdate the fixed step's values, as Unity gives them.
		public static float time
		{
			get { return (float)(inFixed ? fixedTimeExact : timeExact); }
		}

		public static float deltaTime
		{
			get { return inFixed ? fixedDeltaTime : frameDelta; }
		}

		public static float unscaledDeltaTime
		{
			get { return unscaledDelta; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)realTime; }
		}

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			unscaledDelta = frameTime;
			realTime += frameTime;
			frameDelta = frameTime * timeScale;
			timeExact += frameDelta;
		}

		internal static void BeginFixed()
		{
			fixedTimeExact += fixedDeltaTime;
			inFixed = true;
		}

		internal static void Reset()
		{
			timeExact = fixedTimeExact = realTime = 0;
			inFixed = false;
			frameDelta = unscaledDelta = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}

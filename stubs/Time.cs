// Stand-in for the Unity engine: Time (one frame is 1/60 s of real time, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		internal const float frame = 1f / 60f;
		internal static double t, real, fixedAcc;
		internal static float dt = frame;
		internal static bool inFixed;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = frame;
		public static int frameCount;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return frame; } }
		public static float time { get { return (float)t; } }
		public static float realtimeSinceStartup { get { return (float)real; } }

		internal static void Begin()
		{
			frameCount++;
			dt = frame * timeScale;
			t += dt;
			real += frame;
			fixedAcc += dt;
		}

		internal static void Reset()
		{
			t = real = fixedAcc = 0;
			dt = frame;
			timeScale = 1f;
			fixedDeltaTime = frame;
			frameCount = 0;
			inFixed = false;
		}
	}
}

// Stand-in for UnityEngine.Time. PlayerLoop advances it by the fixed PlayerLoop.FrameTime (real) per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, fixedT, real;
		internal static bool inFixed;
		static float frameDelta, scale = 1f;

		/// <summary>fixedDeltaTime inside FixedUpdate, else FrameTime * timeScale.</summary>
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float time => (float)(inFixed ? fixedT : t);
		public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup => (float)real;
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = PlayerLoop.FrameTime;
			// realtimeSinceStartup advances by the fixed frame time here, not by wall-clock time
			// as in Unity.
			real += PlayerLoop.FrameTime;
			frameDelta = PlayerLoop.FrameTime * scale;
			t += frameDelta;
		}
		internal static void Reset()
		{
			t = fixedT = real = 0; inFixed = false; frameDelta = 0f; scale = 1f;
			fixedDeltaTime = 0.02f; unscaledDeltaTime = 0f; frameCount = 0;
		}
	}
}

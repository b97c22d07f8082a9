// Stand-in for the Unity engine (UnityEngine): working replacement, headless; the frame loop's clock (Engine.Step sets it).
namespace UnityEngine
{
	public sealed class Time
	{
		// Scaled and unscaled time since the start (seconds), kept in double so long runs stay exact.
		internal static double s_time;
		internal static double s_realtime;
		internal static int frameCount;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time => (float)s_time;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}
}

// Stand-in for the Unity engine (UnityEngine): plain, headless; a screen of the baseline phone density (160 dpi).
namespace UnityEngine
{
	public sealed class Screen
	{
		public static float dpi => 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		internal const int SystemSetting = -2;
	}
}

// Stand-in for the Unity engine (UnityEngine): plain, headless; immediate-mode GUI calls draw nothing.
namespace UnityEngine
{
	public sealed class GUILayout
	{
		public static void Label(string _text, params GUILayoutOption[] _options) { }
	}

	public sealed class GUILayoutOption
	{
	}
}

// Stand-in for the Unity engine (UnityEngine): working replacement, headless; logs go to the console (unless Engine.Quiet) and to Application.logMessageReceived; nothing is drawn.
namespace UnityEngine
{
	public sealed class Debug
	{
		/// <summary>
		/// Listeners get an empty stack trace, unlike Unity's.
		/// </summary>
		public static void Log(object _message) => Engine.Write(LogType.Log, _message, "");
		public static void LogWarning(object _message) => Engine.Write(LogType.Warning, _message, "");
		public static void LogError(object _message) => Engine.Write(LogType.Error, _message, "");
		// The stand-in's other parts log the exceptions they catch through it.
		public static void LogException(System.Exception _exception) => Engine.LogException(_exception);

		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration, bool _depthTest) { }
	}
}

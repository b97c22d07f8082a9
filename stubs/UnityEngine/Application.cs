// Stand-in for the Unity engine (UnityEngine): working replacement, headless; an Android build of com.quavovel.littlemage. Quit only raises Engine.QuitRequested (the start program ends the loop).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
	}

	public enum SystemLanguage
	{
		English,
		Japanese,
		Korean,
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception,
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string _condition, string _stackTrace, LogType _type) => logMessageReceived?.Invoke(_condition, _stackTrace, _type);

		// The folder exists once asked for.
		public static string persistentDataPath
		{
			get
			{
				string path = Engine.strPersistentPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.Korean;
		public static string identifier => "com.quavovel.littlemage";
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;

		// Sends OnApplicationQuit to the live behaviours and saves PlayerPrefs, as a quitting player does.
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Debug.Log("[app] Quit");
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void OpenURL(string _url) => Debug.Log("[app] OpenURL " + _url);
	}
}

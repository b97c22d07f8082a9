// Stand-in for the Unity engine (UnityEngine): working replacement; keys held in memory, read from and saved to a text file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		const string strFile = "PlayerPrefs.txt";
		static Dictionary<string, object> dicPrefs;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (dicPrefs == null) dicPrefs = Read();
				return dicPrefs;
			}
		}

		// Drops the memory copy: the next use reads the file again.
		internal static void Drop() => dicPrefs = null;

		public static int GetInt(string _key, int _defaultValue = 0) => Prefs.TryGetValue(_key, out object v) && v is int n ? n : _defaultValue;
		public static float GetFloat(string _key, float _defaultValue = 0f) => Prefs.TryGetValue(_key, out object v) && v is float f ? f : _defaultValue;
		public static string GetString(string _key, string _defaultValue = "") => Prefs.TryGetValue(_key, out object v) && v is string s ? s : _defaultValue;

		public static void SetInt(string _key, int _value) => Prefs[_key] = _value;
		public static void SetFloat(string _key, float _value) => Prefs[_key] = _value;
		public static void SetString(string _key, string _value) => Prefs[_key] = _value ?? "";

		public static bool HasKey(string _key) => Prefs.ContainsKey(_key);
		public static void DeleteAll() => Prefs.Clear();

		// One key a line: type letter, key and value, tab-separated and escaped.
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			// Only this call writes the file, here a text file under persistentDataPath, whereas
			// Unity keeps PlayerPrefs in its own per-platform store, such as the registry on
			// Windows and a plist on macOS.
			File.WriteAllText(Path.Combine(Application.persistentDataPath, strFile), sb.ToString(), Encoding.UTF8);
		}

		static Dictionary<string, object> Read()
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			string path = Path.Combine(Application.persistentDataPath, strFile);
			if (!File.Exists(path)) return dic;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) dic[key] = n;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) dic[key] = f;
				else if (parts[0] == "s") dic[key] = value;
			}
			return dic;
		}

		static string Escape(string _s) => _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string _s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _s.Length; i++)
			{
				char c = _s[i];
				if (c == '\\' && i + 1 < _s.Length)
				{
					char e = _s[++i];
					sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}

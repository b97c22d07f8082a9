// Stand-in for the Unity engine (UnityEngine): working replacement, headless; prefabs registered by path (Engine.RegisterPrefab), text assets read from the data files shipped under Resources/ beside the program, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] arrExtensions = { ".csv", ".txt", ".json", ".xml", ".bytes" };
		static readonly Dictionary<string, Object> dicBlanks = new Dictionary<string, Object>();

		internal static void Forget() => dicBlanks.Clear();

		public static T Load<T>(string _path) where T : Object => Load(_path, typeof(T)) as T;

		public static Object Load(string _path) => Load(_path, typeof(Object));

		static Object Load(string _path, Type _type)
		{
			GameObject prefab = Engine.FindPrefab(_path);
			if (prefab != null)
			{
				if (_type.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(_type)) return prefab.GetComponent(_type);
			}
			if (_type == typeof(TextAsset) || _type == typeof(Object))
			{
				TextAsset ta = LoadText(_path);
				if (ta != null || _type == typeof(TextAsset))
				{
					if (ta == null) Debug.LogWarning("[Resources] no data file for '" + _path + "'");
					return ta;
				}
			}
			if (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract)
			{
				Debug.LogWarning("[Resources] nothing registered at '" + _path + "' (" + _type.Name + ")");
				return null;
			}
			// Art and other assets: a blank of that type, the same one for the same path.
			string key = _type.FullName + ":" + _path;
			Object blank;
			if (!dicBlanks.TryGetValue(key, out blank) || blank == null)
			{
				blank = (Object)Engine.New(_type);
				blank.name = _path.Substring(_path.LastIndexOf('/') + 1);
				dicBlanks[key] = blank;
			}
			return blank;
		}

		// Resources/<path>.<ext> beside the running assembly; letter case is not minded (as on Unity's file systems).
		static TextAsset LoadText(string _path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string[] parts = _path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
			if (dir == null || !Directory.Exists(dir)) return null;
			string last = parts[parts.Length - 1];
			string[] files = Directory.GetFiles(dir);
			foreach (string ext in arrExtensions)
				foreach (string f in files)
					if (string.Equals(Path.GetFileName(f), last + ext, StringComparison.OrdinalIgnoreCase))
						return new TextAsset(File.ReadAllBytes(f)) { name = last };
			return null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		internal TextAsset(byte[] _bytes = null) { m_bytes = _bytes ?? new byte[0]; }

		// UTF-8, without a byte order mark.
		public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
		public byte[] bytes => m_bytes;
	}
}

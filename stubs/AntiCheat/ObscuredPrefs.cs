// Replacement for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): working; values (and key names) are stored encrypted under a fixed app key in UnityEngine.PlayerPrefs.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		private const string strAppKey = "LittleMage.ObscuredPrefs";

		private const char cInt = 'i';
		private const char cFloat = 'f';
		private const char cString = 's';
		private const char cBool = 'b';

		public static void SetInt(string _key, int _value) { Write(_key, cInt, _value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string _key) { return GetInt(_key, 0); }
		public static int GetInt(string _key, int _default)
		{
			int nValue;
			string str = Read(_key, cInt);
			return str != null && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue) ? nValue : _default;
		}

		public static void SetFloat(string _key, float _value) { Write(_key, cFloat, _value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string _key) { return GetFloat(_key, 0f); }
		public static float GetFloat(string _key, float _default)
		{
			float fValue;
			string str = Read(_key, cFloat);
			return str != null && float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : _default;
		}

		public static void SetString(string _key, string _value) { Write(_key, cString, _value ?? string.Empty); }
		public static string GetString(string _key) { return GetString(_key, string.Empty); }
		public static string GetString(string _key, string _default)
		{
			string str = Read(_key, cString);
			return str ?? _default;
		}

		public static void SetBool(string _key, bool _value) { Write(_key, cBool, _value ? "1" : "0"); }
		public static bool GetBool(string _key, bool _default)
		{
			string str = Read(_key, cBool);
			return str == null ? _default : str == "1";
		}

		public static bool HasKey(string _key) { return PlayerPrefs.HasKey(KeyName(_key)); }

		public static void DeleteAll() { PlayerPrefs.DeleteAll(); }

		public static void Save() { PlayerPrefs.Save(); }

		// The stored key: the key name encrypted under the app key alone, so the same name always maps to the same entry.
		private static string KeyName(string _key)
		{
			return "op_" + Convert.ToHexString(Crypt(Encoding.UTF8.GetBytes(_key), strAppKey));
		}

		private static void Write(string _key, char _type, string _value)
		{
			byte[] arrPlain = Encoding.UTF8.GetBytes(_type + ":" + _value);
			PlayerPrefs.SetString(KeyName(_key), Convert.ToHexString(Crypt(arrPlain, strAppKey + _key)));
		}

		// The plain value, or null when the key is missing, was stored as another type or does not decrypt.
		private static string Read(string _key, char _type)
		{
			string strKey = KeyName(_key);
			if (!PlayerPrefs.HasKey(strKey)) { return null; }
			string strPlain;
			try
			{
				strPlain = Encoding.UTF8.GetString(Crypt(Convert.FromHexString(PlayerPrefs.GetString(strKey, string.Empty)), strAppKey + _key));
			}
			catch (FormatException)
			{
				return null;
			}
			if (strPlain.Length < 2 || strPlain[0] != _type || strPlain[1] != ':') { return null; }
			return strPlain.Substring(2);
		}

		private static byte[] Crypt(byte[] _data, string _key)
		{
			byte[] arrKey = Encoding.UTF8.GetBytes(_key);
			byte[] arrOut = new byte[_data.Length];
			for (int i = 0; i < _data.Length; i++)
			{
				arrOut[i] = (byte)(_data[i] ^ arrKey[i % arrKey.Length] ^ (byte)(i * 31 + 17));
			}
			return arrOut;
		}
	}
}

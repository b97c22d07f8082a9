// Replacement for JsonFx 1.x's static JSON reader (JsonFx.Json.JsonReader): working, hands the parsing on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	// Objects come back as Dictionary<string, object>; arrays as Dictionary<string, object>[] when every item is an object
	// (or null), else as object[]; numbers as long (or a bigger integer) / double; strings, bools and null as themselves.
	public static class JsonReader
	{
		public static T Deserialize<T>(string _json)
		{
			return (T)Deserialize(_json, typeof(T));
		}

		public static object Deserialize(string _json, Type _type)
		{
			JToken token;
			using (var reader = new JsonTextReader(new System.IO.StringReader(_json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				token = JToken.Load(reader);
			}
			object value = ToPlain(token);
			if (value == null || _type == typeof(object) || _type.IsInstanceOfType(value)) { return value; }
			if (_type.IsArray && value is object[] arr)
			{
				Type tItem = _type.GetElementType();
				Array arrOut = Array.CreateInstance(tItem, arr.Length);
				for (int i = 0; i < arr.Length; i++) { arrOut.SetValue(arr[i], i); }
				return arrOut;
			}
			return token.ToObject(_type);
		}

		private static object ToPlain(JToken _token)
		{
			switch (_token.Type)
			{
				case JTokenType.Object:
					var dic = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)_token).Properties()) { dic[p.Name] = ToPlain(p.Value); }
					return dic;
				case JTokenType.Array:
					var ja = (JArray)_token;
					bool bAllObjects = ja.Count > 0;
					bool bAnyObject = false;
					foreach (JToken t in ja)
					{
						if (t.Type == JTokenType.Object) { bAnyObject = true; }
						else if (t.Type != JTokenType.Null) { bAllObjects = false; }
					}
					object[] arr = bAllObjects && bAnyObject ? new Dictionary<string, object>[ja.Count] : new object[ja.Count];
					for (int i = 0; i < ja.Count; i++) { arr[i] = ToPlain(ja[i]); }
					return arr;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)_token).Value;
			}
		}
	}
}

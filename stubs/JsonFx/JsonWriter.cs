// Replacement for JsonFx 1.x's static JSON writer (JsonFx.Json.JsonWriter): working, hands the writing on to Newtonsoft.Json.
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	// Dictionaries as objects, lists and arrays as arrays, a class's public fields and properties as an object;
	// ObscuredInt/Float/Bool/String values are written as their plain values.
	public static class JsonWriter
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			Converters = { new ObscuredConverter() },
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string Serialize(object _value)
		{
			return JsonConvert.SerializeObject(_value, Formatting.None, settings);
		}

		private sealed class ObscuredConverter : JsonConverter
		{
			public override bool CanRead { get { return false; } }

			public override bool CanConvert(Type _type)
			{
				return _type == typeof(ObscuredInt) || _type == typeof(ObscuredFloat) || _type == typeof(ObscuredBool) || _type == typeof(ObscuredString);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter _writer, object _value, JsonSerializer _serializer)
			{
				if (_value is ObscuredInt) { _writer.WriteValue(((ObscuredInt)_value).GetDecrypted()); }
				else if (_value is ObscuredFloat) { _writer.WriteValue(((ObscuredFloat)_value).GetDecrypted()); }
				else if (_value is ObscuredBool) { _writer.WriteValue(((ObscuredBool)_value).GetDecrypted()); }
				else if (_value is ObscuredString) { _writer.WriteValue(((ObscuredString)_value).GetDecrypted()); }
				else { _writer.WriteNull(); }
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader _reader, Type _type, object _existing, JsonSerializer _serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}

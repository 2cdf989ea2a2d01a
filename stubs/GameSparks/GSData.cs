// Stand-in for the GameSparks server and SDK (GameSparks.Core): GSData, the SDK's view of a JSON object
// (objects are IDictionary<string, object>, arrays List<object>, numbers long or double).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameSparks.Core
{
	/// <summary>
	/// Reads typed values from a string-keyed dictionary of plain JSON values: a missing key, a
	/// null name or a value of another type gives null. Numbers convert both ways, and a double
	/// read as long is truncated, so 2.9 gives 2. A nested dictionary is wrapped in a new GSData
	/// that shares it rather than copying it. GSRequestData writes entries into the same
	/// dictionary. GSJson parses text with System.Text.Json, turning 3 into a long and 3.5 into a
	/// double, and writes those values back out as JSON text.
	/// </summary>
	public class GSData
	{
		protected IDictionary<string, object> _data;

		public GSData() : this(new Dictionary<string, object>()) { }

		public GSData(IDictionary<string, object> data) { _data = data ?? new Dictionary<string, object>(); }

		public IDictionary<string, object> BaseData { get { return _data; } }

		public string JSON { get { return GSJson.Write(_data); } }

		public bool ContainsKey(string name) { return _data.ContainsKey(name); }

		object Get(string name)
		{
			object value;
			return name != null && _data.TryGetValue(name, out value) ? value : null;
		}

		public string GetString(string name) { return Get(name) as string; }

		public long? GetNumber(string name) { return GetLong(name); }

		public long? GetLong(string name)
		{
			object value = Get(name);
			if (value is long || value is int) return Convert.ToInt64(value);
			if (value is double) return (long)(double)value;
			return null;
		}

		public int? GetInt(string name) { long? value = GetLong(name); return value.HasValue ? (int)value.Value : (int?)null; }

		public float? GetFloat(string name) { double? value = GetDouble(name); return value.HasValue ? (float)value.Value : (float?)null; }

		public double? GetDouble(string name)
		{
			object value = Get(name);
			if (value is long || value is int || value is double || value is float) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			return null;
		}

		public bool? GetBoolean(string name) { object value = Get(name); return value is bool ? (bool)value : (bool?)null; }

		public GSData GetGSData(string name)
		{
			object value = Get(name);
			if (value is GSData) return (GSData)value;
			IDictionary<string, object> dictionary = value as IDictionary<string, object>;
			return dictionary != null ? new GSData(dictionary) : null;
		}

		[Obsolete("Use GetGSData")]
		public GSData GetObject(string name) { return GetGSData(name); }

		public List<GSData> GetGSDataList(string name)
		{
			List<object> list = Get(name) as List<object>;
			if (list == null) return null;
			List<GSData> result = new List<GSData>();
			foreach (object item in list)
			{
				IDictionary<string, object> dictionary = item as IDictionary<string, object>;
				result.Add(item is GSData ? (GSData)item : dictionary != null ? new GSData(dictionary) : null);
			}
			return result;
		}

		[Obsolete("Use GetGSDataList")]
		public List<object> GetObjectList(string name) { return Get(name) as List<object>; }

		public List<string> GetStringList(string name)
		{
			IEnumerable list = Get(name) as IEnumerable;
			if (list == null || list is string) return null;
			List<string> result = new List<string>();
			foreach (object item in list) result.Add(item as string);
			return result;
		}

		public override string ToString() { return JSON; }
	}

	/// <summary>Data the client builds for a request (same JSON view as GSData).</summary>
	public class GSRequestData : GSData
	{
		public GSRequestData() { }

		public GSRequestData(IDictionary<string, object> data) : base(data) { }

		public GSRequestData(string json) : base(GSJson.Parse(json) as IDictionary<string, object>) { }

		public GSRequestData AddString(string name, string value) { _data[name] = value; return this; }

		public GSRequestData AddObject(string name, object value) { _data[name] = value; return this; }
	}

	/// <summary>Reads and writes JSON as the SDK's plain values (dictionaries, lists, strings, long, double, bool, null).</summary>
	internal static class GSJson
	{
		public static object Parse(string json)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return From(document.RootElement);
		}

		static object From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject()) dictionary[property.Name] = From(property.Value);
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray()) list.Add(From(item));
					return list;
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number:
					long integer;
					return element.TryGetInt64(out integer) ? (object)integer : element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Write(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) To(writer, value);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void To(Utf8JsonWriter writer, object value)
		{
			if (value is GSData) value = ((GSData)value).BaseData;
			if (value == null) writer.WriteNullValue();
			else if (value is string) writer.WriteStringValue((string)value);
			else if (value is bool) writer.WriteBooleanValue((bool)value);
			else if (value is double || value is float || value is decimal) writer.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			else if (value.GetType().IsPrimitive || value is Enum) writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (value is IDictionary<string, object>)
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
				{
					writer.WritePropertyName(pair.Key);
					To(writer, pair.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value) To(writer, item);
				writer.WriteEndArray();
			}
			else writer.WriteStringValue(value.ToString());
		}
	}
}

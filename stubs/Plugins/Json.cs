// Stand-in for the MiniJSON / RMiniJSON parsers shipped with the plugins and Prime31.Utils; parsing and writing go to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace RMiniJSON
{
	// Objects as Dictionary<string,object>, arrays as List<object>, whole numbers as long, others as double; null on bad text.
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return JsonText.Parse(json, false);
		}

		public static string Serialize(object obj)
		{
			return JsonText.Write(obj);
		}
	}
}

// Hashtable/ArrayList flavour (the sign-in plugin's decoder). The second argument is accepted and not used.
public static class MiniJSON
{
	public static object jsonDecode(string json, bool unused)
	{
		return JsonText.Parse(json, true);
	}
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			UnityEngine.Debug.Log(JsonText.Write(obj));
		}
	}
}

internal static class JsonText
{
	internal static object Parse(string json, bool hashtables)
	{
		if (json == null) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement, hashtables);
		} catch (JsonException) {
			return null;
		}
	}

	static object Convert(JsonElement e, bool hashtables)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			IDictionary d = hashtables ? (IDictionary)new Hashtable() : new Dictionary<string, object>();
			foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value, hashtables);
			return d;
		case JsonValueKind.Array:
			IList l = hashtables ? (IList)new ArrayList() : new List<object>();
			foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i, hashtables));
			return l;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number:
			long n;
			if (e.TryGetInt64(out n)) return n;
			return e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}

	// Dictionaries, lists, strings, bools and numbers as JSON; any other object as its ToString() text.
	internal static string Write(object obj)
	{
		MemoryStream ms = new MemoryStream();
		using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Write(w, obj);
		return Encoding.UTF8.GetString(ms.ToArray());
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		if (o == null) w.WriteNullValue();
		else if (o is string || o is char) w.WriteStringValue(o.ToString());
		else if (o is bool) w.WriteBooleanValue((bool)o);
		else if (o is float) w.WriteNumberValue((float)o);
		else if (o is double) w.WriteNumberValue((double)o);
		else if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long) w.WriteNumberValue(System.Convert.ToInt64(o));
		else if (o is IDictionary) {
			w.WriteStartObject();
			foreach (DictionaryEntry de in (IDictionary)o) {
				w.WritePropertyName(de.Key.ToString());
				Write(w, de.Value);
			}
			w.WriteEndObject();
		} else if (o is IEnumerable) {
			w.WriteStartArray();
			foreach (object i in (IEnumerable)o) Write(w, i);
			w.WriteEndArray();
		} else w.WriteStringValue(o.ToString());
	}
}

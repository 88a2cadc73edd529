// Stand-in for the MiniJSON library (Json.Serialize / Json.Deserialize) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
/// <summary>
/// Deserialize walks a System.Text.Json document into plain collections. Serialize writes by type
/// test, in order: strings, chars and enums as strings, dictionaries before other enumerables,
/// floats as round-trip text, other convertibles as long integers, and anything else as its string.
/// </summary>
public static class Json {
	// Objects become Dictionary<string, object>, arrays List<object>, integers long, other
	// numbers double. Invalid JSON gives null.
	public static object Deserialize(string json) {
		if (json == null) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	static object Read(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				var d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
				return d;
			case JsonValueKind.Array:
				var l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) l.Add(Read(i));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string Serialize(object obj) {
		var ms = new MemoryStream();
		using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
		return Encoding.UTF8.GetString(ms.ToArray());
	}

	static void Write(Utf8JsonWriter w, object o) {
		if (o == null) w.WriteNullValue();
		else if (o is string || o is char || o is Enum) w.WriteStringValue(o.ToString());
		else if (o is bool) w.WriteBooleanValue((bool)o);
		else if (o is IDictionary) {
			w.WriteStartObject();
			foreach (DictionaryEntry p in (IDictionary)o) {
				w.WritePropertyName(p.Key.ToString());
				Write(w, p.Value);
			}
			w.WriteEndObject();
		} else if (o is IEnumerable) {
			w.WriteStartArray();
			foreach (object i in (IEnumerable)o) Write(w, i);
			w.WriteEndArray();
		}
		else if (o is float) w.WriteRawValue(((float)o).ToString("R", CultureInfo.InvariantCulture));
		else if (o is double || o is decimal) w.WriteNumberValue(Convert.ToDouble(o));
		else if (o is ulong) w.WriteNumberValue((ulong)o);
		else if (o is IConvertible) w.WriteNumberValue(Convert.ToInt64(o));
		else w.WriteStringValue(o.ToString());
	}
}
}

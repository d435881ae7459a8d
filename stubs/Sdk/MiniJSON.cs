// Stand-in for the MiniJSON helper, handing on to System.Text.Json. Decoding gives Hashtable for objects,
// ArrayList for arrays, double for numbers, string, bool or null; invalid text gives null.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static string jsonEncode(object json)
	{
		MemoryStream ms = new MemoryStream();
		using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
		{
			Write(w, json);
		}
		return Encoding.UTF8.GetString(ms.ToArray());
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Read(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement x in e.EnumerateArray()) a.Add(Read(x));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		if (o == null) w.WriteNullValue();
		else if (o is string) w.WriteStringValue((string)o);
		else if (o is bool) w.WriteBooleanValue((bool)o);
		else if (o is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry d in (IDictionary)o)
			{
				w.WritePropertyName(Convert.ToString(d.Key, CultureInfo.InvariantCulture));
				Write(w, d.Value);
			}
			w.WriteEndObject();
		}
		else if (o is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object x in (IEnumerable)o) Write(w, x);
			w.WriteEndArray();
		}
		else if (o is double) w.WriteNumberValue((double)o);
		else if (o is float) w.WriteNumberValue((float)o);
		else if (o is decimal) w.WriteNumberValue((decimal)o);
		else if (o is ulong) w.WriteNumberValue((ulong)o);
		else if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long)
			w.WriteNumberValue(Convert.ToInt64(o, CultureInfo.InvariantCulture));
		else w.WriteStringValue(o.ToString());
	}
}

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}

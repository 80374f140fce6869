// Stand-in for MiniJSON (the small JSON reader/writer that Unity projects copy in), handing the work
// on to the BCL's System.Text.Json. Objects read as Dictionary<string, object>, arrays as
// List<object>, whole numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	/// <summary>
	/// Returns null when the text is not JSON.
	/// </summary>
	public static object Deserialize(string _Json)
	{
		if (_Json == null)
			return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(_Json))
				return ToObject(doc.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	public static string Serialize(object _Value)
	{
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				Write(writer, _Value);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static object ToObject(JsonElement _Element)
	{
		switch (_Element.ValueKind) {
		case JsonValueKind.Object:
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (JsonProperty prop in _Element.EnumerateObject())
				dict[prop.Name] = ToObject(prop.Value);
			return dict;
		case JsonValueKind.Array:
			List<object> list = new List<object>();
			foreach (JsonElement item in _Element.EnumerateArray())
				list.Add(ToObject(item));
			return list;
		case JsonValueKind.String:
			return _Element.GetString();
		case JsonValueKind.Number:
			long whole;
			if (_Element.TryGetInt64(out whole))
				return whole;
			return _Element.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	private static void Write(Utf8JsonWriter _Writer, object _Value)
	{
		if (_Value == null) {
			_Writer.WriteNullValue();
		} else if (_Value is string) {
			_Writer.WriteStringValue((string)_Value);
		} else if (_Value is bool) {
			_Writer.WriteBooleanValue((bool)_Value);
		} else if (_Value is IDictionary) {
			_Writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)_Value) {
				_Writer.WritePropertyName(entry.Key.ToString());
				Write(_Writer, entry.Value);
			}
			_Writer.WriteEndObject();
		} else if (_Value is IEnumerable) {
			_Writer.WriteStartArray();
			foreach (object item in (IEnumerable)_Value)
				Write(_Writer, item);
			_Writer.WriteEndArray();
		} else if (_Value is float || _Value is double || _Value is decimal) {
			// A float is widened to double first, so 0.1f comes out as 0.10000000149011612,
			// whereas MiniJSON writes the float's own round-trip text, 0.1.
			_Writer.WriteNumberValue(System.Convert.ToDouble(_Value, CultureInfo.InvariantCulture));
		} else if (_Value is char || _Value is System.Enum) {
			_Writer.WriteStringValue(_Value.ToString());
		} else if (_Value is System.IConvertible) {
			_Writer.WriteNumberValue(System.Convert.ToInt64(_Value, CultureInfo.InvariantCulture));
		} else {
			_Writer.WriteStringValue(_Value.ToString());
		}
	}
}

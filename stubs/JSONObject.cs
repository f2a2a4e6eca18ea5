// Stand-in for the JSONObject class: a parsed JSON value with its keys, list and number; the
// parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject {
	public List<string> keys = new List<string>();
	public List<JSONObject> list = new List<JSONObject>();
	public float n;
	public string str;
	public bool b;

	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) {
	}

	JSONObject(JsonElement e) {
		switch(e.ValueKind) {
			case JsonValueKind.Object:
				foreach(JsonProperty p in e.EnumerateObject()) {
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value));
				}
				break;
			case JsonValueKind.Array:
				foreach(JsonElement item in e.EnumerateArray()) {
					list.Add(new JSONObject(item));
				}
				break;
			case JsonValueKind.Number:
				n = e.GetSingle();
				break;
			case JsonValueKind.String:
				str = e.GetString();
				break;
			default:
				b = e.ValueKind == JsonValueKind.True;
				break;
		}
	}

	public JSONObject this[string key] {
		get {
			int i = keys.IndexOf(key);
			return i < 0 ? null : list[i];
		}
	}
}

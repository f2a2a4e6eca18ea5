// Stand-in for the AMF remoting library. Real AMF3 binary would outgrow its callers, so requests and
// responses travel in a plain JSON form of this stand-in's own: an Amf3Object is a JSON object, an
// Amf3Array a JSON array, and ints and doubles are kept apart (a double is always written with a
// decimal point or an exponent).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Amf {
	public class Amf3Array {
		public List<object> DenseArray = new List<object>();
	}

	public class Amf3Object {
		public Dictionary<string, object> Properties = new Dictionary<string, object>();
	}

	public delegate void AMFHandler(object data);

	public class AMFRequest {
		public string service;
		public string method;
		public Amf3Array parameters;
		public AMFHandler successHandler;
		public AMFHandler failHandler;

		public AMFRequest(string service, string method, Amf3Array parameters) {
			this.service = service;
			this.method = method;
			this.parameters = parameters;
		}

		public byte[] Encode() {
			Amf3Object call = new Amf3Object();
			call.Properties["service"] = service;
			call.Properties["method"] = method;
			call.Properties["params"] = parameters;
			return AmfCodec.Encode(call);
		}
	}

	public class AMFBody {
		public object Content;
	}

	public class AMFResponse {
		public AMFBody body = new AMFBody();

		public static AMFResponse Decode(byte[] data) {
			AMFResponse response = new AMFResponse();
			response.body.Content = AmfCodec.Decode(data);
			return response;
		}
	}

	public static class Resolver {
		public static object Resolve(object obj, string[] path) {
			foreach(string key in path) {
				Amf3Object o = obj as Amf3Object;
				if(o == null || !o.Properties.TryGetValue(key, out obj)) {
					return null;
				}
			}
			return obj;
		}
	}

	public static class AmfCodec {
		public static byte[] Encode(object value) {
			StringBuilder sb = new StringBuilder();
			Write(value, sb);
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		public static object Decode(byte[] data) {
			using(JsonDocument doc = JsonDocument.Parse(data)) {
				return Read(doc.RootElement);
			}
		}

		static void Write(object value, StringBuilder sb) {
			if(value is Amf3Object) {
				sb.Append('{');
				string sep = "";
				foreach(KeyValuePair<string, object> p in ((Amf3Object)value).Properties) {
					sb.Append(sep).Append(JsonSerializer.Serialize(p.Key)).Append(':');
					Write(p.Value, sb);
					sep = ",";
				}
				sb.Append('}');
			} else if(value is Amf3Array) {
				sb.Append('[');
				string sep = "";
				foreach(object item in ((Amf3Array)value).DenseArray) {
					sb.Append(sep);
					Write(item, sb);
					sep = ",";
				}
				sb.Append(']');
			} else if(value is double || value is float) {
				string d = System.Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
				sb.Append(d.IndexOfAny(new char[] { '.', 'E' }) < 0 ? d + ".0" : d);
			} else if(value is int || value is long) {
				sb.Append(System.Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			} else {
				sb.Append(JsonSerializer.Serialize(value));
			}
		}

		static object Read(JsonElement e) {
			switch(e.ValueKind) {
				case JsonValueKind.Object:
					Amf3Object o = new Amf3Object();
					foreach(JsonProperty p in e.EnumerateObject()) {
						o.Properties[p.Name] = Read(p.Value);
					}
					return o;
				case JsonValueKind.Array:
					Amf3Array a = new Amf3Array();
					foreach(JsonElement item in e.EnumerateArray()) {
						a.DenseArray.Add(Read(item));
					}
					return a;
				case JsonValueKind.Number:
					if(e.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) >= 0) {
						return e.GetDouble();
					}
					return e.GetInt32();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}

// Stand-in for the SimpleJSON library's node: an object, array or value of parsed JSON. JSON null, and
// a key or index that is not there, read as null, and null converts to a null string.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly JsonValueKind _kind;
		private readonly string _value;
		private readonly string _json;
		private readonly List<string> _keys;
		private readonly List<JSONNode> _children;

		private JSONNode(JsonValueKind kind, string value, string json, List<string> keys, List<JSONNode> children)
		{
			_kind = kind;
			_value = value;
			_json = json;
			_keys = keys;
			_children = children;
		}

		internal static JSONNode FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					List<string> keys = new List<string>();
					List<JSONNode> values = new List<JSONNode>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// A repeated key keeps its last value.
						int index = keys.IndexOf(property.Name);
						if (index >= 0)
						{
							keys.RemoveAt(index);
							values.RemoveAt(index);
						}
						keys.Add(property.Name);
						values.Add(FromElement(property.Value));
					}
					return new JSONNode(JsonValueKind.Object, null, element.GetRawText(), keys, values);
				case JsonValueKind.Array:
					List<JSONNode> items = new List<JSONNode>();
					foreach (JsonElement item in element.EnumerateArray())
						items.Add(FromElement(item));
					return new JSONNode(JsonValueKind.Array, null, element.GetRawText(), null, items);
				case JsonValueKind.String:
					return new JSONNode(JsonValueKind.String, element.GetString(), element.GetRawText(), null, null);
				case JsonValueKind.Null:
					return null;
				default:
					// Numbers keep their text; true and false read "true" and "false".
					return new JSONNode(element.ValueKind, element.GetRawText(), element.GetRawText(), null, null);
			}
		}

		// Members of an object or items of an array; 0 for a value.
		public int Count
		{
			get { return _children != null ? _children.Count : 0; }
		}

		// The item of an array, or the member of an object in document order.
		public JSONNode this[int index]
		{
			get
			{
				if (_children == null || index < 0 || index >= _children.Count)
					return null;
				return _children[index];
			}
		}

		public JSONNode this[string key]
		{
			get
			{
				if (_keys == null || key == null)
					return null;
				int index = _keys.IndexOf(key);
				return index >= 0 ? _children[index] : null;
			}
		}

		// The text of a string, number or boolean; the JSON text of an object or array.
		public string Value
		{
			get
			{
				if (_kind == JsonValueKind.Object || _kind == JsonValueKind.Array)
					return _json;
				return _value;
			}
		}

		public override string ToString()
		{
			return _json;
		}

		public static implicit operator string(JSONNode node)
		{
			return node != null ? node.Value : null;
		}
	}
}

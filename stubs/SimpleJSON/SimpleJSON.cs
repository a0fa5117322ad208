// Headless stand-in for SimpleJSON: the parsing is done by System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		protected readonly JsonNode _node;

		protected JSONNode(JsonNode node)
		{
			_node = node;
		}

		/// <summary>
		/// An array node comes as a JSONArray; a missing value comes as a node that equals null.
		/// </summary>
		public static JSONNode Wrap(JsonNode node)
		{
			return node is JsonArray ? new JSONArray(node) : new JSONNode(node);
		}

		public static JSONNode Parse(string json)
		{
			return Wrap(JsonNode.Parse(json));
		}

		public JSONNode this[string key]
		{
			get { return Wrap(_node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null); }
		}

		public virtual JSONNode this[int index]
		{
			get { return Wrap(null); }
		}

		public virtual int Count
		{
			get { return _node is JsonObject o ? o.Count : 0; }
		}

		public string Value
		{
			get
			{
				if (_node == null) return null;
				// For an object or array, this stub gives the JSON text, where SimpleJSON gives an
				// empty string.
				return _node is JsonValue v && v.TryGetValue(out string s) ? s : _node.ToJsonString();
			}
		}

		public int AsInt
		{
			get
			{
				int i;
				double d;
				if (_node is JsonValue v && v.TryGetValue(out d)) return (int)d;
				// This stub gives 0 for a string such as "3.5", while SimpleJSON's AsInt parses it
				// as a double and gives 3.
				return int.TryParse(Value, out i) ? i : 0;
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public override string ToString()
		{
			return _node == null ? "null" : _node.ToJsonString();
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a._node == null;
			if (b == null) return aNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return _node == null ? 0 : _node.GetHashCode();
		}
	}

	public class JSONArray : JSONNode
	{
		public JSONArray(JsonNode node) : base(node)
		{
		}

		public override JSONNode this[int index]
		{
			get { return Wrap(index >= 0 && index < Count ? ((JsonArray)_node)[index] : null); }
		}

		public override int Count
		{
			get { return ((JsonArray)_node).Count; }
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string json)
		{
			return JSONNode.Parse(json);
		}
	}
}

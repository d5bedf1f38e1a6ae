// Stand-in for the SimpleJSON library (not here): plain C#. Parsing is handed on to System.Text.Json.
// A missing key or index reads as an empty node (Value "", AsInt 0, AsBool false) that equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	public class JSONNode : IEnumerable<JSONNode> {
		/// <summary>
		/// A missing key or index gives a fresh empty node with no tie to its parent. So assigning
		/// through it, as in node["a"]["b"] = 1 on a node without "a", changes nothing here.
		/// SimpleJSON's lazy node instead adds itself to the parent on assignment.
		/// </summary>
		public virtual JSONNode this[string aKey] { get { return new JSONNode(); } set { } }
		public virtual JSONNode this[int aIndex] { get { return new JSONNode(); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }
		public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public virtual double AsDouble {
			get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0; }
		}
		public virtual float AsFloat { get { return (float)AsDouble; } }
		public virtual int AsInt { get { return (int)AsDouble; } }
		public virtual bool AsBool {
			get {
				if (bool.TryParse(Value, out bool b)) return b;
				return AsDouble != 0.0;
			}
		}
		/// <summary>
		/// A node that is not an array gives a new empty array here, where SimpleJSON's AsArray
		/// gives null.
		/// </summary>
		public virtual JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		internal virtual bool IsMissing { get { return true; } }
		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }
		public override string ToString() {
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static bool operator ==(JSONNode a, object b) {
			bool aNull = ReferenceEquals(a, null) || a.IsMissing;
			if (b == null) return aNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static JSONNode Parse(string aJSON) {
			using (JsonDocument doc = JsonDocument.Parse(aJSON)) return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var obj = new JSONClass();
				foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
				return obj;
			case JsonValueKind.Array:
				var arr = new JSONArray();
				foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
				return arr;
			case JsonValueKind.String: return new JSONData(e.GetString());
			case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
			case JsonValueKind.True: return new JSONData(true);
			case JsonValueKind.False: return new JSONData(false);
			default: return new JSONData("", JSONData.Kind.Null);
			}
		}

		internal static void Quote(StringBuilder sb, string s) { sb.Append(JsonSerializer.Serialize(s)); }
	}

	public class JSONArray : JSONNode {
		readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int aIndex] {
			get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONNode(); }
			set {
				if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value;
				else list.Add(value);
			}
		}
		public override JSONNode this[string aKey] { get { return new JSONNode(); } set { list.Add(value); } }
		public override int Count { get { return list.Count; } }
		public override void Add(string aKey, JSONNode aItem) { list.Add(aItem); }
		public override IEnumerator<JSONNode> GetEnumerator() { return list.GetEnumerator(); }
		internal override bool IsMissing { get { return false; } }
		internal override void Write(StringBuilder sb) {
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				if (ReferenceEquals(list[i], null)) sb.Append("null");
				else list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode {
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string aKey] {
			get {
				foreach (var kv in items) if (kv.Key == aKey) return kv.Value;
				return new JSONNode();
			}
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex] {
			get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex].Value : new JSONNode(); }
			set { if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = new KeyValuePair<string, JSONNode>(items[aIndex].Key, value); }
		}
		public override int Count { get { return items.Count; } }
		public override void Add(string aKey, JSONNode aItem) {
			for (int i = 0; i < items.Count; i++)
				if (items[i].Key == aKey) { items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem); return; }
			items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
		}
		public override IEnumerator<JSONNode> GetEnumerator() { foreach (var kv in items) yield return kv.Value; }
		internal override bool IsMissing { get { return false; } }
		internal override void Write(StringBuilder sb) {
			sb.Append('{');
			for (int i = 0; i < items.Count; i++) {
				if (i > 0) sb.Append(',');
				Quote(sb, items[i].Key);
				sb.Append(':');
				if (ReferenceEquals(items[i].Value, null)) sb.Append("null");
				else items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONData : JSONNode {
		internal enum Kind { String, Number, Bool, Null }
		string data;
		Kind kind;

		public JSONData(string aData) { data = aData ?? ""; kind = Kind.String; }
		public JSONData(float aData) { data = aData.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; }
		public JSONData(double aData) { data = aData.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; }
		public JSONData(int aData) { data = aData.ToString(CultureInfo.InvariantCulture); kind = Kind.Number; }
		public JSONData(bool aData) { data = aData ? "true" : "false"; kind = Kind.Bool; }
		internal JSONData(string aData, Kind aKind) { data = aData; kind = aKind; }

		public override string Value { get { return data; } set { data = value ?? ""; kind = Kind.String; } }
		internal override bool IsMissing { get { return false; } }
		internal override void Write(StringBuilder sb) {
			if (kind == Kind.String) Quote(sb, data);
			else if (kind == Kind.Null) sb.Append("null");
			else if (kind == Kind.Number && (data == "NaN" || data.Contains("Infinity"))) Quote(sb, data);
			else sb.Append(data);
		}
	}
}

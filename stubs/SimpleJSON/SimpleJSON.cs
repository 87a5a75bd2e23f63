// Stand-in for the SimpleJSON library: JSON nodes with lazy missing entries; parsing and writing go to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A missing entry reads as a lazy node: it equals null and becomes real when assigned through.
        public virtual JSONNode this[string aKey] { get { return new JSONLazy(this, aKey); } set { } }
        public virtual JSONNode this[int aIndex] { get { return new JSONLazy(this, aIndex); } set { } }

        public virtual void Add(JSONNode aItem) { }

        public virtual string Value { get { return ""; } }

        public int AsInt
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0; }
        }

        internal virtual JToken ToToken() { return JValue.CreateNull(); }

        public override string ToString() { return ToToken().ToString(Formatting.None); }

        internal static JSONNode From(JToken token)
        {
            if (token is JObject o)
            {
                JSONObject node = new JSONObject();
                foreach (JProperty p in o.Properties())
                    node[p.Name] = From(p.Value);
                return node;
            }
            if (token is JArray a)
            {
                JSONArray node = new JSONArray();
                foreach (JToken e in a)
                    node.Add(From(e));
                return node;
            }
            return new JSONValue((JValue)token);
        }

        private static bool IsNull(object n)
        {
            return n is null || n is JSONLazy || (n is JSONValue v && v.Token.Type == JTokenType.Null);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator JSONNode(int n) { return new JSONValue(new JValue(n)); }
        public static implicit operator JSONNode(string s) { return new JSONValue(new JValue(s)); }
        public static implicit operator int(JSONNode d) { return d is null ? 0 : d.AsInt; }
        /// <summary>
        /// Only a reference null gives null here, so a missing entry or a JSON null reads as an
        /// empty string; SimpleJSON tests with its own overloaded ==, which makes both of those
        /// read as null.
        /// </summary>
        public static implicit operator string(JSONNode d) { return d is null ? null : d.Value; }
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { return _items.TryGetValue(aKey, out JSONNode n) ? n : new JSONLazy(this, aKey); }
            set { _items[aKey] = value; }
        }

        internal override JToken ToToken()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, JSONNode> p in _items)
                o[p.Key] = p.Value is null ? JValue.CreateNull() : p.Value.ToToken();
            return o;
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < _items.Count ? _items[aIndex] : new JSONLazy(this, aIndex); }
            set
            {
                if (aIndex >= 0 && aIndex < _items.Count)
                    _items[aIndex] = value;
                else
                    _items.Add(value);
            }
        }

        public override void Add(JSONNode aItem) { _items.Add(aItem); }

        internal override JToken ToToken()
        {
            JArray a = new JArray();
            foreach (JSONNode n in _items)
                a.Add(n is null ? JValue.CreateNull() : n.ToToken());
            return a;
        }
    }

    internal class JSONValue : JSONNode
    {
        public readonly JValue Token;

        public JSONValue(JValue token) { Token = token; }

        /// <summary>
        /// A JSON null token reads as an empty string here, whereas SimpleJSON's null node gives
        /// the text null as its Value.
        /// </summary>
        public override string Value { get { return (string)Token ?? ""; } }

        internal override JToken ToToken() { return Token; }
    }

    // A missing entry of _parent; assigning through it puts a new object or array there first.
    internal class JSONLazy : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly object _key;

        public JSONLazy(JSONNode parent, object key) { _parent = parent; _key = key; }

        private T Become<T>(T node) where T : JSONNode
        {
            if (_key is string s)
                _parent[s] = node;
            else
                _parent[(int)_key] = node;
            return node;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazy(this, aKey); }
            set { Become(new JSONObject())[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazy(this, aIndex); }
            set { Become(new JSONArray()).Add(value); }
        }

        public override void Add(JSONNode aItem) { Become(new JSONArray()).Add(aItem); }

        public override string ToString() { return ""; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return JSONNode.From(JToken.ReadFrom(reader));
        }
    }
}

// Stand-in for SimpleJSON: JSON.Parse, JSONNode, JSONArray, JSONObject. Nodes wrap Newtonsoft.Json tokens.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JToken.Parse(json));
        }
    }

    /// <summary>
    /// A node over a token. A missing key or index gives a lazy node (no token) that == null and reads
    /// as 0; assigning through it creates it and its missing parents.
    /// </summary>
    public class JSONNode
    {
        internal JToken Token;
        private JSONNode _parent;
        private object _key;

        internal JSONNode(JToken token)
        {
            Token = token;
        }

        private JSONNode(JSONNode parent, object key)
        {
            _parent = parent;
            _key = key;
        }

        public JSONNode this[string key]
        {
            get
            {
                JToken t = (Token as JObject)?[key];
                return t != null ? new JSONNode(t) : new JSONNode(this, key);
            }
            set { Create<JObject>()[key] = value.Token; }
        }

        public JSONNode this[int index]
        {
            get
            {
                JArray a = Token as JArray;
                return a != null && index >= 0 && index < a.Count ? new JSONNode(a[index]) : new JSONNode(this, index);
            }
            set
            {
                JArray a = Create<JArray>();
                if (index >= 0 && index < a.Count)
                    a[index] = value.Token;
                else
                    a.Add(value.Token);
            }
        }

        public void Add(JSONNode item)
        {
            Create<JArray>().Add(item.Token);
        }

        private T Create<T>() where T : JContainer, new()
        {
            if (Token == null)
            {
                Token = new T();
                if (_key is string key)
                    _parent[key] = this;
                else
                    _parent.Add(this);
            }
            return (T)Token;
        }

        public override string ToString()
        {
            return Token == null ? "" : Token.ToString(Formatting.None);
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNode(new JValue(n));
        }

        public static implicit operator int(JSONNode node)
        {
            // The conversion goes through Newtonsoft's cast, so 2.7 reads as 3 and a non-numeric
            // string throws. SimpleJSON's AsInt truncates 2.7 to 2 and reads a non-numeric string
            // as 0.
            return node?.Token is JValue v ? (int?)v ?? 0 : 0;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null)
                return a is null || a.Token == null || a.Token.Type == JTokenType.Null;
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
            return base.GetHashCode();
        }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JArray()) { }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JObject()) { }
    }
}

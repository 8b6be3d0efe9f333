// Replacement for the SimpleJSON_Ex library: a JSON tree, its parsing handed to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON_Ex
{
    public class JSONNode
    {
        public string Value = "";
        bool quoted = true;

        public virtual int Count => 0;
        public virtual JSONNode this[string key] { get => new JSONNode(); set { } }
        public virtual JSONNode this[int index] { get => new JSONNode(); set { } }

        public int AsInt
        {
            get => int.TryParse(Value, out int i) ? i : 0;
            set { Value = value.ToString(); quoted = false; }
        }

        public bool AsBool => bool.TryParse(Value, out bool b) && b;

        public static implicit operator JSONNode(string s) => new JSONNode { Value = s };

        public override string ToString() => quoted ? JsonSerializer.Serialize(Value) : Value;

        public static JSONNode Parse(string json) => From(JsonDocument.Parse(json).RootElement);

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass c = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) c[p.Name] = From(p.Value);
                    return c;
                case JsonValueKind.Array:
                    JSONArray a = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) a[-1] = From(item);
                    return a;
                case JsonValueKind.String:
                    return e.GetString();
                default:
                    return new JSONNode { Value = e.GetRawText(), quoted = false };
            }
        }
    }

    public class JSONClass : JSONNode
    {
        Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override int Count => items.Count;

        public override JSONNode this[string key]
        {
            get => items.TryGetValue(key, out JSONNode n) ? n : items[key] = new JSONNode();
            set => items[key] = value;
        }

        public override string ToString() =>
            "{" + string.Join(",", items.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value)) + "}";
    }

    public class JSONArray : JSONNode
    {
        List<JSONNode> items = new List<JSONNode>();

        public override int Count => items.Count;

        public override JSONNode this[int index]
        {
            get => items[index];
            set { if (index < 0) items.Add(value); else items[index] = value; }
        }

        public override string ToString() => "[" + string.Join(",", items) + "]";
    }
}

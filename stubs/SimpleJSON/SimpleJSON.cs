// Stand-in for the SimpleJSON plug-in, on System.Text.Json.Nodes. A missing key or index gives an
// empty node: Value "", AsInt 0, Count 0.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string key]
        {
            get { return new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode v) ? v : null); }
        }

        public JSONNode this[int index]
        {
            get { return new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null); }
        }

        public int Count
        {
            get { return node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0; }
        }

        public string Value
        {
            get
            {
                if (!(node is JsonValue v))
                {
                    return "";
                }
                return v.TryGetValue(out string s) ? s : v.ToJsonString();
            }
        }

        public int AsInt
        {
            get { return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (int)d : 0; }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return new JSONNode(JsonNode.Parse(text));
        }
    }
}

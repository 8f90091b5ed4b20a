// Stand-in for the SimpleJSON library, handed on to System.Text.Json: Parse, the string and int
// indexers (a missing key gives an empty node), Count, and ToString as JSON text.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON {

    public class JSONNode {
        readonly JsonElement? element;

        internal JSONNode(JsonElement? element) {
            this.element = element;
        }

        public JSONNode this[string key] {
            get {
                JsonElement value;
                // With no == defined here, the node for a missing key is not equal to null, unlike
                // SimpleJSON, whose node for a missing key compares equal to null.
                return element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out value) ? new JSONNode(value) : new JSONNode(null);
            }
        }

        public JSONNode this[int index] {
            get { return element?.ValueKind == JsonValueKind.Array && index < Count ? new JSONNode(element.Value[index]) : new JSONNode(null); }
        }

        public int Count {
            get {
                switch (element?.ValueKind) {
                    case JsonValueKind.Array:
                        return element.Value.GetArrayLength();
                    case JsonValueKind.Object:
                        return element.Value.EnumerateObject().Count();
                    default:
                        return 0;
                }
            }
        }

        public override string ToString() {
            return element?.GetRawText() ?? string.Empty;
        }
    }

    public static class JSON {
        public static JSONNode Parse(string aJSON) {
            return new JSONNode(JsonDocument.Parse(aJSON).RootElement.Clone());
        }
    }
}

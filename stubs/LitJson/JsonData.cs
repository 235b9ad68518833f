// Replacement for the LitJson library (not its code): a JSON value with the members the game's scripts
// call; parsing and writing are handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace LitJson
{
    public class JsonData
    {
        object value;
        OrderedDictionary<string, JsonData> members;

        public JsonData() { }
        JsonData(object value) { this.value = value; }

        public JsonData this[string key]
        {
            get => members[key];
            set => (members ??= new OrderedDictionary<string, JsonData>())[key] = value;
        }

        public bool ContainsKey(string key) => members != null && members.ContainsKey(key);
        public bool Remove(string key) => members != null && members.Remove(key);

        public static implicit operator JsonData(string v) => new JsonData(v);
        public static implicit operator JsonData(int v) => new JsonData(v);
        public static implicit operator JsonData(double v) => new JsonData(v);
        public static implicit operator JsonData(bool v) => new JsonData(v);

        object Plain() =>
            members != null ? members.ToDictionary(m => m.Key, m => m.Value?.Plain())
            : value is List<JsonData> items ? items.Select(m => m?.Plain()).ToList() : value;

        public string ToJson() => JsonSerializer.Serialize(Plain() ?? new Dictionary<string, object>());

        /// <summary>
        /// An object or array gives its JSON text here, whereas LitJson's ToString returns a fixed
        /// placeholder for those.
        /// </summary>
        public override string ToString() => value is string s ? s : ToJson();

        internal static JsonData From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var data = new JsonData();
                    data.members = new OrderedDictionary<string, JsonData>();
                    foreach (var p in e.EnumerateObject()) data.members[p.Name] = From(p.Value);
                    return data;
                case JsonValueKind.Array: return new JsonData(e.EnumerateArray().Select(From).ToList());
                case JsonValueKind.String: return e.GetString();
                // An integer outside int's range becomes a double here, whereas LitJson keeps such
                // a number as a long.
                case JsonValueKind.Number: return e.TryGetInt32(out int i) ? i : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return new JsonData();
            }
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            using (var doc = JsonDocument.Parse(json)) return JsonData.From(doc.RootElement);
        }
    }
}

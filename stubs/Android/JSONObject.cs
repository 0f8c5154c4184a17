// Stands in for Java org.json.JSONObject (put, toString).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubsAndroid
{
    [JavaClass("org.json.JSONObject")]
    public class JSONObjectStub
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly Dictionary<string, object> m_Map = new Dictionary<string, object>();

        public JSONObjectStub put(string key, object value)
        {
            // Here a null value is stored and written out as JSON null, whereas org.json's put
            // removes the key instead.
            m_Map[key] = value;
            return this;
        }

        public string toString()
        {
            JsonObject o = new JsonObject();
            foreach (KeyValuePair<string, object> kv in m_Map)
            {
                o[kv.Key] = kv.Value is JSONObjectStub j ? JsonNode.Parse(j.toString()) : JsonSerializer.SerializeToNode(kv.Value, s_Options);
            }
            return o.ToJsonString(s_Options);
        }

        public override string ToString()
        {
            return toString();
        }
    }
}

// Stands in for the MiniJSON parser bundled with the Facebook SDK: hands on to Newtonsoft.Json and gives MiniJSON's types.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double; bad JSON gives null.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                return Convert(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JToken token)
        {
            if (token is JObject obj)
            {
                var dict = new Dictionary<string, object>();
                foreach (var p in obj.Properties()) dict[p.Name] = Convert(p.Value);
                return dict;
            }
            if (token is JArray array)
            {
                var list = new List<object>();
                foreach (var item in array) list.Add(Convert(item));
                return list;
            }
            if (token == null || token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.Integer) return token.Value<long>();
            if (token.Type == JTokenType.Float) return token.Value<double>();
            if (token.Type == JTokenType.Boolean) return token.Value<bool>();
            return token.ToString();
        }
    }
}

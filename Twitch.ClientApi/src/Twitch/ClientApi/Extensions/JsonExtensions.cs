using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Twitch.ClientApi.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The reply text as TResponse: a GraphQL reply is read from inside its "data" object; an
        /// empty or unparsable reply gives default.
        /// </summary>
        public static TResponse ParseJson<TResponse>(string json)
        {
            try
            {
                var token = JToken.Parse(json);
                if (token is JObject obj && obj["data"] is JObject data)
                    token = data;
                return token.ToObject<TResponse>();
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>The value as a JSON object (a request body).</summary>
        public static JObject ToJObject(this object value) => JObject.FromObject(value);
    }
}

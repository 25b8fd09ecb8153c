/*
 * Builds request URLs or JSON payloads, passes them to the class's SendRequestAsync and
 * ExistsAsync, and deserializes response bodies with the shared Serializer.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ApiClient {
	public async Task<T> SendPayloadAsync<T>(string url, JObject payload)
	{
		return await SendRequestAsync<T>(url, Module.p<string>(1595120409), payload, Module.p<string>(796070919)).ConfigureAwait(false);
	}

	private static async Task<T> ReadResponseAsync<T>(HttpResponseMessage response)
	{
		// The body is deserialized straight from the stream instead of being read into a string
		// first; the three readers are disposed in reverse order.
		using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
		using (StreamReader reader = new StreamReader(stream))
		using (JsonTextReader jsonReader = new JsonTextReader(reader))
		{
			return Serializer.Deserialize<T>(jsonReader);
		}
	}

	public async Task<bool> ResourceExistsAsync(string baseUrl, string resourcePath)
	{
		// Six parts are joined in order, and baseUrl appears twice.
		string url = string.Concat(new string[6]
		{
			Module.s<string>(340727739),
			baseUrl,
			Module.p<string>(-1400247157),
			baseUrl,
			Module.q<string>(1191266011),
			resourcePath
		});
		return await ExistsAsync(url).ConfigureAwait(false);
	}

	public async Task<bool> RelationExistsAsync(string firstValue, string secondValue)
	{
		// Equal values return false at once, so no request is made.
		if (firstValue == secondValue)
		{
			return false;
		}
		string url = Module.s<string>(-1070013526) + firstValue + Module.p<string>(277756772) + secondValue;
		return await ExistsAsync(url).ConfigureAwait(false);
	}
}

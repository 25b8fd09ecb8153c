using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Events;
using Twitch.Common;

public partial class PageLoader {
	/// <summary>
	/// Sends body to endpoint and reports only success or failure as a bool; the two Module values
	/// select how the request is made and handled in the shared helper.
	/// </summary>
	private async Task<bool> PostBodyAsync(string endpoint, JObject body) {
		return await _BPXgDmfHrfvly6505nKJ51wFGGp<bool>(endpoint, Module.o<string>(-1850903442), body, Module.q<string>(-1975176125)).ConfigureAwait(false);
	}

	private async Task<bool> PostFlagAsync(string endpoint, JObject payload) {
		return await _BPXgDmfHrfvly6505nKJ51wFGGp<bool>(endpoint, Module.r<string>(-2030152259), payload, Module.r<string>(-2105393401)).ConfigureAwait(false);
	}

	/// <summary>
	/// Same shared helper as the bool variants, but the response is returned as T.
	/// </summary>
	private async Task<T> PostValueAsync<T>(string endpoint, JObject payload) {
		return await _BPXgDmfHrfvly6505nKJ51wFGGp<T>(endpoint, Module.q<string>(-63384353), payload, Module.o<string>(948535043)).ConfigureAwait(false);
	}

	/// <summary>
	/// Passes null as the body, so no payload is sent.
	/// </summary>
	private async Task<T> GetValueAsync<T>(string endpoint) {
		return await _BPXgDmfHrfvly6505nKJ51wFGGp<T>(endpoint, Module.r<string>(-2030152259), null, Module.p<string>(-89858749)).ConfigureAwait(false);
	}

	private async Task<T> PostResultAsync<T>(string endpoint, JObject payload) {
		return await _BPXgDmfHrfvly6505nKJ51wFGGp<T>(endpoint, Module.r<string>(2039091611), payload, Module.p<string>(466691105)).ConfigureAwait(false);
	}

	/// <summary>
	/// Hands the raw content stream to the deserializer without buffering it into a string first.
	/// </summary>
	private async Task<T> ReadStreamAsync<T>(HttpResponseMessage response) {
		Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
		return _4LGE6RwQX7CJ1MtyyGynLUv1808<T>(stream);
	}
}

using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Enums;

public partial class PageLoader {
	public async Task<IEnumerable<BatchResponse>> CollectNamesAsync(string key) {
		// The key goes between two looked-up fragments as given, with no escaping.
		string text = Module.o<string>(629121924) + key + Module.LookupBase<string>(-1359134683);
		List<PageItem> id = await FetchPagesAsync<PageItem>(text, -1).ConfigureAwait(false);
		List<BatchResponse> list = new List<BatchResponse>();
		foreach (PageItem item in id) {
			BatchResponse batchResponse = new BatchResponse();
			batchResponse.Username = item.Username;
			batchResponse.DisplayName = item.DisplayName;
			batchResponse.ChannelName = item.ChannelName;
			// Every record gets the Moderator role whatever the page item holds, so callers cannot
			// tell roles apart from this list.
			batchResponse.Role = ViewerRole.Moderator;
			BatchResponse item2 = batchResponse;
			list.Add(item2);
		}
		return list;
	}

	public async Task<bool> IsSettingEnabledAsync(string channelName, string query) {
		ChatSettings settings = await ReadEntryAsync(channelName, query).ConfigureAwait(false);
		// When no settings come back, the result is false instead of a null dereference.
		return settings != null && settings.IsEnabled;
	}

	public async Task<T> PostAsync<T>(string channelName, JObject body) {
		return await SendJsonAsync<T>(channelName, Module.LookupBase<string>(154598661), body, Module.LookupUrl<string>(-774819527)).ConfigureAwait(false);
	}

	public async Task<bool> RunBoolQueryAsync(string channelName, JObject payload) {
		return await SendJsonAsync<bool>(channelName, Module.o<string>(682659300), payload, Module.o<string>(-621648070)).ConfigureAwait(false);
	}
}

using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient {

    // ************************************************************************
    // PUBLIC METHODS
    // ************************************************************************

    public async Task<PageRecord> CreatePageRecordAsync(string endpoint, string name, string value) {
        JObject payload = new JObject();
        payload["unreadable_key_1"] = "unreadable_value_1";
        PageRecord record = await PostPageRecordAsync(endpoint, name, value, payload).ConfigureAwait(false);
        return record;
    }

    public async Task<PageRecord> GetSinglePageRecordAsync(string host, string route, string query, JObject payload) {
        string url = string.Concat(new string[] { "unreadable_part_1", host, "unreadable_part_2", route, "unreadable_part_3", query });
        ApiEnvelope<List<PageRecord>> envelope = await SendRequestAsync<ApiEnvelope<List<PageRecord>>>(url, payload).ConfigureAwait(false);
        // Only an exactly-one-record response counts as a match; zero or several records both
        // yield null rather than picking one.
        if (envelope.Data.Count != 1) {
            return null;
        }
        return envelope.Data[0];
    }

    public async Task<BadgeItem> UpdateBadgeOptionsAsync(string endpoint, string key, bool? firstOption, bool? secondOption, bool? thirdOption) {
        // With all three settings null there is nothing to send, so no request is made and null is
        // returned.
        if (!firstOption.HasValue && !secondOption.HasValue && !thirdOption.HasValue) {
            return null;
        }
        JObject payload = new JObject();
        if (firstOption.HasValue) {
            // Only settings that carry a value are written, leaving omitted ones out of the
            // payload entirely.
            payload["unreadable_option_1"] = firstOption == true;
        }
        if (secondOption.HasValue) {
            payload["unreadable_option_2"] = secondOption == true;
        }
        if (thirdOption.HasValue) {
            payload["unreadable_option_3"] = thirdOption == true;
        }
        // Unlike the other calls, this await has no ConfigureAwait(false), so it resumes on the
        // captured context.
        BadgeItem item = await SendBadgeRequestAsync(endpoint, key, payload);
        return item;
    }

    public async Task<bool> ContainsPageAsync(int pageId, string name) {
        if (!KnownPageIds.Contains(pageId)) {
            return false;
        }
        JObject payload = new JObject();
        payload["unreadable_name_key"] = name;
        payload["unreadable_id_key"] = pageId;
        string endpoint = "unreadable_endpoint";
        ApiResponse<object> response = await PostAsync<ApiResponse<object>>(endpoint, payload).ConfigureAwait(false);
        // True only when the remote call returns exactly one entry, so a page absent from
        // KnownPageIds never triggers a request at all.
        return response.Data.Count == 1;
    }
}

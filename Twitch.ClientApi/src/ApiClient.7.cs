/*
 * Builds JSON request bodies, sends them through Send and turns the response list into a single
 * result or null. GetPageAsync writes a page item's fields into the body. GetItemAsync sends a
 * value and an optional name. DeleteAsync passes an address on to SendRequest with no body.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class ApiClient
{
    public async Task<PageItem> GetPageAsync(PageItem item, string key)
    {
        // A null item returns null before any request is made.
        if (item == null)
        {
            return null;
        }

        var path = "" + key;

        var body = new JObject();
        body[""] = item.Title;
        body[""] = item.Prompt;
        body[""] = item.Cost;
        body[""] = item.BackgroundColor;
        body[""] = item.IsUserInputRequired;
        body[""] = item.IsEnabled;
        body[""] = item.ShouldSkipRequestQueue;

        // Each limit or cooldown block is written only when its setting exists and is enabled. A
        // null or disabled setting leaves it out of the body.
        if (item.MaxPerStreamSetting != null && item.MaxPerStreamSetting.IsEnabled)
        {
            body[""] = true;
            body[""] = item.MaxPerStreamSetting.MaxPerStream;
        }

        if (item.MaxPerUserPerStreamSetting != null && item.MaxPerUserPerStreamSetting.IsEnabled)
        {
            body[""] = true;
            body[""] = item.MaxPerUserPerStreamSetting.MaxPerUserPerStream;
        }

        if (item.GlobalCooldownSetting != null && item.GlobalCooldownSetting.IsEnabled)
        {
            body[""] = true;
            body[""] = item.GlobalCooldownSetting.GlobalCooldownSeconds;
        }

        // The paused flag is written only when true.
        if (item.IsPaused)
        {
            body[""] = true;
        }

        var response = await Send<PagedResponse<List<PageItem>>>(path, body).ConfigureAwait(false);
        // Only a response with exactly one item yields a result. Zero or several items return
        // null.
        if (response.Data.Count == 1)
        {
            return response.Data[0];
        }

        return null;
    }

    public async Task<ItemData> GetItemAsync(string value, string name)
    {
        var path = "";

        var body = new JObject();
        body.Add("", value ?? "");
        // A null or empty name is left out of the body.
        if (string.IsNullOrEmpty(name) == false)
        {
            body[""] = name;
        }

        // An ApiException returns null, the same result as an empty response.
        try
        {
            var response = await Send<DataResponse<ItemData>>(path, body).ConfigureAwait(false);
            return response.Data.Count > 0 ? response.Data[0] : null;
        }
        catch (ApiException)
        {
            return null;
        }
    }

    private async Task<T> DeleteAsync<T>(string address)
    {
        return await SendRequest<T>(address, "", null, "").ConfigureAwait(false);
    }
}

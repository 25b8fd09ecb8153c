using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Sends the settings of an item and returns the item that the server reports back.
    /// </summary>
    /// <param name="item">The item settings to send.</param>
    /// <param name="cursor">Value appended to the request path.</param>
    /// <returns>Returns the single item of the response, otherwise null.</returns>
    public async Task<ApiItem2> CreateChannelItem(ApiItem2 item, string cursor)
    {
        // A null item sends nothing and yields null, so callers cannot tell it apart from a
        // response without exactly one item.
        if (item == null)
        {
            return null;
        }

        // The cursor is appended as is, so a null cursor leaves the base path unchanged.
        string url = Module.p<string>(-1014294486) + cursor;

        var request = new JObject();
        request[Module.q<string>(-909978456)] = item.BackgroundColor;
        request[Module.r<string>(1774867832)] = item.Title;
        request[Module.q<string>(2057821000)] = item.Cost;
        request[Module.p<string>(153793264)] = item.Prompt;
        request[Module.q<string>(1274397141)] = item.Enabled;
        request[Module.p<string>(-1856343587)] = item.IsUserInputRequired;
        request[Module.p<string>(1545229553)] = item.SkipRequestQueue;

        // Each limit is sent only when its setting exists and is enabled; a null or disabled
        // setting leaves both fields out of the request.
        if (item.MaxPerStreamSetting != null && item.MaxPerStreamSetting.IsEnabled)
        {
            request[Module.p<string>(115296724)] = true;
            request[Module.s<string>(-1622070555)] = item.MaxPerStreamSetting.MaxPerStream;
        }

        if (item.MaxPerUserPerStreamSetting != null && item.MaxPerUserPerStreamSetting.IsEnabled)
        {
            request[Module.o<string>(-35690250)] = true;
            request[Module.q<string>(-1601290233)] = item.MaxPerUserPerStreamSetting.MaxPerUserPerStream;
        }

        if (item.GlobalCooldownSetting != null && item.GlobalCooldownSetting.IsEnabled)
        {
            request[Module.q<string>(-80498556)] = true;
            request[Module.q<string>(-412290516)] = item.GlobalCooldownSetting.GlobalCooldownSeconds;
        }

        // The paused flag is only ever sent as true; an unpaused item omits the field entirely.
        if (item.IsPaused)
        {
            request[Module.q<string>(-532130455)] = true;
        }

        ApiListResponse<List<ApiItem2>> response =
            await QueryApi<ApiListResponse<List<ApiItem2>>>(url, request).ConfigureAwait(false);

        // Any count other than exactly one, including an empty list or several items, yields null
        // rather than a guess at which item was created.
        if (response.Data.Count == 1)
        {
            return response.Data[0];
        }

        return null;
    }

    /// <summary>
    /// Creates a stream marker in the broadcaster’s live stream.
    /// </summary>
    /// <param name="userId">The user the stream marker is created for.</param>
    /// <param name="description">Optional description of the new stream marker.</param>
    /// <returns>Returns the created stream marker if successful.</returns>
    public async Task<StreamMarker> CreateStreamMarker(string userId, string description)
    {
        // A null user id is sent as an empty string, so the field is always present.
        var request = new JObject
        {
            {"UserId", userId ?? ""},
        };

        // Null and empty descriptions are both left out rather than sent as empty.
        if (!string.IsNullOrEmpty(description))
        {
            request.Add("Description", description);
        }

        // Only TwitchApiError is turned into null; any other exception still reaches the caller.
        try
        {
            ApiResponse<StreamMarker> response =
                await QueryApi<ApiResponse<StreamMarker>>("markers", request).ConfigureAwait(false);

            // Only the first marker is returned when the response holds several.
            if (response.Data.Count > 0)
            {
                return response.Data[0];
            }

            return null;
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }

    /// <summary>
    /// Sends a request for the given id.
    /// </summary>
    /// <param name="id">The id the request is sent for.</param>
    /// <returns>Returns whether the request succeeded.</returns>
    public async Task<bool> SendIdRequest(string id)
    {
        return await SendRequest<bool>(id, Module.s<string>(512738962), null, Module.p<string>(631307176))
            .ConfigureAwait(false);
    }
}

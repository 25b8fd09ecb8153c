/*
 * Fetches the current record for an id, builds a JSON payload holding only the settings that
 * differ from it, and sends that payload to a URL built from the id. Each nullable flag is skipped
 * when null, and a flag paired with a value is written together with that value. The reply is
 * unwrapped to its single data element, or null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class TwitchApiClient
{
    public async Task<ApiResponse2> SearchUsersAsync(string pageId, bool? ActiveFlag = null, int? LimitCount = null, bool? ReadOnlyFlag = null, bool? ArchivedFlag = null, bool? PublishedFlag = null, bool? DraftFlag = null, int? MaxCount = null, bool? RetryFlag = null, int? PageSize = null)
    {
        ApiResponse2 response = null;
        var current = await GetUserAsync(pageId).ConfigureAwait(false);
        // A missing record ends the call with null, before any payload is built or any request is
        // sent.
        if (current == null)
        {
            return response;
        }
        var payload = new JObject();
        if (ActiveFlag.HasValue)
        {
            var active = ActiveFlag.GetValueOrDefault();
            // When both are already on, only a changed LimitCount is sent, with the flag repeated
            // alongside it; for example, current on with 5 and request on with 7 writes muted=true
            // and hls=7.
            if (current.ActiveFlag && active)
            {
                if (current.LimitCount != LimitCount)
                {
                    payload["muted"] = active;
                    payload["hls"] = LimitCount;
                }
            }
            else if (current.ActiveFlag != active)
            {
                payload["muted"] = active;
                // Turning the flag off clears hls to null, and turning it on sends the requested
                // LimitCount.
                payload["hls"] = active ? LimitCount : null;
            }
        }
        if (ReadOnlyFlag.HasValue)
        {
            var readOnly = ReadOnlyFlag.GetValueOrDefault();
            if (current.ReadOnlyFlag != readOnly)
            {
                payload["film"] = readOnly;
            }
        }
        if (ArchivedFlag.HasValue)
        {
            var archived = ArchivedFlag.GetValueOrDefault();
            if (current.ArchivedFlag != archived)
            {
                payload["install_vod_mp4"] = archived;
            }
        }
        if (PublishedFlag.HasValue)
        {
            var published = PublishedFlag.GetValueOrDefault();
            if (current.PublishedFlag != published)
            {
                // This uses the same key as ArchivedFlag, so when both differ this value
                // overwrites that one.
                payload["install_vod_mp4"] = published;
            }
        }
        if (DraftFlag.HasValue)
        {
            var draft = DraftFlag.GetValueOrDefault();
            if (current.DraftFlag && draft)
            {
                if (current.MaxCount != MaxCount)
                {
                    payload["enabled_gdrive_live_upload"] = draft;
                    payload["game_id"] = MaxCount;
                }
            }
            else if (current.DraftFlag != draft)
            {
                payload["enabled_gdrive_live_upload"] = draft;
                payload["game_id"] = draft ? MaxCount : null;
            }
        }
        if (RetryFlag.HasValue)
        {
            var retry = RetryFlag.GetValueOrDefault();
            if (current.RetryFlag && retry)
            {
                if (current.PageSize != PageSize)
                {
                    payload["live"] = retry;
                    payload["performance_id"] = PageSize;
                }
            }
            else if (current.RetryFlag != retry)
            {
                payload["live"] = retry;
                payload["performance_id"] = retry ? PageSize : null;
            }
        }
        var url = $"{"search?id="}{pageId}{"search_highlight_"}{pageId}";
        // The payload is sent even when it is empty, that is, when nothing differs.
        var result = await SendJsonAsync<ApiResponse3<ApiResponse2>>(url, payload).ConfigureAwait(false);
        // Any count other than exactly one element leaves response null.
        if (result.Data.Count == 1)
        {
            response = result.Data.First();
        }
        return response;
    }
}

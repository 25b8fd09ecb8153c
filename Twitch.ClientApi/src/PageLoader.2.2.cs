public partial class PageLoader
{
    /// <summary>
    /// Sends a POST to the suspicious-users route with a literal empty JSON array as the body and
    /// broadcaster_id in the query. moderatorId is passed as the final argument of
    /// TwitchPostGenericAsync, not as a query parameter.
    /// </summary>
    public async System.Threading.Tasks.Task<CachedItem> AddStatusAsync(string broadcasterId, string moderatorId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
        };
        return await TwitchPostGenericAsync<CachedItem>("/moderation/suspicious_users/", ApiVersion.Helix, "[]", null, ps, moderatorId);
    }

    public async System.Threading.Tasks.Task<CachedItem> SubmitJsonAsync(string broadcasterId, Newtonsoft.Json.Linq.JObject suspiciousUserReq)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
        };
        // A null suspiciousUserReq gives a null body through the ?. operator. Otherwise
        // JObject.ToString() serialises the object as indented JSON text.
        return await TwitchPostGenericAsync<CachedItem>("/moderation/suspicious_users/", ApiVersion.Helix, suspiciousUserReq?.ToString(), null, ps);
    }

    /// <summary>
    /// moderatorId is an ArchiveStatus enum value. Its ToString() gives the member name, or the
    /// number for an undefined value, and that string becomes the final argument of the POST call.
    /// </summary>
    public async System.Threading.Tasks.Task<CachedItem> SendWithHandlerAsync(string broadcasterId, string userId, ArchiveStatus moderatorId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
            new() { Key = "user_id", Value = userId },
        };
        return await TwitchPostGenericAsync<CachedItem>("/moderation/suspicious_users/", ApiVersion.Helix, "[]", null, ps, moderatorId.ToString());
    }

    public async System.Threading.Tasks.Task<System.Collections.Generic.List<PageRecord>> ListItemsAsync(string broadcasterId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
        };
        // The whole Data list from the wrapped response is returned. The wrapper object itself is
        // dropped.
        return (await TwitchGetGenericAsync<PageRecordListResponse>("/analytics/games/", ApiVersion.Helix, ps)).Data;
    }

    public async System.Threading.Tasks.Task<PageRecord> FetchOneAsync(string broadcasterId, string gameId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
            new() { Key = "game_id", Value = gameId },
        };
        // Only the first element of Data is returned, so any further analytics entries in the
        // response are ignored.
        return (await TwitchGetGenericAsync<GetGameAnalyticsResponse>("/analytics/games/", ApiVersion.Helix, ps)).Data[0];
    }

    public async System.Threading.Tasks.Task<PageRecord> FetchPagedAsync(string broadcasterId, string gameId, System.Collections.Generic.List<string> gameIds, int first)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>
        {
            // gameIds is flattened into one comma-separated value, so ["1","2"] becomes "1,2" and
            // an empty list becomes an empty value. A null list makes string.Join throw
            // ArgumentNullException before any request is sent.
            new() { Key = "broadcaster_id", Value = broadcasterId },
            new() { Key = "game_id", Value = gameId },
            new() { Key = "game_ids", Value = string.Join(",", gameIds) },
            new() { Key = "first", Value = first.ToString() }
        };
        return (await TwitchGetGenericAsync<GetGameById>("/analytics/games/", ApiVersion.Helix, ps)).Data[0];
    }

    public async System.Threading.Tasks.Task<PageRecord> GetPredictionAsync(string broadcasterId, System.Guid unbanRequestId, PageLoader.PredictionEndType status, System.Nullable<System.Guid> moderatorId = null)
    {
        // Without a moderatorId, the moderator_id key is still sent, with an empty value. A Guid
        // uses its default hyphenated 32-digit form.
        var moderatorIdString = (moderatorId == null ? "" : moderatorId.Value.ToString());
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>
        {
            // Enum.GetName gives the member name of status, and null if status is not a defined
            // member of PredictionEndType.
            new() { Key = "broadcaster_id", Value = broadcasterId },
            new() { Key = "unban_request_id", Value = unbanRequestId.ToString() },
            new() { Key = "status", Value = global::System.Enum.GetName(typeof(PageLoader.PredictionEndType), status) },
            new() { Key = "moderator_id", Value = moderatorIdString }
        };
        // The PATCH is sent with a null body, so every value travels in the query string. Only
        // Data[0] of the response is returned.
        return (await TwitchPatchGenericAsync<GetGameById>("/moderation/unban_requests/", ApiVersion.Helix, null, ps)).Data[0];
    }

    /// <summary>
    /// The optional filters are added only when set. maxCount must be above zero, so the default -1
    /// or 0 leaves out "first". A date equal to default(DateTime) leaves out its bound. Set dates
    /// are written as four-digit year, month and day with the time of day dropped.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Collections.Generic.List<Record>> QueryRangeAsync(string broadcasterId, int maxCount = -1, System.DateTime startDate = default, System.DateTime endDate = default)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>
        {
            new() { Key = "broadcaster_id", Value = broadcasterId },
        };
        if (maxCount > 0)
            ps.Add(new() { Key = "first", Value = maxCount.ToString() });
        if (startDate != default)
            ps.Add(new() { Key = "start_date", Value = startDate.ToString("yyyy-MM-dd") });
        if (endDate != default)
            ps.Add(new() { Key = "end_date", Value = endDate.ToString("yyyy-MM-dd") });
        return (await TwitchGetGenericAsync<RecordListResponse>("/analytics/extensions/", ApiVersion.Helix, ps)).Data;
    }

    /// <summary>
    /// Works the same way as QueryRangeAsync, with an extra key. filter is sent as broadcaster_id
    /// and cursor as extension_id, and the maxCount and date rules are the same.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Collections.Generic.List<Record>> QueryRangeByKeyAsync(string filter, string cursor, int maxCount = -1, System.DateTime fromDate = default, System.DateTime toDate = default)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>
        {
            new() { Key = "broadcaster_id", Value = filter },
            new() { Key = "extension_id", Value = cursor },
        };
        if (maxCount > 0)
            ps.Add(new() { Key = "first", Value = maxCount.ToString() });
        if (fromDate != default)
            ps.Add(new() { Key = "start_date", Value = fromDate.ToString("yyyy-MM-dd") });
        if (toDate != default)
            ps.Add(new() { Key = "end_date", Value = toDate.ToString("yyyy-MM-dd") });
        return (await TwitchGetGenericAsync<RecordListResponse>("/analytics/extensions/", ApiVersion.Helix, ps)).Data;
    }

    /// <summary>
    /// baseUrl is sent as the broadcaster_id value, not used as a URL. The full Page response is
    /// returned without unwrapping a Data field.
    /// </summary>
    public async System.Threading.Tasks.Task<Page> LoadSummaryAsync(string baseUrl, string moderationId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = baseUrl },
            new() { Key = "moderation_id", Value = moderationId },
        };
        return await TwitchGetGenericAsync<Page>("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }

    /// <summary>
    /// endpoint and payload go to TwitchPutAsync unchanged, with no query parameters added here.
    /// The bool result is passed straight through.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> TryUpdateAsync(string endpoint, string payload)
    {
        return await TwitchPutAsync(endpoint, ApiVersion.Helix, payload);
    }

    /// <summary>
    /// Issues a DELETE on the suspicious-users route with only broadcaster_id set to query. The
    /// returned bool comes directly from TwitchDeleteAsync.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> ExistsAsync(string query)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = query },
        };
        return await TwitchDeleteAsync("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }

    /// <summary>
    /// A DELETE on the same route, but it carries prediction_id and status keys instead of
    /// broadcaster_id.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> TryRemoveAsync(string key, string suffix)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "prediction_id", Value = key },
            new() { Key = "status", Value = suffix },
        };
        return await TwitchDeleteAsync("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }

    /// <summary>
    /// All names are joined with commas into a single moderation_id value. ["a","b"] becomes "a,b",
    /// so one request covers every name.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> ContainsAnyAsync(string title, System.Collections.Generic.List<string> names)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = title },
            new() { Key = "moderation_id", Value = string.Join(",", names) }
        };
        return await TwitchDeleteAsync("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }

    /// <summary>
    /// A GET with broadcaster_id from pageTitle and code from pageId. The response is deserialised
    /// directly as PageRecord2.
    /// </summary>
    public async System.Threading.Tasks.Task<PageRecord2> GetStatusAsync(string pageTitle, string pageId)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = pageTitle },
            new() { Key = "code", Value = pageId }
        };
        return await TwitchGetGenericAsync<PageRecord2>("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }

    /// <summary>
    /// The single id is sent as broadcaster_id, and the response body is deserialised directly into
    /// one Record.
    /// </summary>
    public async System.Threading.Tasks.Task<Record> GetByIdAsync(string id)
    {
        var ps = new global::System.Collections.Generic.List<global::TwitchLib.Api.Core.Common.KeyValuePair<string, string>>()
        {
            new() { Key = "broadcaster_id", Value = id }
        };
        return await TwitchGetGenericAsync<Record>("/moderation/suspicious_users/", ApiVersion.Helix, ps);
    }
}

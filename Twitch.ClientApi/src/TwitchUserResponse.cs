using System.Collections.Generic;
using Newtonsoft.Json;
using Twitch.Common.Models;

/// <summary>A Helix user or follow list as TwitchApiClient.Follows reads it: the records and the next page's cursor.</summary>
public class TwitchUserResponse
{
    [JsonProperty("data")]
    public IEnumerable<TwitchUser> Data { get; set; }

    [JsonProperty("pagination")]
    public PageCursor Pagination { get; set; }

    public class PageCursor
    {
        /// <summary>The cursor the next page is asked "after".</summary>
        [JsonProperty("cursor")]
        public string Count { get; set; }
    }
}

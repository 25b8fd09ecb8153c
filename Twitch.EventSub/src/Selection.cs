using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.update notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.update")]
public class Selection
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }

    [JsonProperty("category_id")]
    public string CategoryId { get; set; }

    [JsonProperty("category_name")]
    public string CategoryName { get; set; }

    [JsonProperty("content_classification_labels")]
    public List<string> ContentClassificationLabels { get; set; }
}

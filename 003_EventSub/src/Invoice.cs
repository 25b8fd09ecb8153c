using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.goal.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.goal.progress")]
public class Invoice
{
    [JsonProperty("current_amount")]
    public int CurrentAmount { get; set; }

    [JsonProperty("target_amount")]
    public int TargetAmount { get; set; }
}

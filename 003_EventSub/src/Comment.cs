using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.charity_campaign.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.charity_campaign.progress")]
public class Comment
{}

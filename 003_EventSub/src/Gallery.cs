using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.ad_break.begin notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.ad_break.begin")]
public class Gallery
{}

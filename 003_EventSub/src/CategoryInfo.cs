using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.chat.clear notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.clear")]
public class CategoryInfo
{}

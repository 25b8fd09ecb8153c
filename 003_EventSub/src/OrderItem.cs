using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.vip.remove notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.vip.remove")]
public class OrderItem
{}

using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.subscription.message notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.subscription.message")]
public class Wallet
{}

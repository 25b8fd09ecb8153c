using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.shield_mode.end notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.shield_mode.end")]
public class Reminder
{}

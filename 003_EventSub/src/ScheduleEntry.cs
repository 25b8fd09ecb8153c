using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.hype_train.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.hype_train.progress")]
public class ScheduleEntry
{}

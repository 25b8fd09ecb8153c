using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.cheer notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.cheer")]
public class TextBlock
{}

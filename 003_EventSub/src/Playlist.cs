using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.shoutout.receive notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.shoutout.receive")]
public class Playlist
{}

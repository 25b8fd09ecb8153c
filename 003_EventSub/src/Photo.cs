using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.chat.message_delete notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.message_delete")]
public class Photo
{}

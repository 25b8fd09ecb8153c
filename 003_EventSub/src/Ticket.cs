using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.chat.notification notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.notification")]
public class Ticket
{}

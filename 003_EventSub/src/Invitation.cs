using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.chat.clear_user_messages notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.clear_user_messages")]
public class Invitation
{}

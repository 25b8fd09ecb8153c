using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a stream.online notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "stream.online")]
public class Note
{}

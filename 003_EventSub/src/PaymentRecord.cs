using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.channel_points_custom_reward_redemption.add notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.channel_points_custom_reward_redemption.add")]
public class PaymentRecord
{}

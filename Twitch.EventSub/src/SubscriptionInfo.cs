using System;
using System.Collections.Generic;
using Twitch.EventSub.Models;

/// <summary>
/// Subscription details shared by the notification and revocation payloads.
/// </summary>
public class SubscriptionInfo
{
    /// <summary>
    /// An ID that uniquely identifies this subscription.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>
    /// The subscription's status.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// The subscription's type.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// The version of the subscription type in the <c>type</c> field;
    /// </summary>
    [Newtonsoft.Json.JsonProperty("version")]
    public string Version { get; set; }

    /// <summary>
    /// How much this subscription counts against your limit.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("cost")]
    public int Cost { get; set; }

    /// <summary>
    /// Properties that identify the user or resource that the subscription is tied to.  
    /// </summary>
    [Newtonsoft.Json.JsonProperty("condition")]
    public Dictionary<string, string> Condition { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// The notification's delivery information. 
    /// </summary>
    [Newtonsoft.Json.JsonProperty("transport")]
    public TransportInfo Transport { get; set; }

    /// <summary>
    /// The UTC date and time that the subscription was created. 
    /// </summary>
    [Newtonsoft.Json.JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }
}

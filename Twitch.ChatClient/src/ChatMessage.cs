/*
 * Carries one chat message on top of the user data in UserEventArgs. Each property is bound to the
 * JSON key in its attribute, so the incoming payload must use those keys, not the property names.
 * Besides the text, emotes and badges, it holds months subscribed and an amount with its currency
 * fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Twitch.Common.Models;

public class ChatMessage : UserEventArgs
{
    [JsonProperty("msgId")]
    public string MessageId { get; set; }

    [JsonProperty("subscriber")]
    public bool IsSubscriber { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("emote")]
    public string Emote { get; set; }

    [JsonProperty("emotes")]
    public List<Emote> Emotes { get; set; }

    [JsonProperty("badges")]
    public List<Badge> Badges { get; set; }

    [JsonProperty("monthsSubscribed")]
    public int MonthsSubscribed { get; set; }

    [JsonProperty("baseAmount")]
    public int BaseAmount { get; set; }

    [JsonProperty("currencyCode")]
    public string CurrencyCode { get; set; }

    [JsonProperty("currencyExponent")]
    public int CurrencyExponent { get; set; }
    
    [JsonProperty("currencyValue")]
    public double CurrencyValue { get; set; }
}

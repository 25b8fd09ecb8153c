/*
 * Holds one chat message as Newtonsoft.Json fills it, each property taken from the key named in
 * its JsonProperty attribute, on top of what UserEventArgs carries. Beside text, color, badges and
 * emotes it keeps subscription months, amount and currency fields; nothing here computes a value.
 */
using System.Collections.Generic;
using Twitch.Common.Models;

using Newtonsoft.Json;

public class ChatMessage2 : UserEventArgs
{
    [JsonProperty("msgId")]
    public string MessageId { get; set; }

    [JsonProperty("subscriber")]
    public bool IsSubscriber { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    /// <summary>
    /// A plain string from the "emote" key, kept apart from the Emotes list read from "emotes".
    /// </summary>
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

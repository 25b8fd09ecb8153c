/*
 * Resubscription notice model read with Newtonsoft.Json. It carries the chat message fields
 * (colour, text, emotes, badges) alongside the months subscribed and the currency fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class ResubNotice : AnonymousMessage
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
    /// Emote and Emotes are marked nullable, so either can be missing from the JSON.
    /// </summary>
    [JsonProperty("emote")]
    public string? Emote { get; set; }
    [JsonProperty("emotes")]
    public List<Emote>? Emotes { get; set; }
    /// <summary>
    /// Unlike MessageBase.Badges, this list has no default, so it is null when the JSON has no
    /// "badges" key.
    /// </summary>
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

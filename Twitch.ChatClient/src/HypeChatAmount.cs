/*
 * Holds the amount details of a Hype Chat message as a Json.NET record, carried by
 * ChatMessage.HypeChat. Each property is backed by a private field and named in JSON by its
 * JsonProperty key, so renaming a property keeps the wire format while editing a key string
 * changes it.
 */
using Newtonsoft.Json;

public class HypeChatAmount
{
	private int _amount;
	[JsonProperty("amount")]
	public int Amount { get => _amount; set => _amount = value; }
	
	private int _canonicalAmount;
	[JsonProperty("canonicalAmount")]
	public int CanonicalAmount { get => _canonicalAmount; set => _canonicalAmount = value; }
	
	private string _currency;
	[JsonProperty("currency")]
	public string Currency { get => _currency; set => _currency = value; }
	
	private int _exponent;
	[JsonProperty("exponent")]
	public int Exponent { get => _exponent; set => _exponent = value; }
	
	private bool _isSystemMessage;
	[JsonProperty("isSystemMessage")]
	public bool IsSystemMessage { get => _isSystemMessage; set => _isSystemMessage = value; }
	
	private int _level;
	[JsonProperty("level")]
	public int Level { get => _level; set => _level = value; }
}

/*
 * Holds one chat message for Newtonsoft JSON under short keys: sender id, login and display name,
 * message id and body, and the thread message id and thread user login.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ChatMessage
{
  [JsonProperty("userId")]
  public string UserId { get; set; }

  [JsonProperty("userLogin")]
  public string UserLogin { get; set; }

  [JsonProperty("userName")]
  public string UserName { get; set; }

  [JsonProperty("msgId")]
  public string MessageId { get; set; }

  [JsonProperty("msgBody")]
  public string MessageBody { get; set; }

  [JsonProperty("threadMsgId")]
  public string ThreadMessageId { get; set; }

  [JsonProperty("threadUserLogin")]
  public string ThreadUserLogin { get; set; }
}

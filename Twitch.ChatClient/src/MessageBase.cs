/*
 * Chat message model read with Newtonsoft.Json, with a helper that returns the message text with
 * its emote spans cut out.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class MessageBase : AnonymousMessage
{
    [JsonProperty("subTier")]
    public ChannelHandle SubTier { get; set; }
    [JsonProperty("color")]
    public string Color { get; set; }
    [JsonProperty("emotes")]
    public List<Emote> Emotes { get; set; } = new List<Emote>();
    [JsonProperty("badges")]
    public List<Badge> Badges { get; set; } = new List<Badge>();
    [JsonProperty("message")]
    public string Message { get; set; }

    /// <summary>
    /// Works on a sorted copy of Emotes, and returns a new string without changing Message.
    /// </summary>
    public string StripEmotes()
    {
        List<Emote> emotes = new List<Emote>(Emotes);
        // Emotes are cut from the last to the first, so the start indices of emotes not yet
        // removed still point at the same characters.
        emotes = emotes.OrderByDescending(emote => emote.StartIndex).ToList();
        string message = Message;
        foreach (Emote emote in emotes)
        {
            // EndIndex is inclusive, and one more character is cut when text follows the emote.
            // For "hi Kappa" with an emote at 3..7, five characters are cut and TrimEnd leaves
            // "hi".
            int length = emote.EndIndex - emote.StartIndex + 1;
            if (emote.EndIndex + 1 < message.Length)
                length++;
            message = message.Remove(emote.StartIndex, length).TrimEnd();
        }
        return message;
    }
}

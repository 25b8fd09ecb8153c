/*
 * Base for the subscription payloads that ResubMessage and SubGiftMessage extend, holding tier,
 * color, emotes, badges and message text. GetMessageWithoutEmotes returns that text with each
 * emote span in Emotes cut out.
 */
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Enums;
using Twitch.Common.Models;

using Newtonsoft.Json;

public class SubscriptionMessage : JsonPayload
{
    [JsonProperty("subTier")]
    public SubscriptionTier SubTier { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("emotes")]
    public List<Emote> Emotes { get; set; }

    [JsonProperty("badges")]
    public List<Badge> Badges { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    public string GetMessageWithoutEmotes()
    {
        var emotes = new List<Emote>(Emotes);

        // Cutting from the highest StartIndex down keeps the indices of emotes not yet cut valid,
        // since each Remove shifts only the text after it.
        emotes = emotes.OrderByDescending(b => b.StartIndex).ToList();

        var stringMessage = Message;        
        foreach (var emote in emotes)
        {
            var emoteLength = emote.EndIndex - emote.StartIndex + 1;
            // EndIndex is inclusive; if text follows the emote, one more character goes too, so
            // "hi Kappa there" with 3..7 cuts 6 characters and gives "hi there".
            if (emote.EndIndex + 1 < stringMessage.Length)
            {
                emoteLength++;
            }

            stringMessage = stringMessage.Remove(emote.StartIndex, emoteLength);
            stringMessage = stringMessage.TrimEnd();
        }

        return stringMessage;
    }
}

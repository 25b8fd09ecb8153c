/*
 * Holds a subscription notice's tier, colour, emotes, badges and text, and can return that text
 * with the emote spans cut out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class SubscriptionMessage : UserEventArgs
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
        string message = this.Message;

        var list = new List<Emote>(this.Emotes);
        // Cutting from the highest StartIndex down keeps the indexes of emotes not yet cut valid.
        list = list.OrderByDescending(b => b.StartIndex).ToList();
        foreach(var emote in list)
        {
            var index = emote.StartIndex;
            var length = emote.EndIndex - emote.StartIndex + 1;
            // EndIndex is inclusive, and one following character is also dropped. For example, in
            // "hi Kappa there" with the emote at 3..7, six characters go, giving "hi there".
            if(emote.EndIndex + 1 < message.Length)
                length++;
            message = message.Remove(index, length).TrimEnd();
        }
        return message;
    }
}

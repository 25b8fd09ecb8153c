/*
 * Adds an integer duration, serialized as "duration", to the UserEventArgs data.
 */
using Twitch.Common.Models;
public class DelayInfo : UserEventArgs
{
    private int _duration;

    [Newtonsoft.Json.JsonProperty("duration")]
    public int Duration
    {
        get => _duration;
        set => _duration = value;
    }
}

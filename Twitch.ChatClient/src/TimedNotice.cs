/*
 * Model holding an integer duration serialized as "duration"; no unit or range is enforced.
 */
using Newtonsoft.Json;

public class TimedNotice : ModelBase
{
    private int _Duration;

    [JsonProperty("duration")]
    public int Duration
    {
        get { return _Duration; }
        set { _Duration = value; }
    }
}

/*
 * Holds ad snooze data read from JSON through Newtonsoft property names. The [Serializable]
 * attribute also lets runtime serializers handle its private fields.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class AdSnoozeState
{
    /// <summary>
    /// Keys missing from the JSON leave these fields at their defaults: a zero count and
    /// DateTime.MinValue.
    /// </summary>
    private int _snoozeCount;
    private DateTime _snoozeRefreshAt;
    private DateTime _nextAdAt;

    [JsonProperty("snooze_count")]
    public int SnoozeCount
    {
        get
        {
            return _snoozeCount;
        }
        set
        {
            _snoozeCount = value;
        }
    }

    [JsonProperty("snooze_refresh_at")]
    public DateTime SnoozeRefreshAt
    {
        get
        {
            return _snoozeRefreshAt;
        }
        set
        {
            _snoozeRefreshAt = value;
        }
    }

    [JsonProperty("next_ad_at")]
    public DateTime NextAdAt
    {
        get
        {
            return _nextAdAt;
        }
        set
        {
            _nextAdAt = value;
        }
    }
}

/*
 * Deserialization target for a bits leaderboard response: the ranked entries under "data", the
 * period under "date_range", and "total". Values are stored as given, without checks, and a
 * missing total stays 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class GetChannelBitsLeaderboardResult
{
    private List<LeaderboardEntry> _data;
    private DateRange _dateRange;
    private int _total;


    [JsonProperty("data")]
    public List<LeaderboardEntry> Data
    {
        get { return _data; }
        set { _data = value; }
    }

    [JsonProperty("date_range")]
    public DateRange DateRange
    {
        get { return _dateRange; }
        set { _dateRange = value; }
    }

    [JsonProperty("total")]
    public int Total
    {
        get { return _total; }
        set { _total = value; }
    }
}

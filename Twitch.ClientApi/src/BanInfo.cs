/*
 * Carries a ban record deserialized by Newtonsoft, mapping Id, IsBanned and ExpiresAt to the keys
 * "id", "banned" and "expires".
 */
using Newtonsoft.Json;
using System;

public class BanInfo
{
    private string _id;
    private bool _isBanned;
    /// <summary>
    /// This field is stored independently of _isBanned and nothing ties the two together; an absent
    /// "expires" key leaves DateTime.MinValue.
    /// </summary>
    private DateTime _expiresAt;

    [JsonProperty("id")]
    public string Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    [JsonProperty("banned")]
    public bool IsBanned
    {
        get
        {
            return _isBanned;
        }
        set
        {
            _isBanned = value;
        }
    }

    [JsonProperty("expires")]
    public DateTime ExpiresAt
    {
        get
        {
            return _expiresAt;
        }
        set
        {
            _expiresAt = value;
        }
    }
}
